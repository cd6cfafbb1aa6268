/*
 * Login and token refresh response: access token and user key.
 */
namespace jallaza.project.jyq.Models
{
    /// <summary>
    /// 登录、刷新accessToken的返回值
    /// </summary>
    public class CRetLogin
    {
        public string accessToken;
        public string userKey;
    }
}
