/*
 * A single-line input built on CInputBase's m_TextBox, with a gray Label laid over the box as
 * placeholder text. The label shows only while the box is empty, a click on it focuses the box,
 * and each text change is forwarded to eventTextChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 单行输入框，内容为空时显示提示文字
    /// </summary>
    public class CInput : CInputBase
    {
        protected Label m_labelTip;
        public event Action<string> eventTextChanged;

        public CInput()
        {
            m_labelTip = new Label();
            m_labelTip.AutoSize = false;
            m_labelTip.ForeColor = Color.FromArgb(170, 170, 170);
            m_labelTip.BackColor = Color.White;
            m_labelTip.Cursor = Cursors.IBeam;
            // The label covers the box, so without this handler a click on the tip would not reach
            // the text box.
            m_labelTip.MouseDown += (s, e) => m_TextBox.Focus();
            this.Controls.Add(m_labelTip);
            m_labelTip.BringToFront();
            m_TextBox.TextChanged += textBox_TextChanged;
        }

        public bool Multiline
        {
            get { return m_TextBox.Multiline; }
            set { m_TextBox.Multiline = value; }
        }

        public void setTip(string strTip)
        {
            m_labelTip.Text = strTip;
            m_labelTip.Visible = m_TextBox.Text.Length == 0;
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            m_labelTip.Visible = m_TextBox.Text.Length == 0;
            if (eventTextChanged != null)
            {
                eventTextChanged(m_TextBox.Text);
            }
        }

        protected override void resizeComponent()
        {
            base.resizeComponent();
            m_labelTip.Font = m_TextBox.Font;
            // 标签比输入框高一些，中文字体在行高不够时不显示
            int h = Math.Max(m_TextBox.Height, m_TextBox.Font.Height + 6);
            m_labelTip.TextAlign = ContentAlignment.MiddleLeft;
            // The label is centered vertically on the box, and when it is taller the offset is
            // negative; a 20 px box with h = 26 places the label 3 px above the box's top.
            m_labelTip.Bounds = new Rectangle(m_TextBox.Left, m_TextBox.Top + (m_TextBox.Height - h) / 2, m_TextBox.Width, h);
            m_labelTip.BringToFront();
        }
    }
}
