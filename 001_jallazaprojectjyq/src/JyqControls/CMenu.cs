using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// CComboBox 的下拉列表，显示在所属控件下面，选中后发 eveSel(key, text)
    /// </summary>
    public class CMenu : ToolStripDropDown
    {
        Control m_owner;
        public event Action<string, string> eveSel;

        public CMenu(Control owner)
        {
            m_owner = owner;
            this.AutoSize = false;
            this.Padding = new Padding(1);
        }

        public void setData(Dictionary<string, string> data)
        {
            this.Items.Clear();
            foreach (var kv in data)
            {
                ToolStripMenuItem it = new ToolStripMenuItem(kv.Value);
                it.Tag = kv.Key;
                it.AutoSize = false;
                it.Size = new Size(Width - 2, 22);
                this.Items.Add(it);
            }
            this.Height = data.Count * 22 + 4;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            foreach (ToolStripItem it in this.Items)
            {
                it.Width = Width - 2;
            }
        }

        public new void Show()
        {
            base.Show(m_owner, new Point(0, m_owner.Height));
        }

        protected override void OnItemClicked(ToolStripItemClickedEventArgs e)
        {
            base.OnItemClicked(e);
            this.Close();
            if (eveSel != null)
            {
                eveSel((string)e.ClickedItem.Tag, e.ClickedItem.Text);
            }
        }
    }
}
