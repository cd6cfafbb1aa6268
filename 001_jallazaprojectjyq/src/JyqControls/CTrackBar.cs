/*
 * Draws a horizontal slider over 0 to 100 and moves it to the mouse on a click or a left-button
 * drag, reporting the new value through valChanged. Painting and altVal use the same mapping
 * between Value and X, inset by radius at both ends.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;


namespace jallaza.project.jyq.JyqControls
{
    class CTrackBar : UserControl
    {
        float Minimum = 0;
        float Maximum = 100;
        /// <summary>
        /// Public field: setting it directly repaints nothing and raises no valChanged.
        /// </summary>
        public int Value = 10;
        int radius = 5;
        Size m_sizeSlider = new Size(10, 20);
        public CTrackBar()
        {
            this.SetStyle(ControlStyles.UserPaint, true);
            this.ForeColor = Color.FromArgb(255, 173, 59);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Color colorBg = Color.FromArgb(161, 161, 161);
            float percent = (Value - this.Minimum) / (this.Maximum - this.Minimum);
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            // The slider's center runs from radius to Width - radius. At Width 110 and Value 10,
            // percent is 0.1 and the center is 100 × 0.1 + 5 = 15.
            float sliderPos = (this.Width - this.radius * 2) * percent + this.radius;
            using (Brush brushFore = new SolidBrush(ForeColor))
                g.FillRectangle(brushFore, 0, Height / 2 - 1, sliderPos, 2);
            using (Brush brushBg = new SolidBrush(colorBg))
                g.FillRectangle(brushBg, sliderPos, Height / 2 - 1, Width, 2);

            CDraw.fillRRect(new Rectangle((int)sliderPos - m_sizeSlider.Width / 2, Height / 2 - m_sizeSlider.Height / 2, m_sizeSlider.Width, m_sizeSlider.Height), g, 5, ForeColor);
        }
        protected override void OnClick(EventArgs e)
        {
            altVal();
            base.OnClick(e);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            
            if (Control.MouseButtons == MouseButtons.Left)
            {
                altVal();
            }
            base.OnMouseMove(e);
        }
        #region 滚动条滑块移动到指定位置 是通过TrackBar对象实现的 此对象只能通过操作滑块运动  
        public void altVal()
        {
            Point point = this.PointToClient(Control.MousePosition);
            // The inverse of the paint mapping, clamped to 0..1 and truncated. At Width 110, a
            // click at X 60 gives 55 / 100 = 0.55 and Value 55.
            double percent = (double)(point.X - radius) / (this.Width - radius * 2);
            percent = percent < 0 ? 0 : percent > 1 ? 1 : percent; // 同样处理 值不能小于0 大于1 
            Value = (int)((Maximum - Minimum) *  percent);
            this.Invalidate();
            // valChanged fires on every click and every left-drag move, even when Value is
            // unchanged.
            if (valChanged != null)
            {
                valChanged(Value);
            }
        }
        #endregion

        public event Action<int> valChanged;
    }

}
