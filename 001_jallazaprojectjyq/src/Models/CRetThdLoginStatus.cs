/*
 * Holds a third-party login poll result; isSucc is true only for status 1.
 */
namespace jallaza.project.jyq.Models
{
    /// <summary>
    /// 第三方登录状态查询的返回值，status为1表示第三方已确认
    /// </summary>
    public class CRetThdLoginStatus
    {
        public int status;
        public string openId;

        public bool isSucc()
        {
            return status == 1;
        }
    }
}
