/*
 * Extends the placeholder input with an arrow label at the right that opens a drop-down of names
 * supplied through setData. A click on a name's row puts that text in the box and raises eveSel,
 * and a click on its × cell raises eveDel. The control itself does not remove the entry from its
 * list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 带已保存账号下拉列表的输入框：右侧箭头打开列表，点名字选中（eveSel），点 × 删除（eveDel）
    /// </summary>
    public class CInputList : CInput
    {
        public event Action<string> eveSel;
        public event Action<string> eveDel;
        private List<string> m_listData = new List<string>();
        private Label m_labelArrow;
        private ToolStripDropDown m_dropDown;

        public CInputList()
        {
            m_labelArrow = new Label();
            m_labelArrow.Text = "▼";
            m_labelArrow.TextAlign = ContentAlignment.MiddleCenter;
            m_labelArrow.ForeColor = Color.Gray;
            m_labelArrow.BackColor = Color.White;
            m_labelArrow.Cursor = Cursors.Hand;
            m_labelArrow.Click += (s, e) => showList();
            this.Controls.Add(m_labelArrow);
        }

        public void setData(List<string> data)
        {
            // Null becomes an empty list, and the arrow is hidden while there is nothing to show.
            m_listData = data ?? new List<string>();
            m_labelArrow.Visible = m_listData.Count > 0;
        }

        protected override void resizeComponent()
        {
            base.resizeComponent();
            // For a 200 x 30 control the arrow is 19 x 24 at x 173, and the text box and tip are
            // cut to end at 173 so text never runs under the arrow.
            m_labelArrow.Size = new Size(this.Height / 2 + 4, this.Height - 6);
            m_labelArrow.Location = new Point(this.Width - this.Height / 2 - 12, 3);
            m_TextBox.Width = Math.Min(m_TextBox.Width, m_labelArrow.Left - m_TextBox.Left);
            m_labelTip.Width = m_TextBox.Width;
        }

        private void showList()
        {
            // Each opening builds a fresh drop-down from the current data, after closing and
            // disposing the previous one.
            if (m_dropDown != null)
            {
                m_dropDown.Close();
                m_dropDown.Dispose();
            }
            Panel panel = new Panel();
            panel.BackColor = Color.White;
            // Each row is the control height minus 4 tall; the name takes the width minus one row
            // height, and a square × cell fills the rest.
            int h = this.Height - 4;
            int y = 0;
            foreach (string name in m_listData)
            {
                // Each row's click handlers capture item, the name of that row.
                string item = name;
                Label labelName = new Label();
                labelName.Text = item;
                labelName.TextAlign = ContentAlignment.MiddleLeft;
                labelName.Bounds = new Rectangle(0, y, this.Width - h, h);
                labelName.Cursor = Cursors.Hand;
                labelName.Click += (s, e) =>
                {
                    // The drop-down is closed before setText and eveSel run.
                    m_dropDown.Close();
                    this.setText(item);
                    if (eveSel != null)
                    {
                        eveSel(item);
                    }
                };
                Label labelDel = new Label();
                labelDel.Text = "×";
                labelDel.TextAlign = ContentAlignment.MiddleCenter;
                labelDel.Bounds = new Rectangle(this.Width - h, y, h, h);
                labelDel.Cursor = Cursors.Hand;
                labelDel.Click += (s, e) =>
                {
                    m_dropDown.Close();
                    if (eveDel != null)
                    {
                        eveDel(item);
                    }
                };
                panel.Controls.Add(labelName);
                panel.Controls.Add(labelDel);
                y += h;
            }
            // The height is at least 1, so an empty list still gives a valid host size.
            panel.Size = new Size(this.Width, Math.Max(y, 1));
            ToolStripControlHost host = new ToolStripControlHost(panel);
            host.Margin = Padding.Empty;
            host.Padding = Padding.Empty;
            host.AutoSize = false;
            host.Size = panel.Size;
            m_dropDown = new ToolStripDropDown();
            m_dropDown.Padding = Padding.Empty;
            m_dropDown.Items.Add(host);
            // The list opens just below the control, aligned with its left edge.
            m_dropDown.Show(this, new Point(0, this.Height));
        }
    }
}
