/*
 * A RichTextBox for one editable line that greys out and strikes through the text when the line is
 * complete. When link detection is on, it underlines and colours URL ranges itself instead of
 * using the built-in DetectUrls. Every change that can reset the formatting goes through
 * markLinks: text, font, fore colour, back colour and handle creation. markLinks reformats the
 * whole text and then restores the selection. setComplete changes the font first and then
 * ForeColor, whose setter swaps in the grey while the line is complete. m_bMarking keeps markLinks
 * from running again while it is selecting and formatting.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 行编辑框：完成的行灰色加删除线；识别网址时网址显示为蓝色下划线
    /// </summary>
    public class CTextBox : RichTextBox
    {
        public static Color s_colorComplete = Color.FromArgb(160, 160, 160);
        public static Color s_colorLink = Color.Blue;
        bool m_bComplete = false;
        bool m_bLink = false;
        bool m_bMarking = false;
        // 文本里有过网址格式
        bool m_bMarked = false;

        public CTextBox()
        {
            this.DetectUrls = false;
            this.ScrollBars = RichTextBoxScrollBars.None;
        }

        // 和 Windows 一样，多行时不按字体自动调整高度（高度由行控件按行数设置）
        public override bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
            set
            {
                // Multi-line boxes never auto-size; a single-line box keeps the requested value.
                base.AutoSize = value && !this.Multiline;
            }
        }

        // 完成的行保持完成的颜色
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                // While the line is complete the requested colour is ignored, so a skin change
                // keeps the grey until setComplete(false, ...) is called.
                base.ForeColor = m_bComplete ? s_colorComplete : value;
                markLinks();
            }
        }

        /// <summary>
        /// 先建立句柄（Windows 取行号时也会建立），折行才按宽度计算
        /// </summary>
        public override int GetLineFromCharIndex(int index)
        {
            if (!this.IsHandleCreated)
            {
                this.CreateHandle();
            }
            return base.GetLineFromCharIndex(index);
        }

        /// <summary>
        /// 和 Windows 一样，最后一个字符之后的位置返回最后一个字符的索引
        /// </summary>
        public override int GetCharIndexFromPosition(Point pt)
        {
            int index = base.GetCharIndexFromPosition(pt);
            // For "abc" (length 3), a point past the end that the base call maps to 3 becomes 2;
            // an empty box keeps the base result.
            return (index >= this.TextLength && this.TextLength > 0) ? this.TextLength - 1 : index;
        }

        /// <summary>
        /// Ctrl+Shift+A 是选中所有行（上级 ProcessCmdKey 处理），不再全选本行文本；
        /// 没有选中文本时 Ctrl+C 不改剪贴板（保留复制的多行）
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyData == (Keys.Control | Keys.Shift | Keys.A)
                || (e.KeyData == (Keys.Control | Keys.C) && this.SelectionLength == 0))
            {
                // Handled keeps the RichTextBox from acting on these two key combinations itself.
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        protected override void OnBackColorChanged(System.EventArgs e)
        {
            base.OnBackColorChanged(e);
            markLinks();
        }

        public void setComplete(bool completed, Color textColor)
        {
            m_bComplete = completed;
            FontStyle style = completed ? FontStyle.Strikeout : FontStyle.Regular;
            if (this.Font.Style != style)
            {
                // A new Font is built only when the style differs, which avoids a FontChanged and
                // a full reformat when the state is unchanged.
                this.Font = new Font(this.Font, style);
            }
            this.ForeColor = textColor;
        }

        public void hyperlinkDistinguish(bool bVal)
        {
            m_bLink = bVal;
            markLinks();
        }

        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);
            markLinks();
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            markLinks();
            base.OnTextChanged(e);
        }

        protected override void OnFontChanged(System.EventArgs e)
        {
            base.OnFontChanged(e);
            markLinks();
        }

        /// <summary>
        /// 先恢复全部文本的格式，识别网址时再给网址上色加下划线，选择不变
        /// </summary>
        void markLinks()
        {
            // Before the handle exists the call is skipped; OnHandleCreated runs it again once the
            // handle is made.
            if (m_bMarking || !this.IsHandleCreated)
            {
                return;
            }
            Dictionary<int, int> dicLink = m_bLink ? CCommon.getHypeLink(this.Text) : new Dictionary<int, int>();
            // With no links now and none formatted before, there is nothing to undo, so the
            // select-all pass is skipped.
            if (dicLink.Count == 0 && !m_bMarked)
            {
                return;
            }
            m_bMarking = true;
            int nStart = this.SelectionStart;
            int nLen = this.SelectionLength;
            // Resetting the whole text first removes the underline from ranges that are no longer
            // links, for example after the user edits a URL.
            this.SelectAll();
            this.SelectionColor = this.ForeColor;
            this.SelectionFont = this.Font;
            Font fontLink = new Font(this.Font, this.Font.Style | FontStyle.Underline);
            foreach (KeyValuePair<int, int> item in dicLink)
            {
                // Each dictionary entry is used as the start index and length of one link.
                this.Select(item.Key, item.Value);
                // 选中行的背景也是蓝色，网址用文字颜色
                this.SelectionColor = (this.BackColor == s_colorLink) ? this.ForeColor : s_colorLink;
                this.SelectionFont = fontLink;
            }
            // Remembered so the next pass knows there is formatting to clear even when no links
            // remain.
            m_bMarked = dicLink.Count > 0;
            // Restoring the saved start and length keeps the user's caret and selection where they
            // were.
            this.Select(nStart, nLen);
            m_bMarking = false;
        }
    }
}
