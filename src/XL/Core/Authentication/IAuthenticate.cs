using Newtonsoft.Json.Linq;

namespace XL.Core.Authentication
{
    /// <summary>
    /// 验证器
    /// </summary>
    public interface IAuthenticate
    {
        /// <summary>
        /// 获取结果
        /// </summary>
        /// <returns></returns>
        JObject GetResult();
        /// <summary>
        /// 获取用户类型
        /// </summary>
        /// <returns></returns>
        string GetUserType();
        /// <summary>
        /// 验证
        /// </summary>
        void Authenticate();
    }
}
