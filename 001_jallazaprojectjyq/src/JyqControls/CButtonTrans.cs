/*
 * A Button that allows a transparent back color and hands focus on when hidden. It does this both
 * when it is hidden while focused and when focus arrives after it is already hidden.
 */
using System;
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
            // Focused is captured before the visibility change, so the decision rests on the state
            // the button had before hiding.
            bool bFocus = this.Focused;
            base.SetVisibleCore(value);
            if (!value && bFocus)
            {
                giveFocusOn();
            }
        }

        // 隐藏的按钮不留焦点（焦点事件可能在隐藏之后才到）
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (!this.Visible)
            {
                giveFocusOn();
            }
        }

        void giveFocusOn()
        {
            if (this.Parent != null)
            {
                // The arguments mean forward, tab stops only, nested and wrapping, so focus lands
                // on the parent's next tab stop and wraps to the first one.
                this.Parent.SelectNextControl(this, true, true, true, true);
            }
        }
    }
}
