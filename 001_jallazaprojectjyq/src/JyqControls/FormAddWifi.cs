/*
 * Adds the WiFi the machine is connected to now. clear reads the current network name, shows it,
 * and enables Add only when there is a name that is not yet in the list. Add stores a new entry
 * with a fresh id and the trimmed alias, saves and uploads it, has the dialog rebuild its WiFi
 * list, and goes back. Back hides this page and reopens the WiFi page through the host dialog,
 * which it reaches by casting Parent to FormAddTimer. The network name is read only in clear, so
 * the page reflects the connection at that call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.Core;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 添加 WiFi：取当前连接的 WiFi，起个别名后加入列表
    /// </summary>
    public class FormAddWifi : UserControl
    {
        Label m_labelName;
        Label m_labelTip;
        TextBox m_textAlias;
        CLabel m_buttonAdd;
        string m_strName;

        public FormAddWifi()
        {
            this.Size = new Size(280, 250);
            this.BackColor = Color.FromArgb(-2434342);
            this.Controls.Add(new Label() { Text = "当前WiFi：", Location = new Point(15, 20), AutoSize = true });
            m_labelName = new Label() { Location = new Point(95, 20), Size = new Size(170, 20) };
            this.Controls.Add(m_labelName);
            this.Controls.Add(new Label() { Text = "别名：", Location = new Point(15, 60), AutoSize = true });
            m_textAlias = new TextBox() { Location = new Point(95, 56), Size = new Size(160, 21) };
            this.Controls.Add(m_textAlias);
            m_labelTip = new Label() { Location = new Point(15, 95), Size = new Size(250, 20), ForeColor = Color.Red };
            this.Controls.Add(m_labelTip);

            m_buttonAdd = new CLabel() { Text = "添加", Location = new Point(128, 205), Size = new Size(60, 30) };
            m_buttonAdd.setSelected(0, 12);
            m_buttonAdd.Click += buttonAdd_Click;
            this.Controls.Add(m_buttonAdd);
            CLabel buttonBack = new CLabel() { Text = "返回", Location = new Point(195, 205), Size = new Size(60, 30) };
            buttonBack.setSelected(0, 12);
            buttonBack.Click += (s, e) => back();
            this.Controls.Add(buttonBack);
        }

        public void clear()
        {
            m_textAlias.Text = string.Empty;
            m_strName = CAlarmWifi.getCurWifi();
            m_labelName.Text = string.IsNullOrEmpty(m_strName) ? "未连接WiFi" : m_strName;
            m_labelTip.Text = string.Empty;
            // Duplicates are found by network name, not by alias, so the same network cannot be
            // added twice under different aliases.
            if (!string.IsNullOrEmpty(m_strName) && ModelData.wifiData.data.Exists(m => m.name == m_strName))
            {
                m_labelTip.Text = "这个WiFi已经添加过了";
            }
            // Add is enabled only when a network is connected and no warning was set; a network
            // that is already listed leaves the tip text and so disables Add.
            m_buttonAdd.Enabled = !string.IsNullOrEmpty(m_strName) && string.IsNullOrEmpty(m_labelTip.Text);
        }

        void back()
        {
            this.Hide();
            FormAddTimer form = (FormAddTimer)Parent;
            form.labelWifi_Click(null, null);
        }

        void buttonAdd_Click(object sender, EventArgs e)
        {
            // Enabled is checked again here, so a click that reaches the handler while Add is
            // disabled does nothing.
            if (!m_buttonAdd.Enabled)
            {
                return;
            }
            // A blank or whitespace-only alias falls back to the network name; otherwise the
            // trimmed text is used.
            CWifiItem wifi = new CWifiItem()
            {
                wifiId = CCommon.CreateId(),
                name = m_strName,
                alias = string.IsNullOrEmpty(m_textAlias.Text.Trim()) ? m_strName : m_textAlias.Text.Trim()
            };
            // The entry is added and written to file first, and then this single entry is uploaded
            // with the ACTION_I action.
            ModelData.wifiData.add(wifi);
            ModelData.wifiData.saveToFile();
            CWifiData.upload(wifi, CRetSyncUserWifiOne.ACTION_I);
            ((FormAddTimer)Parent).updateWifiList();
            // The dialog's list is rebuilt just before back reopens the WiFi page, so the new
            // entry is already there.
            back();
        }
    }
}
