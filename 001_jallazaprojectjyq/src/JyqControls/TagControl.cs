/*
 * One vertical category tab in the TagsControl bar. It paints its name one character per line,
 * shows its own colour only while selected, is selected by a left click and is reordered by a
 * vertical drag. A drag records a drop slot in the parent's m_dragOnIndex, computed by
 * getDropIndex, and the mouse-up moves the tab and saves. Renaming opens a text box on the main
 * form and the shared FormTagColors panel; endEdit writes the name into ModelData.modelMain.data
 * at the tab's index, relays out the bar, flags the change and saves.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 分类栏中的一个分类：名称竖排，选中时显示分类颜色；左键单击选中，上下拖动改变位置；
    /// 编辑状态下用内嵌的输入框改名（回车或离开即保存），旁边显示颜色面板 FormTagColors。
    /// </summary>
    public class TagControl : Control
    {
        /// <summary>
        /// The limit applies to the combined length of every tab's name. getCharactorleft checks
        /// it, and the edit box enforces it through MaxLength.
        /// </summary>
        public const int MAX_CHARACTORS = 25;      //所有分类名称的总字数上限
        private static int s_nPadding = 10;        //名称上下留白
        private static int s_nLineHeight = 17;     //竖排每个字占的高度
        private static int s_nDragStart = 5;       //拖动超过这个距离才算拖动
        private static int s_nFontSize = 14;

        private bool m_bSelect = false;
        private Color m_colorBack = Color.Empty;
        private TextBox m_textEdit;
        private bool m_bEditing = false;
        private bool m_bDown = false;
        private bool m_bDrag = false;
        private Point m_ptDown;

        public TagControl()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw, true);
            this.Font = new Font("微软雅黑", s_nFontSize, FontStyle.Regular, GraphicsUnit.Pixel);
            this.ForeColor = Color.White;
            this.Cursor = Cursors.Hand;
            resetMinSize();
        }

        /// <summary>
        /// 缩放静态尺寸，只能调用一次
        /// </summary>
        public static void scaleOnce()
        {
            // Each value is multiplied in place, so a second call would scale it again.
            s_nPadding = CWidgetScale.getScale(s_nPadding);
            s_nLineHeight = CWidgetScale.getScale(s_nLineHeight);
            s_nDragStart = CWidgetScale.getScale(s_nDragStart);
            s_nFontSize = CWidgetScale.getScale(s_nFontSize);
        }

        /// <summary>
        /// 分类有改动，需要上传
        /// </summary>
        public static void setTagChanged()
        {
            ModelData.modelMain.bTagAlter = true;
        }

        /// <summary>
        /// 保存到本地文件，并启动上传
        /// </summary>
        public static void saveChanged()
        {
            ModelData.modelMain.setMemToFile();
            ModelData.modelMain.saveFileAndServ();
        }

        public bool IsSelect
        {
            get { return m_bSelect; }
            set
            {
                m_bSelect = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// 分类颜色（只在选中时显示），可以是透明色，由 TagsControl 补上默认颜色
        /// </summary>
        public override Color BackColor
        {
            get { return m_colorBack; }
            set
            {
                m_colorBack = value;
                this.Invalidate();
            }
        }

        public Color getBackColor()
        {
            return m_colorBack;
        }

        public void setText(string strText)
        {
            this.Text = strText;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // The height follows the name length, so each text change recomputes the minimum size
            // and repaints.
            resetMinSize();
            this.Invalidate();
        }

        private void resetMinSize()
        {
            // Empty text still reserves one line. With unscaled padding 10 and line height 17, a
            // four-character name needs 10×2 + 4×17 = 88 pixels; the width is the scaled tag bar
            // width.
            int nLen = string.IsNullOrEmpty(this.Text) ? 1 : this.Text.Length;
            this.MinimumSize = new Size(CWidgetScale.getScale(MainForm.tagsWidth), s_nPadding * 2 + nLen * s_nLineHeight);
        }

        /// <summary>
        /// 在分类栏中的位置，不在分类栏中为 -1
        /// </summary>
        public int getIndex()
        {
            TagsControl tags = this.Parent as TagsControl;
            return tags == null ? -1 : tags.listTags.IndexOf(this);
        }

        /// <summary>
        /// 分类栏 tags 中所有分类名称还能再用的字数
        /// </summary>
        public int getCharactorleft(Control tags)
        {
            // Counts every TagControl child of tags, including this one. With names of 5, 6 and 4
            // characters the total is 15 and 10 are left; the result is negative if the names
            // already exceed the limit.
            int nLen = 0;
            foreach (Control ctr in tags.Controls)
            {
                TagControl tag = ctr as TagControl;
                if (tag != null && tag.Text != null)
                {
                    nLen += tag.Text.Length;
                }
            }
            return MAX_CHARACTORS - nLen;
        }

        public void setDisble(bool bDis)
        {
            // Any open edit is ended, and so saved, before the enabled state changes.
            endEdit();
            this.Enabled = !bDis;
            this.Invalidate();
        }

        #region 编辑名称
        public void setEdit()
        {
            // The edit box is created once and reused. Both Leave and LostFocus route to
            // textEdit_Leave, and endEdit ignores repeat calls.
            if (m_textEdit == null)
            {
                m_textEdit = new TextBox();
                m_textEdit.KeyDown += textEdit_KeyDown;
                m_textEdit.Leave += textEdit_Leave;
                m_textEdit.LostFocus += textEdit_Leave;
            }
            // 输入框横放在主窗体上（分类栏太窄），没有主窗体时放在分类里
            Control parent = FormFactory.getMainForm();
            if (parent == null)
            {
                parent = this;
            }
            if (m_textEdit.Parent != parent)
            {
                parent.Controls.Add(m_textEdit);
            }
            m_textEdit.Font = this.Font;
            // Allows the current name plus what the bar has left, and never less than the current
            // length: a 5-character name with 10 left gives MaxLength 15. Without a parent the
            // whole budget is added.
            m_textEdit.MaxLength = this.Text.Length + (this.Parent != null ? Math.Max(getCharactorleft(this.Parent), 0) : MAX_CHARACTORS);
            m_textEdit.Text = this.Text;
            m_textEdit.Width = CWidgetScale.getScale(150);
            // Maps the tab's top-left corner into the host's coordinates, so the box appears over
            // the tab.
            m_textEdit.Location = parent == this ? Point.Empty : parent.PointToClient(this.PointToScreen(Point.Empty));
            m_bEditing = true;
            m_textEdit.Show();
            m_textEdit.BringToFront();
            m_textEdit.SelectAll();
            m_textEdit.Focus();
            // 选中分类等操作可能在之后抢走焦点，稍后再设置一次
            if (this.IsHandleCreated)
            {
                this.BeginInvoke(new Action(() =>
                {
                    // Checked again because editing may have ended before the queued call runs.
                    if (m_bEditing)
                    {
                        m_textEdit.Focus();
                    }
                }));
            }
            showColors();
        }

        public bool isEditing()
        {
            return m_bEditing;
        }

        private void relayoutParent()
        {
            TagsControl tags = this.Parent as TagsControl;
            if (tags != null)
            {
                // Tab heights change with their names, so the bar lays out its tabs again;
                // assureAllShow runs only when a main form exists.
                tags.resizeComponents();
                tags.Invalidate();
                if (FormFactory.getMainForm() != null)
                {
                    tags.assureAllShow();
                }
            }
        }

        private void textEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Suppressing the key keeps Enter from being passed on to the text box.
                e.SuppressKeyPress = true;
                e.Handled = true;
                endEdit();
            }
        }

        /// <summary>
        /// 点颜色面板时不结束编辑，焦点回到输入框
        /// </summary>
        private void textEdit_Leave(object sender, EventArgs e)
        {
            FormTagColors colors = FormFactory.s_FormTagColors;
            // Clicking the colour panel takes focus from the box, so the mouse position on screen
            // is tested against the panel's screen rectangle to tell that case apart.
            if (colors != null && colors.Visible && colors.RectangleToScreen(colors.ClientRectangle).Contains(Control.MousePosition))
            {
                this.BeginInvoke(new Action(() => m_textEdit.Focus()));
                return;
            }
            endEdit();
        }

        /// <summary>
        /// 结束编辑，保存名称；名称为空时保留原来的名称
        /// </summary>
        private void endEdit()
        {
            // Enter, Leave and LostFocus can all call this method. Clearing m_bEditing before
            // hiding the box makes the nested calls do nothing.
            if (!isEditing())
            {
                return;
            }
            m_bEditing = false;
            string strText = m_textEdit.Text.Trim();
            m_textEdit.Hide();
            hideColors();
            // A blank or whitespace-only entry keeps the old name, but the tab is still flagged
            // and saved.
            if (strText.Length > 0)
            {
                this.Text = strText;
            }
            // Shrinks the tab back to the height its possibly new name needs.
            this.Size = this.MinimumSize;
            int index = getIndex();
            if (index >= 0)
            {
                // The tab's position in listTags is used as the index into modelMain.data, so both
                // lists must stay in the same order.
                ModelData.modelMain.data[index].tag.text = this.Text;
            }
            relayoutParent();
            setTagChanged();
            saveChanged();
        }

        private void showColors()
        {
            MainForm mainForm = FormFactory.getMainForm();
            // The panel needs a main form to host it and a parent to be placed against; without
            // them editing goes on without colours.
            if (mainForm == null || this.Parent == null)
            {
                return;
            }
            FormTagColors colors = FormFactory.s_FormTagColors;
            if (colors == null)
            {
                colors = new FormTagColors();
                FormFactory.s_FormTagColors = colors;
            }
            // The panel is one shared instance. m_tag tells it which tab it colours, and
            // hideColors hides it only while this tab still owns it.
            colors.m_tag = this;
            if (colors.Parent != mainForm)
            {
                mainForm.Controls.Add(colors);
            }
            // Placed at the tab's right edge, just below the edit box.
            colors.Location = mainForm.PointToClient(this.PointToScreen(new Point(this.Width, m_textEdit.Height + 2)));
            colors.Show();
            colors.BringToFront();
        }

        private void hideColors()
        {
            FormTagColors colors = FormFactory.s_FormTagColors;
            if (colors != null && colors.m_tag == this)
            {
                colors.Hide();
                colors.m_tag = null;
            }
        }
        #endregion

        #region 选中和拖动
        protected override void OnMouseDown(MouseEventArgs e)
        {
            TagsControl tags = this.Parent as TagsControl;
            if (tags != null)
            {
                // Recorded for any mouse button, before the editing check.
                tags.m_curTag = this;
            }
            // Only a left press while not editing starts tracking. During editing m_bDown stays
            // false, so move and up do nothing.
            if (e.Button == MouseButtons.Left && !isEditing())
            {
                m_bDown = true;
                m_bDrag = false;
                m_ptDown = e.Location;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            TagsControl tags = this.Parent as TagsControl;
            if (!m_bDown || tags == null)
            {
                return;
            }
            // Only vertical movement counts. A drag starts once the pointer has moved s_nDragStart
            // pixels up or down from the press, and it stays a drag until release.
            if (!m_bDrag && Math.Abs(e.Y - m_ptDown.Y) < s_nDragStart)
            {
                return;
            }
            m_bDrag = true;
            int nIndex = getDropIndex(tags, tags.PointToClient(this.PointToScreen(e.Location)).Y);
            // The drop slot is stored on the parent, which paints the marker; the parent repaints
            // only when the slot changes.
            if (nIndex != tags.m_dragOnIndex)
            {
                tags.m_dragOnIndex = nIndex;
                tags.Invalidate();
            }
        }

        /// <summary>
        /// 按不留空隙时各分类的位置求落点：y 在第 i 个分类上半部分时为 i，在最后一个分类下半部分之下为分类个数
        /// </summary>
        public static int getDropIndex(TagsControl tags, int y)
        {
            // Example: tabs 60 and 80 high starting at S give 0 for y below S+30, 1 for y below
            // S+100, and 2 otherwise. The tabs' actual positions are not used.
            int top = TagsControl.m_TagsStartY;
            for (int i = 0; i < tags.listTags.Count; i++)
            {
                int h = tags.listTags[i].Height;
                if (y < top + h / 2)
                {
                    return i;
                }
                top += h;
            }
            return tags.listTags.Count;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            TagsControl tags = this.Parent as TagsControl;
            if (e.Button != MouseButtons.Left || !m_bDown || tags == null)
            {
                return;
            }
            m_bDown = false;
            if (m_bDrag)
            {
                m_bDrag = false;
                int nIndex = tags.m_dragOnIndex;
                int nOri = getIndex();
                // Dropping at the tab's own slot or the slot just after it leaves the order
                // unchanged, so nothing is moved or saved.
                if (nIndex != -1 && nIndex != nOri && nIndex != nOri + 1)
                {
                    tags.moveToIndex(this);
                    setTagChanged();
                    saveChanged();
                }
                tags.m_dragOnIndex = -1;
                tags.Invalidate();
            }
            else if (this.ClientRectangle.Contains(e.Location) && !m_bSelect)
            {
                // A press without a drag selects the tab only if the release is inside it and it
                // is not already selected.
                tags.setSel(getIndex());
            }
        }
        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighQuality;
            // Unselected tabs use the skin's default tab colour. A fully transparent colour falls
            // back to the first entry of ModelTag.s_dicColors.
            Color colorBk = m_bSelect ? m_colorBack : FormSkin.s_colorTagDefault;
            if (colorBk.A == 0)
            {
                colorBk = ModelTag.s_dicColors.First().Value;
            }
            g.Clear(colorBk);
            Bitmap bmp = global::jallaza.project.jyq.Resources.Resource1.tag_edge;
            if (m_bSelect)
            {
                // When the tab is selected, the strip behind the edge image is filled with the
                // default colour, so its bottom edge matches the unselected tabs.
                using (SolidBrush b = new SolidBrush(FormSkin.s_colorTagDefault))
                {
                    g.FillRectangle(b, new Rectangle(0, this.Height - bmp.Height, this.Width, bmp.Height));
                }
            }
            g.DrawImage(bmp, new Point(0, this.Height - bmp.Height));
            if (string.IsNullOrEmpty(this.Text))
            {
                return;
            }
            Color colorText = this.Enabled ? this.ForeColor : Color.FromArgb(180, 180, 180);
            int y = s_nPadding;
            // Each character gets its own s_nLineHeight row starting at s_nPadding, which matches
            // the height resetMinSize reserves.
            foreach (char c in this.Text)
            {
                TextRenderer.DrawText(g, c.ToString(), this.Font, new Rectangle(0, y, this.Width, s_nLineHeight), colorText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                y += s_nLineHeight;
            }
        }
    }
}
