/*
 * Shared text colors: dark gray for normal text and light gray for disabled text.
 */
using System.Drawing;

namespace jallaza.project.jyq.Bussiness
{
    /// <summary>
    /// 全局颜色
    /// </summary>
    public class CGloable
    {
        public static Color colorText = Color.FromArgb(51, 51, 51);
        public static Color colorTextDisabled = Color.FromArgb(170, 170, 170);
    }
}
