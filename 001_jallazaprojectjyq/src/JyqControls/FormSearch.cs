/*
 * Reruns a search each time the input text changes. It lists every line in every category whose
 * text contains the input, ignoring case under the current culture, as one CLineSearch row each.
 * search disposes of the previous rows, adds the new ones and calls layoutResult, which stacks
 * them from the top at the panel width less a scrollbar. ctr_show repeats the search with the text
 * still in the box, so the results follow data that changed while the panel was hidden.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 搜索：在所有分类的行里找包含输入文字的行，每条结果是一个 CLineSearch
    /// </summary>
    public class FormSearch : CWinBase
    {
        private CInput m_input;
        private Label m_labelTip;
        private Panel m_panelResult;

        public FormSearch()
        {
            this.Font = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            m_input = new CInput();
            m_input.setTip("搜索内容");
            m_input.Location = new Point(15, 15);
            m_input.Size = new Size(270, 32);
            m_input.eventTextChanged += new Action<string>(search);

            m_labelTip = new Label();
            m_labelTip.AutoSize = true;
            m_labelTip.BackColor = Color.Transparent;
            m_labelTip.Location = new Point(20, 60);
            m_labelTip.Text = "没有找到相关内容";
            m_labelTip.Visible = false;

            m_panelResult = new Panel();
            m_panelResult.AutoScroll = true;
            m_panelResult.BackColor = Color.Transparent;
            m_panelResult.Location = new Point(0, 55);

            this.Controls.Add(m_input);
            this.Controls.Add(m_labelTip);
            this.Controls.Add(m_panelResult);
            initPanel(ctr_Resize);
        }

        public override void ctr_show()
        {
            fillParent();
            search(m_input.Text);
            m_input.Focus();
        }

        private void ctr_Resize(object sender, EventArgs e)
        {
            // The input keeps the same margin on both sides: the width minus twice its left
            // offset, so a panel 300 wide gives 270.
            m_input.Width = this.Width - m_input.Left * 2;
            // The result area fills everything below its fixed top, clamped at 0 height for a very
            // short panel.
            m_panelResult.Size = new Size(this.Width, Math.Max(0, this.Height - m_panelResult.Top));
            layoutResult();
        }

        private void layoutResult()
        {
            int y = 0;
            // The width always leaves room for a vertical scrollbar, so rows keep the same width
            // whether or not one appears.
            int nWidth = m_panelResult.ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
            foreach (Control ctr in m_panelResult.Controls)
            {
                ctr.Width = nWidth;
                // Adding the scroll offset, which is zero or negative, keeps rows in place
                // relative to the content when a resize happens while the panel is scrolled.
                ctr.Location = new Point(0, y + m_panelResult.AutoScrollPosition.Y);
                y += ctr.Height;
            }
        }

        /// <summary>
        /// 文字为空时不显示任何结果；不为空而没有一行包含它时显示提示
        /// </summary>
        public void search(string strText)
        {
            m_panelResult.SuspendLayout();
            // Disposing a row also removes it from Controls, so index 0 is taken until none
            // remain.
            while (m_panelResult.Controls.Count > 0)
            {
                m_panelResult.Controls[0].Dispose();
            }
            // The scroll position is reset so that new results are laid out from the top.
            m_panelResult.AutoScrollPosition = Point.Empty;
            int nCount = 0;
            // An empty query produces no rows at all rather than listing everything.
            if (!string.IsNullOrEmpty(strText) && ModelData.modelMain != null)
            {
                foreach (ModelTagAndData tagData in ModelData.modelMain.data)
                {
                    foreach (DataLine line in tagData.data.listLines)
                    {
                        if (!string.IsNullOrEmpty(line.text) && line.text.IndexOf(strText, StringComparison.CurrentCultureIgnoreCase) >= 0)
                        {
                            CLineSearch ctr = new CLineSearch();
                            // This first width is replaced by layoutResult, which subtracts the
                            // scrollbar width.
                            ctr.Width = m_panelResult.ClientSize.Width;
                            ctr.setData(tagData.tag, line);
                            m_panelResult.Controls.Add(ctr);
                            nCount++;
                        }
                    }
                }
            }
            // The tip appears only for a non-empty query with no match; an empty query hides both
            // the tip and the result panel.
            m_labelTip.Visible = !string.IsNullOrEmpty(strText) && nCount == 0;
            m_panelResult.Visible = nCount > 0;
            layoutResult();
            m_panelResult.ResumeLayout();
        }
    }
}
