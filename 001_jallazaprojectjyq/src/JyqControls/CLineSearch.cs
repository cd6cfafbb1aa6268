/*
 * A search-result row that paints a colored category block on the left and the line's wrapped text
 * on the right, and sets its own height to fit. Spacing combines EditorLineControl's outer padding
 * with this class's scaled inner padding, and the same text rectangle is used for measuring and
 * for drawing. A click asks the main editor to go to the stored category and line ids and then
 * hides the current form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 搜索结果的一行：左边是所在分类（分类颜色），右边是行的内容；点击定位到这一行
    /// </summary>
    public class CLineSearch : Control
    {
        /// <summary>
        /// Both static sizes are scaled once, when the type is initialized.
        /// </summary>
        public static Padding m_paddingText = CWidgetScale.getScale(new Padding(8, 6, 8, 6));
        private static int s_leftEdgeWidth = CWidgetScale.getScale(60);

        public string classId = string.Empty;
        public string lineId = string.Empty;
        private string m_className = string.Empty;
        private Color m_colorTag = Color.Gray;
        private Color m_colorTagFore = Color.White;
        private bool m_bHover = false;

        public CLineSearch()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            this.Font = new Font("Arial", CWidgetScale.getScale(12), FontStyle.Regular, GraphicsUnit.Pixel);
            this.Cursor = Cursors.Hand;
        }

        public void setData(ModelTag tag, DataLine line)
        {
            classId = tag.id;
            lineId = line.id;
            m_className = tag.text;
            // A fully transparent tag color keeps the current colors, and a transparent fore color
            // on its own falls back to white text.
            if (tag.bgColor.A != 0)
            {
                m_colorTag = tag.bgColor;
                m_colorTagFore = tag.foreColor.A != 0 ? tag.foreColor : Color.White;
            }
            this.Text = line.text;
            // The height depends on the text, so it is measured only after Text is set.
            updateHeight();
        }

        private Rectangle getTextRect(int nHeight)
        {
            // Text starts after the outer left padding, the category column and the inner left
            // padding; the width is what remains, at least 1, and the height is whatever the
            // caller passes.
            int x = EditorLineControl.m_padding.Left + s_leftEdgeWidth + m_paddingText.Left;
            int y = EditorLineControl.m_padding.Top + m_paddingText.Top;
            return new Rectangle(x, y, Math.Max(1, this.Width - x - m_paddingText.Right - EditorLineControl.m_padding.Right), Math.Max(1, nHeight));
        }

        private void updateHeight()
        {
            // Only the width matters for measuring, so a zero height is passed.
            int nWidth = getTextRect(0).Width;
            // Measuring with WordBreak and TextBoxControl, the same flags used for drawing, keeps
            // the height in step with the painted text; the category name also wraps inside its
            // column.
            Size sizeText = TextRenderer.MeasureText(this.Text, this.Font, new Size(nWidth, 0), TextFormatFlags.WordBreak | TextFormatFlags.TextBoxControl);
            Size sizeClass = TextRenderer.MeasureText(m_className, this.Font, new Size(s_leftEdgeWidth, 0), TextFormatFlags.WordBreak);
            int nContent = Math.Max(sizeText.Height, sizeClass.Height);
            // The taller of the text and the name, plus both paddings, sets the height; at unit
            // scale a 45 px text block gives 45 + 12 plus the outer vertical padding.
            this.Height = nContent + m_paddingText.Vertical + EditorLineControl.m_padding.Vertical;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // A change in width rewraps the text, so the height is measured again on every resize.
            updateHeight();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle rectAll = new Rectangle(EditorLineControl.m_padding.Left, EditorLineControl.m_padding.Top,
                this.Width - EditorLineControl.m_padding.Horizontal, this.Height - EditorLineControl.m_padding.Vertical);
            // A hovered row gets a different fill from the editor's text background.
            using (Brush b = new SolidBrush(m_bHover ? Color.FromArgb(240, 238, 232) : EditorLineControl.mc_backColorText))
            {
                g.FillRectangle(b, rectAll);
            }
            // 分类
            Rectangle rectClass = new Rectangle(rectAll.X, rectAll.Y, s_leftEdgeWidth, rectAll.Height);
            using (Brush b = new SolidBrush(m_colorTag))
            {
                g.FillRectangle(b, rectClass);
            }
            TextRenderer.DrawText(g, m_className, this.Font, rectClass, m_colorTagFore,
                TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            // 内容
            TextRenderer.DrawText(g, this.Text, this.Font, getTextRect(rectAll.Height - m_paddingText.Vertical), Color.FromArgb(0x33, 0x33, 0x33),
                TextFormatFlags.WordBreak | TextFormatFlags.TextBoxControl);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            m_bHover = true;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            m_bHover = false;
            Invalidate();
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            FormFactory.getMainForm().mainEditor.goItem(classId, lineId);
            FormFactory.hideCurForm();
        }
    }
}
