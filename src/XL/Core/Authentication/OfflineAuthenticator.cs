/*
 * Builds a login result locally, with no network call, in the same JSON shape that the Yggdrasil
 * authenticator produces, so callers read GetResult the same way for either. Authenticate must run
 * before GetResult or the _p properties, which stay null until then. The profile id comes from
 * SomethingUseful.ToGuid applied to the player name, and the user type is always "Legacy".
 */
using Newtonsoft.Json.Linq;
using System;
using XL.Core.Tools;

namespace XL.Core.Authentication
{
    public class OfflineAuthenticator : IAuthenticate
    {
        /// <summary>
        /// 实例化一个离线验证器
        /// </summary>
        /// <param name="playername"></param>
        public OfflineAuthenticator(string playername)
        {
            DisplayName = playername;
        }

        /// <summary>
        /// 验证
        /// </summary>
        public void Authenticate()
        {
            JObject result = new JObject();
            result.Add("accessToken", new Guid().ToString("N"));

            var selectedProfile = new JObject();
            // The id is written in the "N" format: 32 hex digits with no hyphens.
            selectedProfile.Add("id", SomethingUseful.ToGuid(DisplayName).ToString("N"));
            selectedProfile.Add("name", DisplayName);

            result.Add("selectedProfile", selectedProfile);

            Result = result;
            // The _p properties are read back out of the JSON just built, so they match exactly
            // what GetResult returns.
            DisplayName_p = (string)Result["selectedProfile"]["name"];
            UUID_p = (string)Result["selectedProfile"]["id"];
            AccessToken_p = (string)Result["accessToken"];
        }

        /// <summary>
        /// 玩家的名字
        /// </summary>
        private string DisplayName { get; set; }
        /// <summary>
        /// 玩家名字
        /// </summary>
        public string DisplayName_p { get; private set; }
        /// <summary>
        /// 玩家通行证
        /// </summary>
        public string AccessToken_p { get; private set; }
        /// <summary>
        /// 玩家UUID
        /// </summary>
        public string UUID_p { get; private set; }
        /// <summary>
        /// 验证结果
        /// </summary>
        private JObject Result { get; set; }

        /// <summary>
        /// 获取验证的结果
        /// </summary>
        /// <returns></returns>
        public JObject GetResult()
        {
            return Result;
        }

        /// <summary>
        /// 获取玩家类型
        /// </summary>
        /// <returns></returns>
        public string GetUserType()
        {
            return "Legacy";
        }
    }
}
