/*
 * Draws a thumbnail button that stretches its BackgroundImage over the whole client area and,
 * while selected, outlines it with a 3-pixel frame. setSelected stores the flag and invalidates,
 * and OnPaint reads the flag on the next repaint.
 */
using System.Drawing;
using System.Windows.Forms;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 图片皮肤的缩略图按钮，选中时加边框
    /// </summary>
    public class CRButtonSkin : Control
    {
        private bool m_bSelected = false;

        public CRButtonSkin()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw, true);
            // Not selectable, so the button cannot be tabbed to or become the focused control.
            this.SetStyle(ControlStyles.Selectable, false);
            this.Cursor = Cursors.Hand;
        }

        public void setSelected(bool bSel)
        {
            m_bSelected = bSel;
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            if (this.BackgroundImage != null)
            {
                g.DrawImage(this.BackgroundImage, new Rectangle(0, 0, this.Width, this.Height));
            }
            if (m_bSelected)
            {
                using (Pen pen = new Pen(Color.FromArgb(255, 173, 59), 3))
                {
                    // A 3-pixel pen is centred on the path, so starting at 1,1 and shrinking by 3
                    // keeps the stroke inside the bounds; on a 40x40 button the rectangle runs
                    // from 1 to 38.
                    g.DrawRectangle(pen, 1, 1, this.Width - 3, this.Height - 3);
                }
            }
        }
    }
}
