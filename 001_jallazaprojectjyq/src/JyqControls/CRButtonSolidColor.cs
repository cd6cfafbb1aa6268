/*
 * Paints a rounded colour swatch and, when selected, adds a white rounded outline and a check mark
 * sized from the shorter side. The fill comes from an overridden BackColor kept in its own field.
 * Areas outside the rounded shape are cleared to the parent's back colour, so the swatch blends
 * into its panel.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 纯色色块按钮，选中时画白色对勾；不抢焦点，点击时输入焦点留在原处
    /// </summary>
    public class CRButtonSolidColor : Control
    {
        private bool m_bSelected = false;
        private Color m_colorBack = Color.White;

        public CRButtonSolidColor()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.Selectable, false);
            this.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Stored only in m_colorBack and never passed to the base property, so the base
        /// BackColorChanged is not raised; OnPaint is the only place that uses it.
        /// </summary>
        public override Color BackColor
        {
            get { return m_colorBack; }
            set
            {
                m_colorBack = value;
                this.Invalidate();
            }
        }

        public Color getBackColor()
        {
            return m_colorBack;
        }

        public void setSelected(bool bSel)
        {
            m_bSelected = bSel;
            this.Invalidate();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            e.Graphics.Clear(this.Parent != null ? this.Parent.BackColor : SystemColors.Control);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighQuality;
            Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);
            Tools.CDraw.fillRRect(rect, g, 6, m_colorBack);
            if (m_bSelected)
            {
                Tools.CDraw.drawRRect(rect, g, 6, Color.White);
                // Check mark geometry: for a 30x24 swatch s is 8 and the centre is (15,12), giving
                // the points (11,12), (14,14) and (19,10).
                int s = System.Math.Min(this.Width, this.Height) / 3;
                Point c = new Point(this.Width / 2, this.Height / 2);
                using (Pen pen = new Pen(Color.White, 2))
                {
                    g.DrawLines(pen, new Point[] { new Point(c.X - s / 2, c.Y), new Point(c.X - s / 6, c.Y + s / 3), new Point(c.X + s / 2, c.Y - s / 3) });
                }
            }
        }
    }
}
