using System.Windows.Forms;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 随皮肤变色的子面板（CSetting.alterBackColor 通过 FormFactory 的字段找到它）
    /// </summary>
    public class CSubUserCtrSkin : UserControl
    {
    }
}
