/*
 * User profile fields from the server, kept inside CUserConf when persisted.
 */
namespace jallaza.project.jyq.Models
{
    /// <summary>
    /// 服务器返回的用户信息
    /// </summary>
    public class CRetUserInfo
    {
        public string userId;
        public string userName;
        public string avatar;
        public string lockScreenPassword;
    }
}
