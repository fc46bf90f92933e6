/*
 * Talks to a Yggdrasil-style auth server over HTTP. A constructor fixes the mode and stores the
 * credentials or tokens. Authenticate posts one JSON body to AuthServer plus the mode's path and
 * keeps the parsed reply, which GetResult, GetUserType and the _p properties then expose. Each
 * instance runs one mode, and Offline is refused when the instance is built. Refresh and Validate
 * fill missing profile data from Launcher.LaunchInfo.Player, so that shared state must hold the
 * current player before those modes run.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace XL.Core.Authentication
{
    /// <summary>
    /// Yggdrasil 验证
    /// </summary>
    public class YggdrasilAuthenticator : IAuthenticate
    {
        /// <summary>
        /// 创建一个Yggdrasil验证器 默认验证 Authenticate (仅能使用GetResult方法)
        /// </summary>
        public YggdrasilAuthenticator() => Authenticator(Authentication.Authenticate, "", "", "", "");

        /// <summary>
        /// 创建一个Yggdrasil验证器 仅限 默认验证 Authenticate
        /// </summary>
        /// <param name="DisplayName">输入Mojang用户名</param>
        /// <param name="Password">密码</param>
        public YggdrasilAuthenticator(string DisplayName, string Password) => Authenticator(Authentication.Authenticate, DisplayName, Password, "", "");

        /// <summary>
        /// 创建一个Yggdrasil验证器 仅限以下类型 Refresh Validate Invalidate Signout
        /// </summary>
        /// <param name="authentication">验证模式</param>
        /// <param name="AccessToken">通行证</param>
        /// <param name="ClientToken">客户端ID</param>
        public YggdrasilAuthenticator(Authentication authentication, string AccessToken, string ClientToken) => Authenticator(authentication, "", "", AccessToken, ClientToken);

        /// <summary>
        /// 初始化验证器
        /// </summary>
        /// <param name="authentication"></param>
        /// <param name="displayName"></param>
        /// <param name="password"></param>
        /// <param name="accessToken"></param>
        /// <param name="clientToken"></param>
        private void Authenticator(Authentication authentication, string displayName, string password, string accessToken, string clientToken)
        {
            DisplayName = displayName;
            Password = password;
            AccessToken = accessToken;
            ClientToken = clientToken;
            // Offline has no server endpoint, so it is refused and the constructor throws, leaving
            // no instance. The other five modes are accepted.
            if (authentication == Authentication.Offline) throw new Exception("Authentication类型错误,不能初始化验证器");
            Authentication = authentication;
        }

        /// <summary>
        /// 验证服务器地址
        /// </summary>
        public static string AuthServer { get; set; } = "https://authserver.mojang.com";

        /// <summary>
        /// 验证
        /// </summary>
        public void Authenticate()
        {
            // AuthServer is static and shared by every instance; each branch below appends its
            // endpoint path, so changing AuthServer affects all later calls.
            string Server = AuthServer;
            string PostJson = null;
            // Only Authenticate sends username, password and an agent block; the other four modes
            // send the stored access token.
            if (this.Authentication == Authentication.Authenticate)
            {
                Server += "/authenticate";

                JObject postjson = new JObject();

                var agent = new JObject();
                agent.Add("name", "Minecraft");
                agent.Add("version", 1);

                postjson.Add("agent", agent);
                postjson.Add("username", DisplayName);
                postjson.Add("password", Password);
                // An empty ClientToken is left out of the body rather than sent as an empty
                // string; the two-argument constructor always stores it empty.
                if (ClientToken.Length > 0) postjson.Add("clientToken", ClientToken);

                PostJson = postjson.ToString();
            }
            else if (Authentication == Authentication.Refresh)
            {
                Server += "/refresh";

                JObject postjson = new JObject();

                postjson.Add("accessToken", AccessToken);
                if (ClientToken.Length > 0) postjson.Add("clientToken", ClientToken);
                PostJson = postjson.ToString();
            }
            else if (Authentication == Authentication.Validate)
            {
                Server += "/validate";

                JObject postjson = new JObject();

                postjson.Add("accessToken", AccessToken);
                if (ClientToken.Length > 0) postjson.Add("clientToken", ClientToken);
                PostJson = postjson.ToString();
            }
            else if (Authentication == Authentication.Invalidate)
            {
                Server += "/invalidate";

                JObject postjson = new JObject();

                postjson.Add("accessToken", AccessToken);
                if (ClientToken.Length > 0) postjson.Add("clientToken", ClientToken);
                PostJson = postjson.ToString();
            }
            else if (Authentication == Authentication.Signout)
            {
                Server += "/signout";
                JObject postjson = new JObject();

                postjson.Add("accessToken", AccessToken);
                if (ClientToken.Length > 0) postjson.Add("clientToken", ClientToken);
                PostJson = postjson.ToString();
            }
            else if (Authentication == Authentication.Offline) throw new Exception("Authentication类型错误");

            // Each non-Offline mode sets PostJson above, so the body written below comes from the
            // branch that matched.
            HttpWebRequest httpWebRequest = WebRequest.CreateHttp(Server);
            // The body is JSON and the reply is asked for as JSON.
            httpWebRequest.Method = "Post";
            httpWebRequest.ContentType = "Application/json";
            httpWebRequest.Accept = "Application/json";

            //发送Post数据
            byte[] data = Encoding.UTF8.GetBytes(PostJson);
            // The body is written and the stream closed before GetResponse, which sends the
            // request.
            Stream stream = httpWebRequest.GetRequestStream();
            stream.Write(data, 0, data.Length);
            stream.Close();


            HttpWebResponse result;
            try
            {
                result = (HttpWebResponse)httpWebRequest.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // Error status codes still carry a JSON body, so the response is taken from the
                // exception. A failure with no response is thrown as it is.
                result = (HttpWebResponse)ex.Response;
            }
            // Disposing the response releases its connection when the method returns.
            using HttpWebResponse response = result;

            // Only Authenticate, Validate and Refresh read the reply. Signout and Invalidate
            // return with Result never set, so GetResult gives null for them.
            if (this.Authentication == Authentication.Authenticate)
            {
                // Result is kept even for an error reply; the _p properties are filled only when
                // the reply has no "error" key.
                this.Result = JObject.Parse(new StreamReader(result.GetResponseStream()).ReadToEnd());
                if (!this.Result.ContainsKey("error"))
                {
                    // Profile name and id and both tokens are copied out so callers needn't walk
                    // the JSON.
                    DisplayName_p = (string)Result["selectedProfile"]["name"];
                    UUID_p = (string)Result["selectedProfile"]["id"];
                    AccessToken_p = (string)Result["accessToken"];
                    ClientToken_p = (string)Result["clientToken"];
                }
                return;
            }
            if (this.Authentication == Authentication.Validate)
            {
                var json = new StreamReader(result.GetResponseStream()).ReadToEnd();
                // An empty body counts as success: a result is built from the tokens that were
                // sent and the current player's UUID and name, in the shape Authenticate returns.
                // A non-empty body is parsed as is, and the _p properties stay unset.
                if (json.Length == 0)
                {
                    var obj = new JObject();
                    obj.Add("accessToken", AccessToken);
                    obj.Add("clientToken", ClientToken);
                    var profile = new JObject();
                    profile.Add("id", Launcher.LaunchInfo.Player.UUID);
                    profile.Add("name", Launcher.LaunchInfo.Player.Name);
                    obj.Add("selectedProfile", profile);
                    this.Result = obj;
                    ClientToken_p = (string)Result["clientToken"];
                    DisplayName_p = (string)Result["selectedProfile"]["name"];
                    UUID_p = (string)Result["selectedProfile"]["id"];
                    AccessToken_p = (string)Result["accessToken"];
                }
                else this.Result = JObject.Parse(json);
                return;
            }
            if (this.Authentication == Authentication.Refresh)
            {
                this.Result = JObject.Parse(new StreamReader(result.GetResponseStream()).ReadToEnd());
                var profile = new JObject();
                profile.Add("id", Launcher.LaunchInfo.Player.UUID);
                profile.Add("name", Launcher.LaunchInfo.Player.Name);
                // A refresh response without a profile is given one made from the current player's
                // UUID and name; the profile the server returns is kept.
                if (!this.Result.ContainsKey("selectedProfile")) this.Result.Add("selectedProfile", profile);
                // Since selectedProfile is filled in above, the name and id reads below find a
                // value even when the server sent no profile.
                if (!this.Result.ContainsKey("error"))
                {
                    DisplayName_p = (string)Result["selectedProfile"]["name"];
                    UUID_p = (string)Result["selectedProfile"]["id"];
                    AccessToken_p = (string)Result["accessToken"];
                    ClientToken_p = (string)Result["clientToken"];
                }
                return;
            }
        }

        /// <summary>
        /// 返回上次传入的名字
        /// </summary>
        private string DisplayName { get; set; }
        /// <summary>
        /// 返回上传传入的密码
        /// </summary>
        private string Password { get; set; }
        /// <summary>
        /// 返回上次传入的通行证
        /// </summary>
        private string AccessToken { get; set; }
        /// <summary>
        /// 返回上次传入的客户端ID
        /// </summary>
        private string ClientToken { get; set; }
        /// <summary>
        /// 验证类型
        /// </summary>
        private Authentication Authentication { get; set; }
        /// <summary>
        /// 验证的结果
        /// </summary>
        private JObject Result { get; set; }

        /// <summary>
        /// 取得验证的完整结果
        /// </summary>
        /// <returns></returns>
        public JObject GetResult()
        {
            // Null until Authenticate has run a mode that reads the reply.
            return Result;
        }

        /// <summary>
        /// 取得玩家类型
        /// </summary>
        /// <returns></returns>
        public string GetUserType()
        {
            // Signout, Invalidate and Offline have no result to judge; Offline can't reach here
            // because the constructor refuses it.
            if (this.Authentication == Authentication.Signout || this.Authentication == Authentication.Invalidate || this.Authentication == Authentication.Offline) throw new Exception("该验证类型 无法取得UserType");
            if (Result == null) throw new Exception("未验证 无法取得Result");
            // The type depends only on the stored reply: without an "error" key it is the online
            // type, with one it is "Legacy".
            if (!Result.ContainsKey("error")) return "Mojang";
            else return "Legacy";
        }

        /// <summary>
        /// 玩家的名字
        /// </summary>
        public string DisplayName_p { get; private set; }
        /// <summary>
        /// 玩家通行证
        /// </summary>
        public string AccessToken_p { get; private set; }
        /// <summary>
        /// 客户端ID
        /// </summary>
        public string ClientToken_p { get; private set; }
        /// <summary>
        /// 玩家UUID
        /// </summary>
        public string UUID_p { get; private set; }
    }

    /// <summary>
    /// 验证类型
    /// </summary>
    public enum Authentication
    {
        /// <summary>
        /// 正版验证
        /// </summary>
        Authenticate,
        /// <summary>
        /// 刷新
        /// </summary>
        Refresh,
        /// <summary>
        /// 验证
        /// </summary>
        Validate,
        /// <summary>
        /// 登出
        /// </summary>
        Signout,
        /// <summary>
        /// 注销
        /// </summary>
        Invalidate,
        /// <summary>
        /// 离线验证
        /// </summary>
        Offline
    }
}
