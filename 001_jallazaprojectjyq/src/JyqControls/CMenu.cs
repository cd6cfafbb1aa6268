using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// CComboBox 的下拉列表：显示在所属控件下面的无边框窗口，选中后发 eveSel(key, text)，失去焦点时隐藏
    /// </summary>
    public class CMenu : CForm
    {
        Control m_owner;
        ListBox m_list;
        List<string> m_keys = new List<string>();
        public event Action<string, string> eveSel;

        public CMenu(Control owner)
        {
            m_owner = owner;
            m_list = new ListBox();
            m_list.Dock = DockStyle.Fill;
            m_list.IntegralHeight = false;
            m_list.BorderStyle = BorderStyle.FixedSingle;
            m_list.MouseClick += list_MouseClick;
            this.Controls.Add(m_list);
            this.Deactivate += (s, e) => this.Hide();
        }

        public void setData(Dictionary<string, string> data)
        {
            m_keys = data.Keys.ToList();
            m_list.Items.Clear();
            m_list.Items.AddRange(data.Values.ToArray());
        }

        public new void Show()
        {
            m_list.Font = m_owner.Font;
            this.Size = new Size(m_owner.Width, m_list.ItemHeight * m_keys.Count() + 4);
            this.Location = m_owner.PointToScreen(new Point(0, m_owner.Height));
            this.TopLevel = true;
            this.TopMost = true;
            // Under Mono a modal dialog disables every top-level window that already has a handle,
            // hidden ones too, so a menu shown before the dialog opened is enabled again.
            this.Enabled = true;
            base.Show();
            this.Activate();
        }

        void list_MouseClick(object sender, MouseEventArgs e)
        {
            int index = m_list.IndexFromPoint(e.Location);
            this.Hide();
            // Under Mono the keys keep going to the hidden list, so the focus goes back to the owner.
            m_owner.Focus();
            if (index >= 0 && index < m_keys.Count() && eveSel != null)
            {
                eveSel(m_keys[index], (string)m_list.Items[index]);
            }
        }
    }
}
