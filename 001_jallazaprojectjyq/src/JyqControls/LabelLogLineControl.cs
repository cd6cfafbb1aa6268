/*
 * Draws one timeline log entry as a card: its text wrapped to the card width, a left column with
 * the category name, a footer with platform, time and an action-type badge, and a menu to copy the
 * text or jump to the matching editor line. setData stores the fields and assigns Text, whose
 * setter wraps the text into m_listText and resizes the control. Only then does it build m_diff,
 * which maps diff ranges of the unwrapped text onto those wrapped lines. OnPaint walks m_listText
 * and m_diff line by line. Fonts and scaled sizes are static and shared by every instance.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;
using jallaza.project.jyq.Tools;
using jallaza.project.jyq.Resources;
using jallaza.project.jyq.Models;
using System.Linq;
using jallaza.project.jyq.BLL;
using jallaza.project.jyq.Controllers;


namespace jallaza.project.jyq.JyqControls
{
    public class LabelLogLineControl : UserControl
    {
        /// <summary>
        /// Holds the diff of one entry, already split into per-line draw runs, so OnPaint does not
        /// redo the index arithmetic.
        /// </summary>
        private class CTimeAxisLogDiff
        {
            public string oldContent = null;
            /// <summary>
            /// Diffs keyed by start index; when two diffs share a start, only the first one in the
            /// source list is kept.
            /// </summary>
            public Dictionary<int, CTimeAxisDiffItem> dicItems = null;
            /// <summary>
            /// One run list per wrapped line, at the same index as m_listText; the runs in a list
            /// are in ascending order and do not overlap.
            /// </summary>
            public List<List<CTimeAxisLogDrawText>> listItems = null;

            /// <summary>
            /// Returns null when there is no diff or no diff items, which makes OnPaint draw plain
            /// text. It reads labelLogLine.m_listText, so the control's Text must already be set,
            /// and the result matches only that wrapping.
            /// </summary>
            public static CTimeAxisLogDiff toLogDiff(CTimeAxisDiff cTimeAxisDiff, LabelLogLineControl labelLogLine)
            {
                CTimeAxisLogDiff ret = null;
                if (cTimeAxisDiff != null && cTimeAxisDiff.diffItems != null)
                {
                    ret = new CTimeAxisLogDiff();
                    ret.oldContent = cTimeAxisDiff.oldContent;
                    ret.dicItems = new Dictionary<int, CTimeAxisDiffItem>();
                    foreach (CTimeAxisDiffItem diff in cTimeAxisDiff.diffItems)
                    {
                        if (!ret.dicItems.ContainsKey(diff.diffStartIndex))
                        {
                            ret.dicItems.Add(diff.diffStartIndex, diff);
                        }
                    }

                    // nLineStartIdx is the offset of the current wrapped line's first character in
                    // the full text, because diff indexes refer to the unwrapped content.
                    int nLineStartIdx = 0;
                    System.Drawing.Font fCur = LabelLogLineControl.m_fontText;
                    ret.listItems = new List<List<CTimeAxisLogDrawText>>();
                    // Adds a run list for every wrapped line, even an empty one, so OnPaint can
                    // index listItems by line number.
                    for (int extNo = 0; extNo < labelLogLine.m_listText.Count(); extNo++)
                    {
                        ret.listItems.Add(new List<CTimeAxisLogDrawText>());
                        int nPrtLength = labelLogLine.m_listText[extNo].Count();
                        int nItemLength = 0;
                        // Relies on the diffs being enumerated in ascending start order: the first
                        // diff starting at or beyond this line's end stops the scan for the line.
                        foreach (KeyValuePair<int, CTimeAxisDiffItem> item in ret.dicItems)
                        {
                            if (nLineStartIdx + nPrtLength <= item.Key)
                            {
                                break;
                            }
                            // Only diffs that end after this line starts overlap it; diffs lying
                            // wholly before it are skipped.
                            if (nLineStartIdx < item.Key + item.Value.diffLength)
                            {
                                // Example: a line covering full-text indexes 10 to 17 (nPrtLength
                                // 8) and a diff at 15 with length 6 give nStartPos 5 and nLength
                                // min(8, 11) - 5 = 3, the line's last three characters; the next
                                // line, starting at 18, gets nStartPos 0 and nLength 3.
                                int nStartPos = nLineStartIdx > item.Key ? 0 : item.Key - nLineStartIdx;
                                // Pushes the start past the previous run on this line, so runs
                                // from overlapping diffs never cover the same characters.
                                if (nStartPos < nItemLength)
                                {
                                    nStartPos = nItemLength;
                                }
                                int nLength = Math.Min(nPrtLength, item.Key + item.Value.diffLength - nLineStartIdx) - nStartPos;
                                // A zero or negative length means an earlier run on this line
                                // already covered the overlap.
                                if (nLength > 0)
                                {
                                    // Type 1 runs are green-yellow in the normal font and type 2
                                    // runs keep the default colour with strike-out. fCur is
                                    // declared outside both loops, so any other type keeps the
                                    // default colour and reuses the previous run's font.
                                    Color c = EditorLineControl.m_colorText;
                                    if (item.Value.diffType == 1)
                                    {
                                        c = Color.YellowGreen;
                                        fCur = LabelLogLineControl.m_fontText;
                                    }
                                    else if (item.Value.diffType == 2)
                                    {
                                        fCur = LabelLogLineControl.m_fontTextInvalid;
                                    }
                                    ret.listItems[extNo].Add(new CTimeAxisLogDrawText { nStart = nStartPos, nLen = nLength, color = c, font = fCur });
                                    nItemLength = nStartPos + nLength;
                                }
                            }
                        }
                        // Moves to the next wrapped line's start in the full text; this holds
                        // because the wrapped lines concatenate back to the exact text.
                        nLineStartIdx += nPrtLength;
                    }
                }

                return ret;
            }
        }
        /// <summary>
        /// One draw run inside a wrapped line; nStart and nLen are offsets within that line, not
        /// within the full text.
        /// </summary>
        private class CTimeAxisLogDrawText
        {
            public int nStart;
            public int nLen;
            public Color color;
            public System.Drawing.Font font;
        }
        /// <summary>
        /// Initial values, replaced by setData.
        /// </summary>
        private string m_date = "2017年4月12日12:52:21";
        private string m_classifyName = "分类名字";
        private string m_plateformName = "PC软件";
        private int m_terminalId = 0;
        /// <summary>
        /// Replaced by setData only when the category has an entry in the tag colour map.
        /// </summary>
        private System.Drawing.Color m_colorTag = System.Drawing.Color.Green;
        /// <summary>
        /// Indexes ms_listType when the badge is painted, so it must stay within that list's four
        /// entries.
        /// </summary>
        private int m_actionType = (int)EAxisReminderType.U_DELETE;
        /// <summary>
        /// The wrapped lines of the text, in order; their concatenation equals the assigned text.
        /// </summary>
        private List<String> m_listText = new List<string>();

        /// <summary>
        /// Line and category ids the context menu uses to find and locate the source line.
        /// </summary>
        public string m_id = "";
        public string m_classifyid = "";
        public int actionType
        {
            get
            {
                return m_actionType;
            }
        }
        /// <summary>
        /// Null when the entry has no diff; otherwise OnPaint indexes its listItems by wrapped-line
        /// number.
        /// </summary>
        private CTimeAxisLogDiff m_diff = null;
        private static System.Windows.Forms.Padding m_padding = new Padding(5, 4, 10, 4);
        /// <summary>
        /// Extra pixels between wrapped lines, used both in the height the Text setter computes and
        /// in the line positions in OnPaint.
        /// </summary>
        private static int m_nLineSpace = 3;
        /// <summary>
        /// Setting Text rewraps it at the current width and sets Height. It does not rebuild
        /// m_diff, so setData rebuilds it right after.
        /// </summary>
        public override string Text
        {
            get
            {
                // Rejoins the wrapped lines, giving back the assigned text, or an empty string
                // when null was assigned.
                return string.Concat(m_listText);
            }
            set
            {
                Graphics g = this.CreateGraphics();
                int nCurIndex = 0;
                m_listText.Clear();
                string szText = string.IsNullOrEmpty(value) ? string.Empty : value;
                while (nCurIndex < szText.Length)
                {
                    // The layout box is the text column's width by one and a half font heights, so
                    // only one line fits; nCharacterFitted is how many characters of the remaining
                    // text fill that line.
                    g.MeasureString(szText.Substring(nCurIndex, szText.Length - nCurIndex), m_fontText, new Size(this.Width - EditorLineControl.m_padding.Left - EditorLineControl.m_padding.Right - m_leftEdgeWidth - CLineSearch.m_paddingText.Left - CLineSearch.m_paddingText.Right, m_fontText.Height * 3 / 2), StringFormat.GenericTypographic, out int nCharacterFitted, out int nLinesFilled);
                    // A line takes at least one character, even one wider than the room left.
                    nCharacterFitted = Math.Max(nCharacterFitted, 1);
                    m_listText.Add(szText.Substring(nCurIndex, nCharacterFitted));
                    nCurIndex += nCharacterFitted;
                }
                
                // The category name is measured at a 15-pixel width, which stacks it in a narrow
                // column; the control must be tall enough for that column as well as for the text.
                SizeF sizeCategoryText = g.MeasureString(m_classifyName, this.Font, 15);
                g.Dispose();
                // Example: 3 wrapped lines with a 16-pixel font and 3-pixel spacing give 3 × 19 =
                // 57; if the category column measures 70 high, 70 is used instead.
                float fAllRich = (float)(m_listText.Count * (m_fontText.Height + m_nLineSpace));
                fAllRich = sizeCategoryText.Height > fAllRich ? (int)sizeCategoryText.Height : fAllRich;
                // Adds the paddings and the footer strip height, minus a fixed 6, and the result
                // is never allowed below c_miniHeight.
                float fNewHeight = EditorLineControl.m_padding.Top + CLineSearch.m_paddingText.Top
                            + fAllRich
                            + EditorLineControl.m_padding.Bottom + m_altTimeHeight + CLineSearch.m_paddingText.Bottom - 6;
                this.Height = fNewHeight < c_miniHeight ? c_miniHeight : (int)fNewHeight;
            }
        }
        /// <summary>
        /// Order matters: Text must be assigned before toLogDiff, which maps diff indexes onto the
        /// lines that assignment produces.
        /// </summary>
        public void setData(CTimeAxisItem cTimeAxisItem)
        {
            m_actionType = cTimeAxisItem.actionType;
            this.m_date = cTimeAxisItem.createTime;
            this.m_classifyName = cTimeAxisItem.className;
            this.m_plateformName = cTimeAxisItem.terminal;
            this.m_terminalId = cTimeAxisItem.terminalId;
            this.Text = cTimeAxisItem.content;
            m_diff = CTimeAxisLogDiff.toLogDiff(cTimeAxisItem.difference, this);
            this.m_classifyid = cTimeAxisItem.classId;
            this.m_id = cTimeAxisItem.cId;
            if (ModelData.getTagsBColorMap().ContainsKey(cTimeAxisItem.classId))
            {
                m_colorTag = ModelData.getTagsBColorMap()[cTimeAxisItem.classId];
            }
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_copy;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_goItem;
        /// <summary>
        /// Lowest height the Text setter gives the control.
        /// </summary>
        static int c_miniHeight = 100;

        /// <summary>
        /// Shared by every instance and created by the first constructor call.
        /// </summary>
        private static System.Drawing.Font m_fontDate = null;
        public static System.Drawing.Font m_fontText = null;
        private static System.Drawing.Font m_fontTextInvalid = null;
        private static System.Drawing.Font m_fontType = null;
        private static System.Drawing.Color m_ColorDate;
        private static System.Drawing.Color m_ColorHLine;
        /// <summary>
        /// Badge text and colour for each action type, indexed by m_actionType in OnPaint.
        /// </summary>
        private static List<Tuple<string, System.Drawing.Color>> ms_listType = new List<Tuple<string, Color>>();
        /// <summary>
        /// Width of the left column holding the category name and the platform.
        /// </summary>
        private static int m_leftEdgeWidth = 52;
        /// <summary>
        /// Height of the footer strip below the separator line, holding the platform, the time and
        /// the badge.
        /// </summary>
        private static int m_altTimeHeight = 40;

        /// <summary>
        /// GDI call that sets the extra spacing added between characters drawn on a device context.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        public static extern int SetTextCharacterExtra(IntPtr hdc, int nCharExtra);

        /// <summary>
        /// Runs once before first use; fills the badge list in action-type order and scales the
        /// static sizes.
        /// </summary>
        static LabelLogLineControl()
        {
            ms_listType.Add(new Tuple<string, Color>("全部", Color.Green));
            ms_listType.Add(new Tuple<string, Color>("新增", Color.FromArgb(0, 144, 255)));
            ms_listType.Add(new Tuple<string, Color>("修改", Color.FromArgb(255, 162, 0)));
            ms_listType.Add(new Tuple<string, Color>("删除", Color.FromArgb(255, 51, 0)));
            scaleOnce();
        }
        /// <summary>
        /// Converts the static sizes with CWidgetScale; each call passes the current, already
        /// converted values back through getScale.
        /// </summary>
        public static void scaleOnce()
        {
            m_padding = CWidgetScale.getScale(m_padding);
            m_nLineSpace = CWidgetScale.getScale(m_nLineSpace);
            c_miniHeight = CWidgetScale.getScale(c_miniHeight);
            m_leftEdgeWidth = CWidgetScale.getScale(m_leftEdgeWidth);
            m_altTimeHeight = CWidgetScale.getScale(m_altTimeHeight);
        }
        /// <summary>
        /// The shared fonts are built only while m_fontDate is still null, that is, on the first
        /// instance. Mouse down, up and move are handed to the main form's centre panel handlers.
        /// </summary>
        public LabelLogLineControl()
        {
            InitializeComponent();
            if (m_fontDate == null)
            {
                m_fontDate = new Font("Arilal", CWidgetScale.getScale(11), FontStyle.Regular, GraphicsUnit.Pixel);
                m_fontText = new Font("Arilal", CWidgetScale.getScale(12), FontStyle.Regular, GraphicsUnit.Pixel);
                m_fontTextInvalid = new Font("Arilal", CWidgetScale.getScale(12), FontStyle.Regular | FontStyle.Strikeout, GraphicsUnit.Pixel);
                m_fontType = new Font("Arilal", CWidgetScale.getScale(11), FontStyle.Regular, GraphicsUnit.Pixel);
                m_ColorDate = Color.FromArgb(0x33, 0x33, 0x33);
                m_ColorHLine = Color.FromArgb(0xa1, 0xa1, 0xa1);
            }
            this.Padding = new Padding(0);
            this.Margin = new Padding(0);
            this.BackColor = Color.Transparent;
            // Must follow InitializeComponent, which creates contextMenuStrip1.
            this.ContextMenuStrip = contextMenuStrip1;
            this.MouseDown += FormFactory.getMainForm().panelCenter_MouseDown;
            this.MouseUp += FormFactory.getMainForm().panelCenter_MouseUp;
            this.MouseMove += FormFactory.getMainForm().panelCenter_MouseMove;
        }
        /// <summary>
        /// Assigning Text here rewraps and resizes the control but leaves m_diff as it was.
        /// </summary>
        private void ctr_Load(object sender, EventArgs e)
        {
            Text = "这里显示单条内容，全部的内容，如果显示不完，就无限往下即可，只显示内容不显示提醒时间";
        }

        /// <summary>
        /// Paints in this order: card shadow and backgrounds, pin, text lines with diff runs,
        /// category name, separator, platform, time, then the action badge.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighQuality;

            string szTerminal = "PC";
            Image imgSrc = Resource1.plateform_pc;
            // Ids 1 to 7 pick an icon and label; any other id, including the default 0, falls back
            // to PC.
            switch (m_terminalId)
            {
                case 2:
                    imgSrc = Resource1.plateform_pc;
                    szTerminal = "PC";
                    break;
                case 3:
                    imgSrc = Resource1.plateform_ios;
                    szTerminal = "iOS";
                    break;
                case 4:
                    imgSrc = Resource1.plateform_android;
                    szTerminal = "安卓";
                    break;
                case 1:
                    imgSrc = Resource1.plateform_web;
                    szTerminal = "Web";
                    break;
                case 5:
                    imgSrc = Resource1.plateform_wap;
                    szTerminal = "M站";
                    break;
                case 7:
                    imgSrc = Resource1.plateform_mac;
                    szTerminal = "Mac";
                    break;
                case 6:
                    imgSrc = Resource1.plateform_pad;
                    szTerminal = "Ipad";
                    break;
            }

            // 外边框
            CDraw.drawShadow(new Rectangle(EditorLineControl.m_padding.Left, EditorLineControl.m_padding.Top,
                this.Width - EditorLineControl.m_padding.Left - EditorLineControl.m_padding.Right,
                this.Height - EditorLineControl.m_padding.Top - EditorLineControl.m_padding.Bottom), g, 5);

            // 背景色
            Brush bEdge = new SolidBrush(EditorLineControl.m_backColorEdge);
            Brush bBack = new SolidBrush(EditorLineControl.mc_backColorText);
            g.FillRectangle(bEdge, new Rectangle(EditorLineControl.m_padding.Left, EditorLineControl.m_padding.Top, m_leftEdgeWidth, this.Height - (EditorLineControl.m_padding.Top + EditorLineControl.m_padding.Bottom)));
            g.FillRectangle(bBack, new Rectangle(EditorLineControl.m_padding.Left + m_leftEdgeWidth, EditorLineControl.m_padding.Top, this.Width - (EditorLineControl.m_padding.Left + m_leftEdgeWidth + EditorLineControl.m_padding.Right), this.Height - (EditorLineControl.m_padding.Top + EditorLineControl.m_padding.Bottom)));

            // 图钉
            g.DrawImage(Resource1.editor_pin, new Rectangle(CWidgetScale.getScale(-7), EditorLineControl.m_padding.Top + CWidgetScale.getScale(13), Resource1.editor_pin.Width, Resource1.editor_pin.Height));

            // 文本
            int nTextStart_y = EditorLineControl.m_padding.Top + CLineSearch.m_paddingText.Top;
            // Plain runs of a deleted entry are drawn struck out.
            Font curFont = m_actionType == (int)EAxisReminderType.U_DELETE ? m_fontTextInvalid : m_fontText;
            Brush bText = new SolidBrush(EditorLineControl.m_colorText);
            for (int extNo = 0; extNo < m_listText.Count(); extNo++)
            {
                // The x offset of the next run on this line. Widths are measured with m_fontText
                // whatever font the run is drawn in, and each line's y steps by this.Font.Height
                // plus m_nLineSpace.
                float measureX = 0;
                if (null != m_diff)
                {
                    CTimeAxisLogDrawText curItem = null;
                    // Example: for the line "abcdefghij" with runs (2,3) and (7,2), this loop
                    // draws "ab", then "cde" in colour, "fg", then "hi" in colour, and the block
                    // after the loop draws the trailing "j".
                    foreach (CTimeAxisLogDrawText item in m_diff.listItems[extNo])
                    {
                        if (curItem != null)
                        {
                            // This is unmarked text between the previous segment and this one,
                            // drawn like the text outside the segments.
                            int nStart = curItem.nStart + curItem.nLen;
                            int nLength = item.nStart - nStart;
                            if (nLength > 0)
                            {
                                string szContentPadding = m_listText[extNo].Substring(nStart, nLength);
                                SizeF sizePaddingContent = g.MeasureString(szContentPadding, m_fontText, new Size(this.Width, this.Height), StringFormat.GenericTypographic);
                                g.DrawString(szContentPadding, curFont, bText,
                                    new RectangleF(
                                        EditorLineControl.m_padding.Left + m_leftEdgeWidth + CLineSearch.m_paddingText.Left + measureX,
                                        EditorLineControl.m_padding.Top + CLineSearch.m_paddingText.Top + (this.Font.Height + m_nLineSpace) * extNo,
                                        this.Width, this.Height), StringFormat.GenericTypographic);
                                measureX += sizePaddingContent.Width;
                            }
                        }
                        else
                        {
                            // Text before the first run; it is empty when the run starts at offset
                            // 0.
                            string szContentWithOutHighlight = m_listText[extNo].Substring(0, item.nStart);
                            SizeF sizeWithOutHighlight = g.MeasureString(szContentWithOutHighlight, m_fontText, new Size(this.Width, this.Height), StringFormat.GenericTypographic);
                            g.DrawString(szContentWithOutHighlight, curFont, bText,
                                new RectangleF(
                                    EditorLineControl.m_padding.Left + m_leftEdgeWidth + CLineSearch.m_paddingText.Left + measureX,
                                    EditorLineControl.m_padding.Top + CLineSearch.m_paddingText.Top + (this.Font.Height + m_nLineSpace) * extNo,
                                    this.Width, this.Height), StringFormat.GenericTypographic);
                            measureX += sizeWithOutHighlight.Width;
                        }
                        string szContent = m_listText[extNo].Substring(item.nStart, item.nLen);
                        SizeF sizeContent = g.MeasureString(szContent, m_fontText, new Size(this.Width, this.Height), StringFormat.GenericTypographic);
                        using (Brush bItem = new SolidBrush(item.color))
                        g.DrawString(szContent, item.font, bItem,
                            new RectangleF(
                                EditorLineControl.m_padding.Left + m_leftEdgeWidth + CLineSearch.m_paddingText.Left + measureX,
                                EditorLineControl.m_padding.Top + CLineSearch.m_paddingText.Top + (this.Font.Height + m_nLineSpace) * extNo,
                                this.Width, this.Height), StringFormat.GenericTypographic);
                        measureX += sizeContent.Width;
                        curItem = item;
                    }
                    // Draws whatever follows the last run, up to the end of the line.
                    if (curItem != null)
                    {
                        int nStart = curItem.nStart + curItem.nLen;
                        int nLength = m_listText[extNo].Length - nStart;
                        if (nLength > 0)
                        {
                            string szContentPadding = m_listText[extNo].Substring(nStart, nLength);
                            SizeF sizePaddingContent = g.MeasureString(szContentPadding, m_fontText, new Size(this.Width, this.Height), StringFormat.GenericTypographic);
                            g.DrawString(szContentPadding, curFont, bText,
                                new RectangleF(
                                    EditorLineControl.m_padding.Left + m_leftEdgeWidth + CLineSearch.m_paddingText.Left + measureX,
                                    EditorLineControl.m_padding.Top + CLineSearch.m_paddingText.Top + (this.Font.Height + m_nLineSpace) * extNo,
                                    this.Width, this.Height), StringFormat.GenericTypographic);
                            measureX += sizePaddingContent.Width;
                        }
                    }
                }
                // Lines without runs are drawn whole in one call; this also covers entries with no
                // diff at all.
                if (null == m_diff || m_diff.listItems[extNo] == null || m_diff.listItems[extNo].Count() == 0)
                {
                    g.DrawString(m_listText[extNo], curFont, bText,
                        new RectangleF(EditorLineControl.m_padding.Left + m_leftEdgeWidth + CLineSearch.m_paddingText.Left,
                            EditorLineControl.m_padding.Top + CLineSearch.m_paddingText.Top + (this.Font.Height + m_nLineSpace) * extNo,
                            this.Width, this.Height), StringFormat.GenericTypographic);
                }

            }

            // The bold font is used only for measuring; the name is drawn with m_fontDate inside a
            // box of the measured width, so it wraps into a narrow column.
            Font fontCategory = new Font(Font.FontFamily, Font.Size, FontStyle.Bold);
            SizeF sizeCategory = g.MeasureString(m_classifyName, fontCategory, CWidgetScale.getScale(15));
            fontCategory.Dispose();
            int nCategoryTextWidth = (int)Math.Ceiling(sizeCategory.Width);
            int nCategoryTextHeight = (int)Math.Ceiling(sizeCategory.Height);
            Brush bCategory = new SolidBrush(Color.FromArgb(64,146,164));
            // Centres the column horizontally in the left edge, shifted 8 scaled pixels, and
            // vertically in the area above the footer.
            g.DrawString(m_classifyName, m_fontDate, bCategory,
                new Rectangle(EditorLineControl.m_padding.Left + (m_leftEdgeWidth - nCategoryTextWidth) / 2 + CWidgetScale.getScale(8), EditorLineControl.m_padding.Top + (this.Height - EditorLineControl.m_padding.Top - EditorLineControl.m_padding.Bottom - m_altTimeHeight - nCategoryTextHeight) / 2+CWidgetScale.getScale(3),
                nCategoryTextWidth, CWidgetScale.getScale(100)), StringFormat.GenericTypographic);


            // 分隔线
            nTextStart_y = this.Height - EditorLineControl.m_padding.Bottom - m_altTimeHeight;
            Pen penLine = new System.Drawing.Pen(Color.FromArgb(224, 223, 222), CWidgetScale.getScale(2));
            g.DrawLine(penLine, new Point(EditorLineControl.m_padding.Left, nTextStart_y), new Point(this.Width - EditorLineControl.m_padding.Right, nTextStart_y));

            SizeF sizePlatform = g.MeasureString(szTerminal, m_fontDate);
            // Centres the icon and its label together in the left column, using half of what
            // remains of m_leftEdgeWidth after both widths.
            int nPlateformLeft = (int)(m_leftEdgeWidth - sizePlatform.Width - imgSrc.Width) / 2;
            g.DrawImage(imgSrc, new Point(EditorLineControl.m_padding.Left + nPlateformLeft, nTextStart_y + (m_altTimeHeight - imgSrc.Height) / 2));
            Brush bPlatform = new SolidBrush(Color.FromArgb(153,148,133));
            g.DrawString(szTerminal, m_fontDate, bPlatform, (EditorLineControl.m_padding.Left + nPlateformLeft + imgSrc.Width),nTextStart_y + (m_altTimeHeight - sizePlatform.Height) / 2);

            // 修改时间
            nTextStart_y += CWidgetScale.getScale(15);
            Brush bDate = new SolidBrush(m_ColorDate);
            g.DrawString(m_date, m_fontDate, bDate, EditorLineControl.m_padding.Left + m_leftEdgeWidth + CLineSearch.m_paddingText.Left, nTextStart_y + CWidgetScale.getScale(2));

            // label
            Brush bType = new SolidBrush(ms_listType[m_actionType].Item2);
            // The badge sits at a fixed scaled x of 240 whatever the control's width; its colour
            // and text come from ms_listType[m_actionType].
            g.FillRectangle(bType, CWidgetScale.getScale(240), nTextStart_y - CWidgetScale.getScale(3), CWidgetScale.getScale(35), CWidgetScale.getScale(18));
            Brush bTypeText = new SolidBrush(Color.White);
            g.DrawString(ms_listType[m_actionType].Item1, m_fontDate, bTypeText, CWidgetScale.getScale(245), nTextStart_y);
            bPlatform.Dispose();
            bDate.Dispose();
            bTypeText.Dispose();
            bEdge.Dispose();
            bBack.Dispose();
            bText.Dispose();
            bCategory.Dispose();
            penLine.Dispose();
            bType.Dispose();

        }
        /// <summary>
        /// Runs action on a Graphics wrapped around g's device context, with nCharExtra pixels of
        /// extra character spacing. While the context is held, g is locked, so the action must draw
        /// only with the Graphics it receives. The finally block resets the spacing to 0 and
        /// releases the context even when the action throws.
        /// </summary>
        private void DrawStringExtra(Graphics g, int nCharExtra, Action<Graphics> action)
        {
            IntPtr hDc = g.GetHdc();
            SetTextCharacterExtra(hDc, nCharExtra);
            try
            {
                using (var graphics = System.Drawing.Graphics.FromHdc(hDc))
                {
                    action(graphics);
                }
            }
            finally
            {
                SetTextCharacterExtra(hDc, 0);
                g.ReleaseHdc(hDc);
            }
        }

        #region 跟编辑器对应的行
        /// <summary>
        /// Builds the right-click menu with a copy item and a locate item; its Opening handler
        /// decides whether locate is enabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ToolStripMenuItem_copy = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_goItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItem_copy,
            this.ToolStripMenuItem_goItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(153, 70);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // ToolStripMenuItem_copy
            // 
            this.ToolStripMenuItem_copy.Name = "ToolStripMenuItem_copy";
            this.ToolStripMenuItem_copy.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_copy.Text = "复制";
            this.ToolStripMenuItem_copy.Click += new System.EventHandler(this.ToolStripMenuItem_copy_Click);
            // 
            // ToolStripMenuItem_goItem
            // 
            this.ToolStripMenuItem_goItem.Name = "ToolStripMenuItem_goItem";
            this.ToolStripMenuItem_goItem.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_goItem.Text = "定位";
            this.ToolStripMenuItem_goItem.Click += new System.EventHandler(this.ToolStripMenuItem_goItem_Click);
            // 
            // LabelLogLineControl
            // 
            this.Name = "LabelLogLineControl";
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Clipboard.SetText throws on an empty string, hence the check; the copied text is the
        /// whole unwrapped content.
        /// </summary>
        private void ToolStripMenuItem_copy_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.Text))
                Clipboard.SetText(this.Text);
        }

        /// <summary>
        /// Asks the main editor to show the line by its category and line id, then hides the
        /// current form.
        /// </summary>
        private void ToolStripMenuItem_goItem_Click(object sender, EventArgs e)
        {
            FormFactory.getMainForm().mainEditor.goItem(this.m_classifyid, this.m_id);
            FormFactory.hideCurForm();
        }

        /// <summary>
        /// Enables locate only when the category id exists in the main model and that category's
        /// lines contain this entry's id; empty ids leave it disabled.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bool bHaveItem = false;
            if (!string.IsNullOrEmpty(m_classifyid) && !string.IsNullOrEmpty(m_id))
            {
                int nIdx = ModelData.modelMain.data.FindIndex(m => m.tag.id == m_classifyid);
                if (nIdx != -1)
                {
                    int nItemIdx = ModelData.modelMain.data[nIdx].data.listLines.FindIndex(m => m.id == m_id);
                    if (nItemIdx != -1)
                    {
                        bHaveItem = true;
                    }
                }
            }
            if (bHaveItem)
            {
                ToolStripMenuItem_goItem.Enabled = true;
            }
            else
            {
                ToolStripMenuItem_goItem.Enabled = false;
            }
            
        }
    }
}
