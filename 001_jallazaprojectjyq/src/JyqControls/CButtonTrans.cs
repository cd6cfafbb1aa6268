using System.Windows.Forms;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 可透明背景的按钮
    /// </summary>
    public class CButtonTrans : Button
    {
        public CButtonTrans()
        {
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }
    }
}
