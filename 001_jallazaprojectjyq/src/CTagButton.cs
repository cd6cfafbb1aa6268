/*
 * Declares a hand-cursor control that paints itself with double buffering, redraws on resize and
 * cannot take keyboard focus.
 */
using System.Windows.Forms;

namespace jallaza.project.jyq
{
    /// <summary>
    /// 分类栏上的图片按钮（新建分类、时间轴），单击时带鼠标参数
    /// </summary>
    public class CTagButton : Control
    {
        public CTagButton()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.Selectable, false);
            this.Cursor = Cursors.Hand;
        }
    }
}
