/*
 * A borderless, scaled message box with an icon label, a message label, and one or two buttons.
 * Without a callback it shows only OK. With a callback it adds Cancel and places the two buttons
 * side by side. Every button routes through close, which sets DialogResult and closes the form. On
 * OK, close runs the callback and then tells the parent, if it implements IMsgCallBack, with the
 * message text. showIn centres the box over the parent or the main form and picks a modal or
 * modeless display from the owner's state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.JyqControls.window
{
    /// <summary>
    /// 提示框：只有“确定”；有回调时为“确定/取消”，确定后执行回调。
    /// 显示在父控件的中间。
    /// </summary>
    public class FormTips : Form
    {
        public enum eTipsIcon
        {
            INFO = 0,      // 提示
            QUESTION = 1,  // 询问
            INTERR = 2     // 网络错误
        }

        private Label m_labelIcon;
        private Label m_labelMsg;
        private Button m_buttonSure;
        private Button m_buttonCancel;
        private Action m_callBack;
        private Control m_ctrParent;

        public FormTips(Control parent, string msg, Action callBack, eTipsIcon icon)
        {
            m_ctrParent = parent;
            m_callBack = callBack;
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
            this.ShowInTaskbar = false;
            this.BackColor = Color.White;
            this.Font = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            this.Size = CWidgetScale.getScaleSize(new Size(260, 130));
            this.KeyPreview = true;

            m_labelIcon = new Label();
            // INTERR shows ×, QUESTION shows ?, and any other value shows !.
            m_labelIcon.Text = icon == eTipsIcon.INTERR ? "×" : (icon == eTipsIcon.QUESTION ? "?" : "!");
            m_labelIcon.Font = new Font("Arial", 20f, FontStyle.Bold, GraphicsUnit.Pixel);
            m_labelIcon.ForeColor = Color.White;
            // Only INFO gets the blue square. QUESTION and INTERR both use orange.
            m_labelIcon.BackColor = icon == eTipsIcon.INFO ? Color.FromArgb(64, 158, 255) : Color.FromArgb(230, 120, 60);
            m_labelIcon.TextAlign = ContentAlignment.MiddleCenter;
            m_labelIcon.Bounds = new Rectangle(CWidgetScale.getScale(15), CWidgetScale.getScale(20), CWidgetScale.getScale(32), CWidgetScale.getScale(32));
            this.Controls.Add(m_labelIcon);

            m_labelMsg = new Label();
            m_labelMsg.Text = msg;
            m_labelMsg.ForeColor = CGloable.colorText;
            // The text starts at 58 and is Width minus 70 wide, so a 12-pixel right margin
            // (scaled) remains.
            m_labelMsg.Bounds = new Rectangle(CWidgetScale.getScale(58), CWidgetScale.getScale(15), this.Width - CWidgetScale.getScale(70), CWidgetScale.getScale(70));
            m_labelMsg.TextAlign = ContentAlignment.MiddleLeft;
            this.Controls.Add(m_labelMsg);

            m_buttonSure = newButton("确定", DialogResult.OK);
            // Enter presses OK.
            this.AcceptButton = m_buttonSure;
            if (callBack != null)
            {
                m_buttonCancel = newButton("取消", DialogResult.Cancel);
                this.CancelButton = m_buttonCancel;
                // The two buttons sit symmetrically about the centre with 16 scaled pixels between
                // them, keeping the vertical position set in newButton.
                m_buttonSure.Location = new Point(this.Width / 2 - m_buttonSure.Width - CWidgetScale.getScale(8), m_buttonSure.Top);
                m_buttonCancel.Location = new Point(this.Width / 2 + CWidgetScale.getScale(8), m_buttonSure.Top);
            }
            else
            {
                // With a single button, Escape also presses OK, so it closes with the OK result
                // and the parent still gets msgSureCallBack.
                this.CancelButton = m_buttonSure;
            }
        }

        private Button newButton(string text, DialogResult result)
        {
            Button button = new Button();
            button.Text = text;
            button.FlatStyle = FlatStyle.Flat;
            button.Size = CWidgetScale.getScaleSize(new Size(70, 26));
            // By default the button is centred horizontally, 12 scaled pixels above the bottom
            // edge.
            button.Location = new Point((this.Width - button.Width) / 2, this.Height - button.Height - CWidgetScale.getScale(12));
            // The lambda captures this button's result, so each button closes with its own
            // DialogResult.
            button.Click += (sender, e) => close(result);
            this.Controls.Add(button);
            return button;
        }

        private void close(DialogResult result)
        {
            // Close is requested before the callback runs, so the callback works after the box has
            // begun closing.
            this.DialogResult = result;
            this.Close();
            if (result == DialogResult.OK)
            {
                if (m_callBack != null)
                {
                    m_callBack();
                }
                // The parent is notified only on OK, whether or not there is a callback.
                IMsgCallBack msgCallBack = m_ctrParent as IMsgCallBack;
                if (msgCallBack != null)
                {
                    msgCallBack.msgSureCallBack(m_labelMsg.Text);
                }
            }
        }

        /// <summary>
        /// 显示在父控件中间；bModal 为 false 时不等待关闭
        /// </summary>
        public void showIn(bool bModal)
        {
            // When no parent was given, the box centres on the main form.
            Control parent = m_ctrParent ?? FormFactory.getMainForm();
            if (parent != null && parent.IsHandleCreated)
            {
                // Only the vertical offset is clamped at 0. For example, a 400x100 parent and a
                // 260x130 box give an x offset of 70, and a y offset of -15 that becomes 0.
                this.Location = parent.PointToScreen(new Point((parent.Width - this.Width) / 2, Math.Max(0, (parent.Height - this.Height) / 2)));
            }
            Form owner = parent == null ? null : parent.FindForm();
            // A topmost or hidden owner makes the box topmost, so the owner cannot cover it.
            if (owner != null && (owner.TopMost || !owner.Visible))
            {
                this.TopMost = true;
            }
            // Modal display needs a visible owner. In every other case the box is shown modeless,
            // topmost, and showIn returns at once.
            if (bModal && owner != null && owner.Visible)
            {
                this.ShowDialog(owner);
            }
            else
            {
                this.TopMost = true;
                this.Show();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Draws a one-pixel frame, because the form has no border of its own.
            e.Graphics.DrawRectangle(new Pen(CStaticData.formMsgBackColor), 0, 0, this.Width - 1, this.Height - 1);
        }
    }
}
