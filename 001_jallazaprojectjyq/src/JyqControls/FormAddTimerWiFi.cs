/*
 * The WiFi page of the reminder dialog lists each saved WiFi as a line with its own radio button.
 * The user picks one line plus connect or disconnect, and on confirm the page passes a timer with
 * those choices to the dialog's line control. Each radio sits in a separate line control, so
 * WinForms does not group them, and radio_CheckedChanged unchecks the others by hand. The page
 * reaches its host by casting Parent to FormAddTimer, so it expects to sit directly in that
 * dialog. updateWifiList rebuilds the lines from ModelData.wifiData and keeps earlier picks by id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using jallaza.project.jyq.Models;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 提醒框的 WiFi 页：账号的 WiFi 列表，连接时或断开时提醒
    /// </summary>
    public class FormAddTimerWiFi : UserControl
    {
        Panel m_panelList;
        RadioButton m_radioConnect;
        RadioButton m_radioDisconnect;
        List<LineWiFi> m_listLines = new List<LineWiFi>();

        public FormAddTimerWiFi()
        {
            this.Size = new Size(280, 250);
            this.BackColor = Color.FromArgb(-2434342);
            m_panelList = new Panel() { Location = new Point(10, 5), Size = new Size(260, 130), AutoScroll = true, BackColor = Color.White };
            this.Controls.Add(m_panelList);

            LinkLabel labelAdd = new LinkLabel() { Text = "添加WiFi", Location = new Point(12, 142), AutoSize = true };
            labelAdd.Click += (s, e) => ((FormAddTimer)Parent).showAddWifi();
            this.Controls.Add(labelAdd);

            m_radioConnect = new RadioButton() { Text = "连接时提醒", Location = new Point(12, 168), AutoSize = true, Checked = true };
            m_radioDisconnect = new RadioButton() { Text = "断开时提醒", Location = new Point(130, 168), AutoSize = true };
            this.Controls.Add(m_radioConnect);
            this.Controls.Add(m_radioDisconnect);

            CLabel buttonSure = new CLabel() { Text = "确定", Location = new Point(128, 205), Size = new Size(60, 30) };
            buttonSure.setSelected(0, 12);
            buttonSure.Click += buttonSure_Click;
            this.Controls.Add(buttonSure);
            CLabel buttonDel = new CLabel() { Text = "取消", Location = new Point(195, 205), Size = new Size(60, 30) };
            buttonDel.setSelected(0, 12);
            buttonDel.Click += (s, e) => close();
            this.Controls.Add(buttonDel);
            updateWifiList();
        }

        public void updateWifiList()
        {
            // Picks are read before the lines are cleared and restored by wifiId, so a rebuild
            // after adding a WiFi keeps the current choice.
            List<string> listSel = getSel();
            m_panelList.Controls.Clear();
            m_listLines.Clear();
            foreach (CWifiItem wifi in ModelData.wifiData.data)
            {
                LineWiFi line = new LineWiFi();
                line.Tag = wifi.wifiId;
                // Lines stack from the top, each placed at the line count times its height.
                line.Location = new Point(0, m_listLines.Count() * line.Height);
                // The alias is shown when set and the network name otherwise; the second label
                // always shows the name.
                line.radio.Text = string.IsNullOrEmpty(wifi.alias) ? wifi.name : wifi.alias;
                line.Width = m_panelList.ClientSize.Width;
                line.radio.AutoSize = true;
                // Restoring the pick before the handler is attached on the next line keeps it from
                // unchecking lines that are already built.
                line.radio.Checked = listSel.Contains(wifi.wifiId);
                line.radio.CheckedChanged += radio_CheckedChanged;
                line.label.Text = wifi.name;
                m_panelList.Controls.Add(line);
                m_listLines.Add(line);
            }
            if (m_listLines.Count() == 0)
            {
                // The placeholder goes only into the panel, not into m_listLines, so getSel and
                // setData never see it.
                m_panelList.Controls.Add(new Label() { Text = "还没有WiFi，请先添加", AutoSize = true, Location = new Point(5, 10) });
            }
        }

        // 每行在自己的容器里，选中一个时取消其它行
        void radio_CheckedChanged(object sender, EventArgs e)
        {
            if (((RadioButton)sender).Checked)
            {
                foreach (LineWiFi line in m_listLines.Where(m => m.radio != sender))
                {
                    line.radio.Checked = false;
                }
            }
        }

        List<string> getSel()
        {
            return m_listLines.Where(m => m.radio.Checked).Select(m => (string)m.Tag).ToList();
        }

        public void clearSel()
        {
            foreach (LineWiFi line in m_listLines)
            {
                line.radio.Checked = false;
            }
            m_radioConnect.Checked = true;
        }

        public void setData(string wifiIds, bool bConnect)
        {
            // Null becomes empty, and ids are matched whole as list entries, so one id that is
            // part of another does not match.
            List<string> ids = (wifiIds ?? string.Empty).Split(',').ToList();
            foreach (LineWiFi line in m_listLines)
            {
                // Each true assignment runs radio_CheckedChanged, which unchecks the other lines;
                // if several ids match, the last matching line in the list stays checked.
                line.radio.Checked = ids.Contains((string)line.Tag);
            }
            m_radioConnect.Checked = bConnect;
            m_radioDisconnect.Checked = !bConnect;
        }

        void close()
        {
            FormAddTimer form = (FormAddTimer)Parent;
            form.hideWindow();
            form.m_ctrLine.showDtButton();
        }

        void buttonSure_Click(object sender, EventArgs e)
        {
            List<string> listSel = getSel();
            // With nothing picked, no timer is passed on and the page only closes.
            if (listSel.Count() > 0)
            {
                CRetMainContentTimer timer = new CRetMainContentTimer();
                timer.connectWifiIds = string.Join(",", listSel);
                // 0 means remind on connect, 1 means remind on disconnect.
                timer.connectWifiType = m_radioConnect.Checked ? 0 : 1;
                ((FormAddTimer)Parent).m_ctrLine.setDateTimer(timer, false);
            }
            close();
        }
    }
}
