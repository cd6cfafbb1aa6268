/*
 * A clickable, non-focusable label drawn entirely in OnPaint, whose look is chosen by one of six
 * type codes set through the set methods. The hover state from mouse enter and leave feeds the
 * paint and changes the border, the fill or the underline depending on the type. OnPaintBackground
 * clears with the label's own opaque color only for the normal type; the other types clear with
 * the parent's color, so the area outside the drawn box matches the parent.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 当按钮用的标签：普通、白底黑字、选中（实心）、禁用、链接、图标在上文字在下几种样式
    /// </summary>
    public class CLabel : Control
    {
        private const int TYPE_NORMAL = 0;
        private const int TYPE_WHITEBLACK = 1;
        private const int TYPE_SELECTED = 2;
        private const int TYPE_DISABLE = 3;
        private const int TYPE_URL = 4;
        private const int TYPE_VERTICAL = 5;

        private int m_nType = TYPE_NORMAL;
        private bool m_bList = false;     //右侧画下拉箭头
        private bool m_bHover = false;
        /// <summary>
        /// Corner radius; the fill and the border are drawn with a diameter of twice this value,
        /// and a radius of 0 gives a square fill.
        /// </summary>
        private int m_nRadius = 5;
        private int m_nLineWidth = 1;     //链接下划线宽度

        public DialogResult DialogResult { get; set; }

        public CLabel()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.Selectable, false);
            this.Cursor = Cursors.Hand;
        }

        public void setWhiteBlack()
        {
            m_nType = TYPE_WHITEBLACK;
            // Re-enables the label, which undoes setDisable.
            this.Enabled = true;
            this.Invalidate();
        }

        public void setSelected()
        {
            // Radius 5 and font size 0, so the current font is kept.
            setSelected(5, 0);
        }

        /// <summary>
        /// 实心按钮，nFontSize 为 0 时保留原字体
        /// </summary>
        public void setSelected(int nRadius, int nFontSize)
        {
            m_nType = TYPE_SELECTED;
            m_nRadius = nRadius;
            if (nFontSize > 0)
            {
                // The new size is in pixels, not points.
                this.Font = new Font(this.Font.FontFamily, nFontSize, this.Font.Style, GraphicsUnit.Pixel);
            }
            // Without loaded settings the back color stays as it was, and only the text turns
            // white.
            if (ModelData.setting != null)
            {
                this.BackColor = ModelData.setting.getTitleBackCol();
            }
            this.ForeColor = Color.White;
            this.Invalidate();
        }

        public void setList()
        {
            m_bList = true;
            this.Invalidate();
        }

        public void setDisable()
        {
            m_nType = TYPE_DISABLE;
            // Disabling also stops the label from receiving clicks and hover events.
            this.Enabled = false;
            this.Invalidate();
        }

        public void setUrl(int nLineWidth)
        {
            m_nType = TYPE_URL;
            m_nLineWidth = nLineWidth;
            this.Invalidate();
        }

        /// <summary>
        /// 图标在上、文字在下，高度不够时加高
        /// </summary>
        public void setVertical()
        {
            m_nType = TYPE_VERTICAL;
            // The needed height is the image height plus one text line plus 8; a 24 px icon with a
            // 17 px font needs 49. The label only grows here and never shrinks.
            int h = (this.BackgroundImage == null ? 0 : this.BackgroundImage.Height) + this.Font.Height + 8;
            if (this.Height < h)
            {
                this.Height = h;
            }
            this.Invalidate();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            this.Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            m_bHover = true;
            this.Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            m_bHover = false;
            this.Invalidate();
            base.OnMouseLeave(e);
        }

        private void fillBox(Graphics g, Rectangle rect, Color color)
        {
            // A positive radius gives a rounded fill, and zero or less falls back to a plain
            // rectangle.
            if (m_nRadius > 0)
            {
                CDraw.fillRRect(rect, g, m_nRadius * 2, color);
            }
            else
            {
                using (SolidBrush b = new SolidBrush(color))
                {
                    g.FillRectangle(b, rect);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighQuality;
            Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);
            Color colorText = this.ForeColor;
            Font font = this.Font;
            // Only the white-black, disabled and selected types paint a box; the normal, link and
            // vertical types draw the image and text straight onto the background.
            switch (m_nType)
            {
                case TYPE_WHITEBLACK:
                case TYPE_DISABLE:
                    fillBox(g, rect, Color.White);
                    // The border darkens on hover only for the white-black type, and the disabled
                    // type keeps the light grey border.
                    CDraw.drawRRect(rect, g, m_nRadius * 2, m_bHover && m_nType == TYPE_WHITEBLACK ? Color.FromArgb(64, 64, 64) : Color.FromArgb(204, 204, 204));
                    colorText = m_nType == TYPE_DISABLE ? Color.FromArgb(180, 180, 180) : Color.Black;
                    break;
                case TYPE_SELECTED:
                    // Hover draws a lighter shade of the back color, taken from
                    // ControlPaint.Light.
                    fillBox(g, rect, m_bHover ? ControlPaint.Light(this.BackColor, 0.3f) : this.BackColor);
                    break;
                case TYPE_URL:
                    if (m_bHover)
                    {
                        // The link is underlined only while hovered.
                        font = new Font(this.Font, this.Font.Style | FontStyle.Underline);
                    }
                    break;
            }
            Image img = this.BackgroundImage;
            if (m_nType == TYPE_VERTICAL)
            {
                int hText = this.Font.Height;
                int hImg = img == null ? 0 : img.Height;
                // The icon and the text line, with a 4 px gap between them, are centered as one
                // block; a height of 60 with a 24 px icon and 17 px text gives y = (60 - 24 - 17 -
                // 4) / 2 = 7.
                int y = (this.Height - hImg - hText - 4) / 2;
                if (img != null)
                {
                    g.DrawImage(img, (this.Width - img.Width) / 2, y, img.Width, img.Height);
                }
                TextRenderer.DrawText(g, this.Text, font, new Rectangle(0, y + hImg + 4, this.Width, hText), colorText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.Top);
                // The vertical type returns here, so it never draws the list arrow or the ellipsis
                // text.
                return;
            }
            if (img != null)
            {
                g.DrawImage(img, (this.Width - img.Width) / 2, (this.Height - img.Height) / 2, img.Width, img.Height);
            }
            if (!string.IsNullOrEmpty(this.Text))
            {
                // With the arrow shown, the text area shrinks by 10 px on the right.
                Rectangle rectText = m_bList ? new Rectangle(0, 0, this.Width - 10, this.Height) : rect;
                TextRenderer.DrawText(g, this.Text, font, rectText, colorText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
            if (m_bList)
            {
                // The arrow is a downward triangle 8 px wide and 4 px tall, starting 14 px in from
                // the right edge around the middle of the height.
                int x = this.Width - 14, y = this.Height / 2 - 2;
                using (SolidBrush b = new SolidBrush(colorText))
                {
                    g.FillPolygon(b, new Point[] { new Point(x, y), new Point(x + 8, y), new Point(x + 4, y + 4) });
                }
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Only the normal type with an opaque back color clears with its own color; otherwise
            // the parent's color is used, or SystemColors.Control when there is no parent or the
            // parent's color is not opaque.
            if (m_nType == TYPE_NORMAL && this.BackColor.A == 255)
            {
                e.Graphics.Clear(this.BackColor);
            }
            else
            {
                Color c = this.Parent != null ? this.Parent.BackColor : SystemColors.Control;
                e.Graphics.Clear(c.A == 255 ? c : SystemColors.Control);
            }
        }
    }
}
