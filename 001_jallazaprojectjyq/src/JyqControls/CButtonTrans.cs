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

        /// <summary>
        /// 和 Windows 一样，有焦点时隐藏，焦点移到容器里的下一个控件
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            bool bFocus = this.Focused;
            base.SetVisibleCore(value);
            if (!value && bFocus && this.Parent != null)
            {
                this.Parent.SelectNextControl(this, true, true, true, true);
            }
        }
    }
}
