/*
 * A small bordered confirmation layer for QQ/WeChat sign-in, with a tip label and two buttons.
 * Confirming calls thirdLogin on the parent FormLogin. Cancelling only hides the layer. Every size
 * and position goes through CWidgetScale.getScale, so the layout follows the display scale.
 */
using jallaza.project.jyq.Tools;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace jallaza.project.jyq.JyqControls.window
{
    /// <summary>
    /// 第三方登录确认层，确定后由登录窗口打开授权页面
    /// </summary>
    class CThirdLoginSel : UserControl
    {
        private Label m_labelTip;
        private Button m_buttonSure;
        private Button m_buttonCancel;

        public CThirdLoginSel()
        {
            this.BackColor = Color.White;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Size = new Size(CWidgetScale.getScale(240), CWidgetScale.getScale(110));
            m_labelTip = new Label();
            m_labelTip.Text = "使用QQ/微信账号登录，将打开授权页面";
            m_labelTip.TextAlign = ContentAlignment.MiddleCenter;
            m_labelTip.Location = new Point(0, CWidgetScale.getScale(10));
            // Width minus 2 keeps the label inside the client area that the single-pixel
            // FixedSingle border leaves.
            m_labelTip.Size = new Size(this.Width - 2, CWidgetScale.getScale(50));
            m_buttonSure = new Button();
            m_buttonSure.Text = "确定";
            m_buttonSure.Size = new Size(CWidgetScale.getScale(80), CWidgetScale.getScale(28));
            m_buttonSure.Location = new Point(CWidgetScale.getScale(30), CWidgetScale.getScale(66));
            m_buttonSure.Click += new EventHandler(this.buttonSure_Click);
            m_buttonCancel = new Button();
            m_buttonCancel.Text = "取消";
            m_buttonCancel.Size = m_buttonSure.Size;
            // At base scale, Cancel starts at 128. Confirm runs from 30 to 110, which leaves an
            // 18-pixel gap between the buttons and a 32-pixel right margin in the 240-wide layer.
            m_buttonCancel.Location = new Point(CWidgetScale.getScale(128), CWidgetScale.getScale(66));
            m_buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            this.Controls.Add(m_labelTip);
            this.Controls.Add(m_buttonSure);
            this.Controls.Add(m_buttonCancel);
        }

        private void buttonSure_Click(object sender, EventArgs e)
        {
            // The cast works only when this layer sits directly inside a FormLogin. Under any
            // other parent the click does nothing.
            FormLogin form = this.Parent as FormLogin;
            if (form != null)
            {
                form.thirdLogin();
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Hiding keeps the control and its handlers, so it can be shown again.
            this.Hide();
        }
    }
}
