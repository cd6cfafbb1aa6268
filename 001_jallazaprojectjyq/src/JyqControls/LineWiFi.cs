/*
 * Builds a fixed 300 by 30 row holding a radio button and a left-aligned label, both placed from a
 * 5-pixel padding; the two controls are public so callers set their text and state directly.
 */
using System.Drawing;
using System.Windows.Forms;


namespace jallaza.project.jyq.JyqControls
{
    public class LineWiFi:UserControl
    {

        public RadioButton radio;
        public Label label;

        private Padding m_padding;

        public LineWiFi()
            : base()
        {
            this.m_padding = new Padding(5);

            radio = new RadioButton();  //选择框
            this.radio.Location = new Point(this.m_padding.Left, this.m_padding.Top);
            this.Controls.Add(this.radio);

            label = new Label();  //WiFi文字
            // The label starts at x = 155 (5 + 150), which leaves the left half of the 300-pixel
            // row to the radio button.
            this.label.Location = new Point(this.m_padding.Left + 150, this.m_padding.Top);
            this.label.TextAlign = ContentAlignment.MiddleLeft;
            this.Controls.Add(this.label);

            this.Width = 300;  //整个控件的宽度、高度
            this.Height = 30;

        }
    }
}
