/*
 * Draws the toolbar logo glyph and, when msgCount is positive, a red badge in the top-right corner
 * that shows the count.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 工具栏左边的标志，右上角显示等待处理的提醒数
    /// </summary>
    public class LogoControl : Control
    {
        /// <summary>
        /// A value of zero or less hides the badge.
        /// </summary>
        private int m_msgCount = 0;

        public LogoControl()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            this.Size = new Size(40, 32);
            this.Cursor = Cursors.Hand;
            this.Font = new Font("Arial", 10f, FontStyle.Bold, GraphicsUnit.Pixel);
        }

        public int msgCount
        {
            get { return m_msgCount; }
            set
            {
                // Setting the count always repaints, even if the value is unchanged.
                m_msgCount = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (Font font = new Font("Arial", 14f, FontStyle.Bold, GraphicsUnit.Pixel))
            {
                g.DrawString("记", font, Brushes.DimGray, 4, 7);
            }
            if (m_msgCount > 0)
            {
                // Counts above 99 show as "99+", so the badge text is never longer than three
                // characters.
                string text = m_msgCount > 99 ? "99+" : m_msgCount.ToString();
                SizeF size = g.MeasureString(text, this.Font);
                // The badge is at least 15 pixels wide. One digit gives a circle and longer text
                // gives a wider oval, right-aligned one pixel from the edge.
                float w = System.Math.Max(size.Width + 2, 15);
                RectangleF rect = new RectangleF(this.Width - w - 1, 1, w, 15);
                g.FillEllipse(Brushes.Red, rect);
                StringFormat sf = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                g.DrawString(text, this.Font, Brushes.White, rect, sf);
            }
        }
    }
}
