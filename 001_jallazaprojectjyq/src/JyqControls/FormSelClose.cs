/*
 * A small borderless dialog shown when the main window is closed, where the user picks between
 * hiding to the tray and exiting. Confirming closes the dialog first and then calls hideToTray or
 * exitApp on the main form; cancelling only closes it. The "don't ask again" box is stored in the
 * app configuration only together with the minimize choice.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 关闭按钮的选择框：最小化到托盘或退出程序；勾选“不再提示”并选最小化后，以后直接最小化
    /// </summary>
    public class FormSelClose : Form
    {
        private Label m_labelTitle;
        private RadioButton m_radioMin;
        private RadioButton m_radioExit;
        private CheckBox m_cbNoAsk;
        private Button m_buttonSure;
        private Button m_buttonCancel;

        public FormSelClose()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.KeyPreview = true;
            this.BackColor = Color.White;
            this.Font = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            // The size and every position and button size below go through CWidgetScale, so the
            // layout follows the same scale as the rest of the program.
            this.Size = CWidgetScale.getScaleSize(new Size(240, 150));

            m_labelTitle = new Label() { Text = "关闭主窗口时：", ForeColor = CGloable.colorText, AutoSize = true };
            m_radioMin = new RadioButton() { Text = "最小化到托盘，不退出程序", Checked = true, AutoSize = true };
            m_radioExit = new RadioButton() { Text = "退出程序", AutoSize = true };
            m_cbNoAsk = new CheckBox() { Text = "不再提示", AutoSize = true };
            m_buttonSure = new Button() { Text = "确定", FlatStyle = FlatStyle.Flat, Size = CWidgetScale.getScaleSize(new Size(64, 26)) };
            m_buttonCancel = new Button() { Text = "取消", FlatStyle = FlatStyle.Flat, Size = m_buttonSure.Size };
            m_labelTitle.Location = CWidgetScale.getScale(new Point(16, 12));
            m_radioMin.Location = CWidgetScale.getScale(new Point(24, 36));
            m_radioExit.Location = CWidgetScale.getScale(new Point(24, 60));
            m_cbNoAsk.Location = CWidgetScale.getScale(new Point(24, 84));
            m_buttonSure.Location = CWidgetScale.getScale(new Point(90, 114));
            m_buttonCancel.Location = CWidgetScale.getScale(new Point(162, 114));
            this.Controls.AddRange(new Control[] { m_labelTitle, m_radioMin, m_radioExit, m_cbNoAsk, m_buttonSure, m_buttonCancel });

            m_buttonSure.Click += new EventHandler(buttonSure_Click);
            m_buttonCancel.Click += (sender, e) => this.Close();
            // Enter confirms and Esc cancels, through AcceptButton and CancelButton.
            this.AcceptButton = m_buttonSure;
            this.CancelButton = m_buttonCancel;
        }

        private void buttonSure_Click(object sender, EventArgs e)
        {
            // The main form is fetched before Close, and the chosen action then runs on it after
            // the dialog is gone.
            MainForm mainForm = FormFactory.getMainForm();
            this.Close();
            if (m_radioMin.Checked)
            {
                if (m_cbNoAsk.Checked)
                {
                    // Saved at once, so later closes can skip this dialog; choosing exit with the
                    // box checked stores nothing.
                    ModelData.appConf.bCloseButtonMin = true;
                    ModelData.appConf.save();
                }
                mainForm.hideToTray();
            }
            else
            {
                mainForm.exitApp();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // A one-pixel frame stands in for the missing border; width and height minus 1 keep
            // the right and bottom edges inside the form.
            e.Graphics.DrawRectangle(new Pen(CStaticData.formMsgBackColor), 0, 0, this.Width - 1, this.Height - 1);
        }
    }
}
