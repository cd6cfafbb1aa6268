using System.Drawing;

namespace jallaza.project.jyq.Bussiness
{
    public class CStaticData
    {
        // 为 false 时不再用 HttpWebRequest（SSL/TLS 出错后改用备用客户端）
        public static bool bUseHttpClient = true;
        // 弹出框边框颜色
        public static Color formMsgBackColor = Color.FromArgb(200, 200, 200);
    }
}
