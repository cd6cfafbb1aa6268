/*
 * Shows a lock panel over the main window and hides it again only when the entered text matches
 * the account's lock-screen password. ctr_show attaches the panel to the main form the first time
 * it runs. It then makes SetBoundsCore size the panel to cover everything below the toolbar, and
 * clears the input. The unlock button and Enter in the password box both call unlock. unlock
 * clears the box, then either hides the panel and tells the toolbar it is unlocked, or shows the
 * red error line until the user types again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Resources;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 锁屏：盖住整个窗口，输入账户的锁屏密码才能解锁
    /// </summary>
    public class FormLock : CWinBase
    {
        private Label m_labelTitle;
        private CInput m_inputPwd;
        private CLabel m_buttonUnlock;
        private Label m_labelErr;

        public FormLock()
        {
            this.Font = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            m_labelTitle = new Label();
            m_labelTitle.AutoSize = false;
            m_labelTitle.BackColor = Color.Transparent;
            m_labelTitle.Font = new Font("Arial", 16f, FontStyle.Bold, GraphicsUnit.Pixel);
            m_labelTitle.TextAlign = ContentAlignment.MiddleCenter;
            m_labelTitle.Text = "已锁屏";
            m_labelTitle.Size = new Size(200, 30);

            m_inputPwd = new CInput();
            m_inputPwd.setTip("请输入锁屏密码");
            m_inputPwd.setPwd(true);
            m_inputPwd.Size = new Size(200, 32);
            // The handler is attached to the inner textBox of CInput, because Enter has to be
            // caught as a key event rather than as a text change.
            m_inputPwd.textBox.KeyDown += new KeyEventHandler(inputPwd_KeyDown);
            // Any edit hides the error line, so it stays visible only until the user starts
            // retyping.
            m_inputPwd.eventTextChanged += new Action<string>(s => m_labelErr.Visible = false);

            m_buttonUnlock = new CLabel();
            m_buttonUnlock.Text = "解锁";
            m_buttonUnlock.Size = new Size(200, 32);
            m_buttonUnlock.setSelected();
            m_buttonUnlock.Click += new EventHandler(buttonUnlock_Click);

            m_labelErr = new Label();
            m_labelErr.AutoSize = false;
            m_labelErr.BackColor = Color.Transparent;
            m_labelErr.ForeColor = Color.Red;
            m_labelErr.TextAlign = ContentAlignment.MiddleCenter;
            m_labelErr.Text = "密码错误，请重新输入";
            m_labelErr.Size = new Size(200, 24);
            m_labelErr.Visible = false;

            this.Controls.Add(m_labelTitle);
            this.Controls.Add(m_inputPwd);
            this.Controls.Add(m_buttonUnlock);
            this.Controls.Add(m_labelErr);
            // ctr_Resize is handed to initPanel as the method that places the four controls within
            // the panel's current size.
            initPanel(ctr_Resize);
        }

        public override void ctr_show()
        {
            // 盖住工具栏以下的整个窗口（分类栏和编辑区），工具栏上显示锁定的图标
            MainForm mainForm = FormFactory.getMainForm();
            // Reparenting happens only once; on later calls the panel is already a child of the
            // main form and is just resized and raised.
            if (mainForm != null && this.Parent != mainForm)
            {
                mainForm.Controls.Add(this);
                this.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            }
            // The zero bounds are placeholders: SetBoundsCore replaces them with the area under
            // the toolbar whenever the parent is the main form.
            this.SetBounds(0, 0, 0, 0);
            // Raised so it sits above the category bar and the editor, which share the same
            // parent.
            this.BringToFront();
            m_labelErr.Visible = false;
            m_inputPwd.setText(string.Empty);
            m_inputPwd.Focus();
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            MainForm mainForm = FormFactory.getMainForm();
            if (mainForm != null && this.Parent == mainForm)
            {
                // The covered area starts at the bottom of the toolbar's container. Example: a
                // client area of 800x600, padding 5 on every side and a toolbar container bottom
                // of 40 give x 5, y 40, width 790 and height 555.
                int nTop = mainForm.toolsCtr.Parent.Bottom;
                x = mainForm.Padding.Left;
                y = nTop;
                width = mainForm.ClientSize.Width - mainForm.Padding.Horizontal;
                height = mainForm.ClientSize.Height - nTop - mainForm.Padding.Bottom;
                // Marking all bounds as specified makes the base apply the whole computed
                // rectangle, even when the caller asked only for a size or a location change.
                specified = BoundsSpecified.All;
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        private void ctr_Resize(object sender, EventArgs e)
        {
            // All four controls share one left edge, which centres them by the input's width; the
            // input sits a third of the way down. Example: a height of 555 gives y 185, with the
            // title a scaled 45 above, the button 45 below and the error 85 below.
            int x = (this.Width - m_inputPwd.Width) / 2;
            int y = this.Height / 3;
            m_labelTitle.Location = new Point(x, y - CWidgetScale.getScale(45));
            m_inputPwd.Location = new Point(x, y);
            m_buttonUnlock.Location = new Point(x, y + CWidgetScale.getScale(45));
            m_labelErr.Location = new Point(x, y + CWidgetScale.getScale(85));
        }

        /// <summary>
        /// 密码对时解锁并返回 true；不对时提示并返回 false
        /// </summary>
        public bool unlock(string strPwd)
        {
            string strLockPwd = ModelData.userConf.cRetUserInfo.lockScreenPassword;
            // The box is cleared before the check, so after a wrong password the user starts again
            // from an empty field.
            m_inputPwd.setText(string.Empty);
            // An empty or missing configured lock password unlocks on any input, including an
            // empty one.
            if (string.IsNullOrEmpty(strLockPwd) || strPwd == strLockPwd)
            {
                m_labelErr.Visible = false;
                this.Hide();
                if (FormFactory.getMainForm() != null)
                {
                    // Switches the toolbar's lock icon back once the panel is hidden.
                    FormFactory.getMainForm().toolsCtr.setUnlock();
                }
                return true;
            }
            m_labelErr.Visible = true;
            m_inputPwd.Focus();
            return false;
        }

        private void buttonUnlock_Click(object sender, EventArgs e)
        {
            unlock(m_inputPwd.Text);
        }

        private void inputPwd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Suppressing the key press keeps the Enter from also reaching the text box as a
                // typed key.
                e.SuppressKeyPress = true;
                unlock(m_inputPwd.Text);
            }
        }
    }
}
