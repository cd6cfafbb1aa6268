/*
 * Shows a vertical strip of tag buttons and keeps three lists in step by index: listTags (the
 * controls), data (the tags) and ModelData.modelMain.data (each tag with its editor content).
 * setData builds or trims controls to match the tags. resizeComponents stacks them downward from
 * m_TagsStartY. OnPaint draws their backgrounds and can open a 20-pixel gap for dragging. setSel
 * moves the selection in every list, slides a thin marker label with a timer, loads the tag's
 * content into the main editor and saves. Context-menu handlers add, edit, delete, clear and
 * reorder tags, then call TagControl.setTagChanged and saveChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Tools;
using jallaza.project.jyq.Bussiness;

namespace jallaza.project.jyq
{
    /// <summary>
    /// Each position i in listTags matches data[i] and ModelData.modelMain.data[i], so every add,
    /// delete or reorder below changes all three lists together.
    /// </summary>
    public class TagsControl : UserControl, IScaleWidget
    {
        public List<TagControl> listTags = new List<TagControl>();
        /// <summary>
        /// Holds the same list object that was passed to setData, not a copy, so adds and removals
        /// here also change the caller's list.
        /// </summary>
        public List<ModelTag> data; //直接管理数据列表
        /// <summary>
        /// Static Y where the first tag starts; scaleOnce multiplies it in place, so each further
        /// call scales it again.
        /// </summary>
        static public int m_TagsStartY = 63;
        /// <summary>
        /// -1 means no drag gap. A value from 0 to Count opens a 20-pixel gap before that tag, and
        /// Count puts the gap before the add button; moveToIndex uses it as its default target.
        /// </summary>
        public int m_dragOnIndex = -1;
        /// <summary>
        /// The tag that the Edit, Delete, Clear, Up and Down menu items act on.
        /// </summary>
        public TagControl m_curTag;
        /// <summary>
        /// A 3-pixel black bar beside the selected tag; the timer animates its position and height.
        /// </summary>
        private Label m_labelSel;
        private Label m_labelMask;
        /// <summary>
        /// Created on first use in initTimer and reused for every later animation.
        /// </summary>
        private Timer m_timerAnim;
        private float m_nAnimHStep;   //实际浮点变化量
        /// <summary>
        /// Only the magnitude 15 is kept; initTimer rewrites the sign so each tick moves toward the
        /// target.
        /// </summary>
        private int m_nAnimYStep = 15;  //每次转换的绝对Y值
        /// <summary>
        /// Ticks since the animation started; height is computed as count times step, so rounding
        /// does not build up between ticks.
        /// </summary>
        private float m_nStepCount;
        private int m_nAnimYEnd; //动画结束Y位置
        private int m_nAnimHEnd = 0; //动画结束高度
        private int m_nAnimHStart = 0;

        /// <summary>
        /// Applies the display scale to the static start Y and to TagControl's statics; call it
        /// once, since repeated calls compound the scale.
        /// </summary>
        static public void scaleOnce()
        {
            m_TagsStartY = CWidgetScale.getScale(m_TagsStartY);
            TagControl.scaleOnce();
        }
        public void scaleWidget()
        {
            this.Width = CWidgetScale.getScale(MainForm.tagsWidth);
        }
        public TagsControl()
        {
            // Double-buffered painting done by this control; the CreateParams override below adds
            // composited drawing for the child controls.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | 
                ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                
            // Must run before the lines below, because it creates the buttons they style.
            InitializeComponent();
            this.BackColor = Color.Transparent;
            m_labelSel = new Label();
            m_labelSel.Width = 3;
            m_labelSel.BackColor = Color.Black;
            this.Controls.Add(m_labelSel);
            m_labelSel.Hide();

            button_orderByTimer.BackColor = Color.FromArgb(220, 68, 91);
            button_add.BackColor = Color.FromArgb(115, 92, 95);
            // The chained assignment sets both buttons to 50, then the next line lowers the add
            // button to 45.
            button_orderByTimer.Height = button_add.Height = 50;
            button_add.Height = 45;
            button_add.BackgroundImage = global::jallaza.project.jyq.Resources.Resource1.tag_add;
            button_add.BackgroundImageLayout = ImageLayout.Center;
            button_orderByTimer.BackgroundImage = global::jallaza.project.jyq.Resources.Resource1.tag_logTime;
            button_orderByTimer.BackgroundImageLayout = ImageLayout.Center;

            m_labelMask = new Label();
            m_labelMask.BackColor = Color.Transparent;
            this.Controls.Add(m_labelMask);
            m_labelMask.Hide();
            // The strip itself gets no menu; setData and the add handler give each tag
            // contextMenuStrip1, so the menu opens only over a tag.
            this.ContextMenuStrip = null;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x02000000;   // Turn on WS_EX_COMPOSITED
                return cp;
            }
        } 
        /// <summary>
        /// Repositions tags as well as painting them. y grows by each tag's height, plus 20 at the
        /// drag index. Example: start 63, tags 40 high, m_dragOnIndex 1 gives tag 0 at 63 and tag 1
        /// at 123.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            int y = m_TagsStartY;
            for (int i = 0; i < listTags.Count(); i++)
            {
                if (m_dragOnIndex != -1 && m_dragOnIndex == i)
                {
                    y += 20;
                }
                TagControl tag = listTags[i];
                tag.Location = new Point(tag.Location.X, y);
                // The marker snaps to the selected tag only when no animation is running, so a
                // repaint doesn't fight the timer.
                if (tag.IsSelect && (m_timerAnim == null || !m_timerAnim.Enabled))
                {
                    m_labelSel.Bounds = new Rectangle(0, y, m_labelSel.Width, tag.Height);
                }
                Rectangle rect = new Rectangle(0, y, tag.Width, tag.Height);
                Color colorBk = FormSkin.s_colorTagDefault;
                if (tag.IsSelect)
                {
                    colorBk = tag.getBackColor();
                }
                // A fully transparent colour is replaced by the first colour in
                // ModelTag.s_dicColors and written back to the tag.
                if (colorBk.A == 0)
                {
                    colorBk = ModelTag.s_dicColors.First().Value;
                    tag.BackColor = colorBk;
                }
                using (SolidBrush brush = new SolidBrush(colorBk))
                {
                    g.FillRectangle(brush, rect);
                }
                //边框
                Bitmap bmp = global::jallaza.project.jyq.Resources.Resource1.tag_edge;
                // For the selected tag, the bottom band as tall as the edge image is refilled with
                // the default colour before the edge is drawn.
                if (tag.IsSelect)
                {
                    using (SolidBrush brush = new SolidBrush(FormSkin.s_colorTagDefault))
                    {
                        g.FillRectangle(brush, new Rectangle(rect.X, rect.Y + rect.Height - bmp.Height, rect.Width, bmp.Height));
                    }
                }
                g.DrawImage(bmp, new Point(0, rect.Y + rect.Height - bmp.Height));
                    
                y += tag.Height;
            }
            // A drag past the last tag leaves the gap just above the add button.
            if (m_dragOnIndex == listTags.Count())
            {
                y += 20;
            }
            button_add.Location = new Point(button_add.Location.X, y);
        }

        /// <summary>
        /// Reuses existing controls by index, creates any that are missing and removes extras, then
        /// restacks and lets the main form grow to fit.
        /// </summary>
        public void setData(List<ModelTag> dataIn)
        {
            data = dataIn;
            if (listTags == null)
            {
                listTags = new List<TagControl>();
            }
            for (int i = 0; i < data.Count; i++)
            {
                if (i >= listTags.Count())
                {
                    listTags.Add(new TagControl());
                }
                listTags[i].setText(data[i].text);
                listTags[i].BackColor = data[i].bgColor;
                listTags[i].ForeColor = data[i].foreColor;
                listTags[i].IsSelect = data[i].select;
                listTags[i].ContextMenuStrip = this.contextMenuStrip1;
                listTags[i].Size = listTags[i].MinimumSize;
                listTags[i].TabIndex = i;
                // Adding a control raises OnControlAdded, which hooks the mouse handlers onto it.
                this.Controls.Add(listTags[i]);
                listTags[i].Show();
            }
            // Walks backward from the end so RemoveAt doesn't shift indices that are still to be
            // visited.
            for (int i = listTags.Count() - 1; i >= data.Count(); i--)
            {
                this.Controls.Remove(listTags[i]);
                listTags.RemoveAt(i);
            }
            resizeComponents();
            assureAllShow();
        }
        public void updateSelLabelHeight(int nHeigth)
        {
            m_labelSel.Height = nHeigth;
        }
        /// <summary>
        /// Picks a height step so the height reaches its end when Y does. Example: Y from 63 to 123
        /// and height from 40 to 50 gives a step of 10*15/60 = 2.5. After 4 ticks top reaches 123,
        /// and both values snap to their ends.
        /// </summary>
        private void initTimer(int nAnimYStart, int nAnimYEnd, int nAnimHStart, int nAnimHEnd)
        {
            if (m_timerAnim == null)
            {
                m_timerAnim = new Timer();
                m_timerAnim.Interval = 13;
                m_timerAnim.Tick += new EventHandler(animCallBack);
            }
            m_nAnimYEnd = nAnimYEnd;
            m_nAnimHStart = nAnimHStart;
            m_nAnimHEnd = nAnimHEnd;
            m_nAnimHStep = (float)(nAnimHEnd - nAnimHStart) * Math.Abs(m_nAnimYStep) / Math.Abs(nAnimYEnd - nAnimYStart);
            m_nAnimYStep = Math.Abs(m_nAnimYStep) * (nAnimYEnd - nAnimYStart > 0 ? 1 : -1);
            m_nStepCount = 0;
            m_timerAnim.Start();
        }
        /// <summary>
        /// Each 13 ms tick moves the marker by the fixed Y step. Once it reaches or passes the end,
        /// it snaps exactly to the end values and stops the timer.
        /// </summary>
        private void animCallBack(object sender, EventArgs e)
        {
            m_nStepCount++;
            int top = m_labelSel.Location.Y + m_nAnimYStep;
            int height = (int)Math.Ceiling((m_nStepCount * m_nAnimHStep)) + m_nAnimHStart;
            if ((m_nAnimYStep > 0 && top >= m_nAnimYEnd) || (m_nAnimYStep < 0 && top <= m_nAnimYEnd))
            {
                top = m_nAnimYEnd;
                height = m_nAnimHEnd;
                m_timerAnim.Stop();
            }
            m_labelSel.Location = new Point(m_labelSel.Location.X, top);
            m_labelSel.Height = height;
        }
        /// <summary>
        /// Clears the old selection in the controls and in data, marks index as selected, and sets
        /// only modelMain.data[index] as selected. Then it slides the marker from its current spot
        /// to the new tag, loads that tag's content into the main editor, and saves with argument
        /// 2.
        /// </summary>
        public void setSel(int index)
        {
            if (listTags.Count == 0)
            {
                m_labelSel.Height = 0;
            }
            TagControl[] tags = new TagControl[2];
            for (int i = 0; i < listTags.Count; i++)
            {
                TagControl tag = listTags[i];
                if (tag.IsSelect)
                {
                    tag.IsSelect = false;
                    data[i].select = false;
                    tag.Invalidate();
                    tags[0] = tag;
                }
                if (i == index)
                {
                    tag.IsSelect = true;
                    data[i].select = true;
                    tag.Invalidate();
                    tags[1] = tag;
                }
            }
            // Clears every entry here as well; the add handler puts the same ModelTag object in
            // both lists, but entries made elsewhere may be separate objects.
            for (int i = 0; i < ModelData.modelMain.data.Count(); i++)
            {
                ModelData.modelMain.data[i].tag.select = false;
            }
            ModelData.modelMain.data[index].tag.select = true;
            // The marker is shown and animated only when index matched a tag.
            if (tags[1] != null)
            {
                m_labelSel.Show();
                initTimer(m_labelSel.Location.Y, tags[1].Location.Y, m_labelSel.Height, tags[1].Height);
            }
            FormFactory.getMainForm().mainEditor.setData(ModelData.modelMain.data[index].data);
            ModelData.modelMain.setDataToFile(2);
        }
        /// <summary>
        /// Stacks the tags with no gaps and puts the add button below them. Sets size and minimum
        /// size to the scaled width and a height of the stack bottom plus the button plus a
        /// 20-pixel margin.
        /// </summary>
        public void resizeComponents()
        {
            int y = m_TagsStartY;
            for (int i = 0; i < listTags.Count; i++)
            {
                listTags[i].Location = new Point(0, y);
                y += listTags[i].Height;
            }
            button_add.Location = new Point(0, y);
            this.MinimumSize = this.Size = new Size(CWidgetScale.getScale(MainForm.tagsWidth), y + button_add.Height + 20);
        }

        /// <summary>
        /// Every child, tags and buttons alike, forwards MouseLeave to this control, and a left
        /// click on it clears the editor's multi-selection.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            Control ctr = e.Control;
            ctr.MouseLeave += Tags_MouseLeave;
            ctr.MouseDown += Ctr_MouseDown;
            base.OnControlAdded(e);
        }
        public void Tags_MouseLeave(object sender, EventArgs e)
        {
            this.OnMouseLeave(e);
        }
        /// <summary>
        /// Swaps two tags in all three lists and restacks the controls by MinimumSize height. The
        /// indices come from getIndex before the swap, so they must match the list positions.
        /// </summary>
        public void changePos(TagControl ori, TagControl tar)
        {
            int y = m_TagsStartY;
            int indexOri = ori.getIndex();
            int indexTar = tar.getIndex();
            for (int i = 0; i < listTags.Count; i++)
            {
                if (listTags[i] == ori)
                {
                    listTags[i] = tar;
                }
                else if (listTags[i] == tar)
                {
                    listTags[i] = ori;
                }
                listTags[i].Location = new Point(0, y);
                y += listTags[i].MinimumSize.Height;
            }
            ModelTag tag = data[indexOri];
            data[indexOri] = data[indexTar];
            data[indexTar] = tag;
            ModelTagAndData dataAnd = ModelData.modelMain.data[indexOri];
            ModelData.modelMain.data[indexOri] = ModelData.modelMain.data[indexTar];
            ModelData.modelMain.data[indexTar] = dataAnd;
        }
        /// <summary>
        /// indexTar is an insertion slot in the old order, from 0 to Count. Removing ori shifts
        /// later slots down by one. Example: with 4 tags, moving 0 to slot 3 inserts at 2, and
        /// moving 3 to slot 1 inserts at 1.
        /// </summary>
        public void moveToIndex(TagControl ori, int indexTar = -1)
        {
            int y = m_TagsStartY;
            int indexOri = ori.getIndex();
            indexTar = indexTar == -1 ? m_dragOnIndex : indexTar;
            listTags.Remove(ori);
            int index = indexTar > indexOri ? (indexTar - 1) : indexTar;
            listTags.Insert(index, ori);
            for (int i = 0; i < listTags.Count; i++)
            {
                listTags[i].Location = new Point(0, y);
                y += listTags[i].MinimumSize.Height;
            }
            ModelTag tag = data[indexOri];
            data.RemoveAt(indexOri);
            data.Insert(index, tag);
            ModelTagAndData dataAnd = ModelData.modelMain.data[indexOri];
            ModelData.modelMain.data.RemoveAt(indexOri);
            ModelData.modelMain.data.Insert(index, dataAnd);
        }
        /// <summary>
        /// Creates a tag and a matching model entry that shares the same ModelTag object. It then
        /// selects the new tag, puts it into edit mode and saves. Its text comes from
        /// ModelTag.getTempText, limited by the characters still allowed.
        /// </summary>
        private void ToolStripMenuItem_Add_Click(object sender, EventArgs e)
        {
            int nLen = 0;
            foreach (ModelTagAndData tagData in ModelData.modelMain.data)
            {
                nLen += tagData.tag.text.Count();
            }
            // The text of all tags together is capped at 25 characters; at or over the cap, only a
            // message is shown.
            if (nLen >= 25)
            {
                FormFactory.showMsg(FormFactory.getMainForm(), "标签字数不能超过25个！");
                return;
            }
            int len = 25;
            // With no tags the full 25 characters are allowed; otherwise the first tag reports how
            // many are left.
            if (listTags.Count() > 0)
            {
                len = listTags[0].getCharactorleft(this);
            }
            if (len <= 0)
            {
                return;
            }
            int index = listTags.Count();
            listTags.Add(new TagControl());
            data.Add(new ModelTag() { text = ModelTag.getTempText(len) });
            listTags[index].Text = data[index].text;
            listTags[index].BackColor = data[index].bgColor;
            listTags[index].ForeColor = data[index].foreColor;
            listTags[index].IsSelect = data[index].select;
            listTags[index].ContextMenuStrip = this.contextMenuStrip1;
            listTags[index].Size = listTags[index].MinimumSize;
            listTags[index].TabIndex = index;
            this.Controls.Add(listTags[index]);
            resizeComponents();
            // Called after resizeComponents so the tag edits at its final position.
            listTags[index].setEdit();
            // Must come before setSel, which reads ModelData.modelMain.data[index].
            ModelData.modelMain.data.Add(new ModelTagAndData() { tag = data[index], data = new DataMainEditor() });
            setSel(index);
            assureAllShow();
            TagControl.setTagChanged();
            TagControl.saveChanged();
        }
        /// <summary>
        /// Grows the editor, centre panel and main form to this control's height when it is taller;
        /// it never shrinks them.
        /// </summary>
        public void assureAllShow()
        {
            if (this.Height > FormFactory.getMainForm().mainEditor.Height)
            {
                FormFactory.getMainForm().mainEditor.Height = this.Height;
                FormFactory.getMainForm().panelCenter.Height = this.Height;
                FormFactory.getMainForm().Height = this.Height + FormFactory.getMainForm().toolsCtr.Height;
            }
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.button_orderByTimer = new jallaza.project.jyq.CTagButton();
            this.button_add = new jallaza.project.jyq.CTagButton();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ToolStripMenuItem_Add = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_Edit = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_Del = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_Clear = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_Up = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_Down = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_orderByTimer
            // 
            this.button_orderByTimer.BackColor = System.Drawing.Color.Empty;
            this.button_orderByTimer.Location = new System.Drawing.Point(0, 0);
            this.button_orderByTimer.Margin = new System.Windows.Forms.Padding(0);
            this.button_orderByTimer.Name = "button_orderByTimer";
            this.button_orderByTimer.Size = new System.Drawing.Size(42, 42);
            this.button_orderByTimer.TabIndex = 0;
            this.button_orderByTimer.Click += new System.EventHandler(this.button_orderByTimer_Click);
            // 
            // button_add
            // 
            this.button_add.BackColor = System.Drawing.Color.Empty;
            this.button_add.Location = new System.Drawing.Point(0, 258);
            this.button_add.Margin = new System.Windows.Forms.Padding(0);
            this.button_add.Name = "button_add";
            this.button_add.Size = new System.Drawing.Size(42, 42);
            this.button_add.TabIndex = 1;
            this.button_add.Click += new System.EventHandler(this.button_Add_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItem_Add,
            this.ToolStripMenuItem_Edit,
            this.ToolStripMenuItem_Del,
            this.ToolStripMenuItem_Clear,
            this.ToolStripMenuItem_Up,
            this.ToolStripMenuItem_Down});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(153, 158);
            // 
            // ToolStripMenuItem_Add
            // 
            this.ToolStripMenuItem_Add.Name = "ToolStripMenuItem_Add";
            this.ToolStripMenuItem_Add.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_Add.Text = "新建分类";
            this.ToolStripMenuItem_Add.Click += new System.EventHandler(this.ToolStripMenuItem_Add_Click);
            // 
            // ToolStripMenuItem_Edit
            // 
            this.ToolStripMenuItem_Edit.Name = "ToolStripMenuItem_Edit";
            this.ToolStripMenuItem_Edit.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_Edit.Text = "编辑分类";
            this.ToolStripMenuItem_Edit.Click += new System.EventHandler(this.ToolStripMenuItem_Edit_Click);
            // 
            // ToolStripMenuItem_Del
            // 
            this.ToolStripMenuItem_Del.Name = "ToolStripMenuItem_Del";
            this.ToolStripMenuItem_Del.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_Del.Text = "删除分类";
            this.ToolStripMenuItem_Del.Click += new System.EventHandler(this.ToolStripMenuItem_Del_Click);
            // 
            // ToolStripMenuItem_Clear
            // 
            this.ToolStripMenuItem_Clear.Name = "ToolStripMenuItem_Clear";
            this.ToolStripMenuItem_Clear.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_Clear.Text = "清除内容";
            this.ToolStripMenuItem_Clear.Click += new System.EventHandler(this.ToolStripMenuItem_Clear_Click);
            // 
            // ToolStripMenuItem_Up
            // 
            this.ToolStripMenuItem_Up.Name = "ToolStripMenuItem_Up";
            this.ToolStripMenuItem_Up.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_Up.Text = "分类上移";
            this.ToolStripMenuItem_Up.Click += new System.EventHandler(this.ToolStripMenuItem_Up_Click);
            // 
            // ToolStripMenuItem_Down
            // 
            this.ToolStripMenuItem_Down.Name = "ToolStripMenuItem_Down";
            this.ToolStripMenuItem_Down.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_Down.Text = "分类下移";
            this.ToolStripMenuItem_Down.Click += new System.EventHandler(this.ToolStripMenuItem_Down_Click);
            // 
            // TagsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.Controls.Add(this.button_add);
            this.Controls.Add(this.button_orderByTimer);
            this.Name = "TagsControl";
            this.Size = new System.Drawing.Size(42, 1000);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        private System.ComponentModel.IContainer components;
        private CTagButton button_orderByTimer;
        private CTagButton button_add;
        ContextMenuStrip contextMenuStrip1;
        ToolStripMenuItem ToolStripMenuItem_Add;
        ToolStripMenuItem ToolStripMenuItem_Edit;
        ToolStripMenuItem ToolStripMenuItem_Del;
        ToolStripMenuItem ToolStripMenuItem_Clear;
        ToolStripMenuItem ToolStripMenuItem_Up;
        ToolStripMenuItem ToolStripMenuItem_Down;
        /// <summary>
        /// Does nothing when no tag was right-clicked.
        /// </summary>
        private void ToolStripMenuItem_Edit_Click(object sender, EventArgs e)
        {
            if (m_curTag != null)
            {
                m_curTag.setEdit();
            }
        }
        /// <summary>
        /// Refuses to delete the last tag; otherwise asks for confirmation and leaves the work to
        /// tsDelCallBack.
        /// </summary>
        private void ToolStripMenuItem_Del_Click(object sender, EventArgs e)
        {
            if (listTags.Count == 1)
            {
                FormFactory.showMsg(FormFactory.getMainForm().panelCenter, string.Format("最后一个分类（{0}）不能被删除！", m_curTag.Text));
                return;
            }
            if (m_curTag != null)
            {
                FormFactory.showMsg(FormFactory.getMainForm().panelCenter, string.Format("确认删除分类（{0}）和该分类下的所有内容？", m_curTag.Text), tsDelCallBack, 1);
            }
        }
        /// <summary>
        /// Removes m_curTag from all three lists. If it was selected, the selection moves to the
        /// tag below, or above when it was last. Its id is then passed to
        /// CUpdateWinNoMain.removeByClassId and recorded in listDelClassifyIds for saving.
        /// </summary>
        public void tsDelCallBack()
        {
            for (int i = 0; i < listTags.Count; i++)
            {
                if (listTags[i] == m_curTag)
                {
                    int newSel = -1;
                    if (ModelData.modelMain.data[i].tag.select)
                    {
                        // Example: deleting the selected index 2 of 5 marks index 3, which becomes
                        // index 2 once the removal is done.
                        if (i < listTags.Count-1)
                        {
                            newSel = i + 1;
                        }
                        else if (i > 0)
                        {
                            newSel = i - 1;
                        }
                        if (newSel != -1)
                        {
                            data[newSel].select = true;
                            ModelData.modelMain.data[newSel].tag.select = true;
                            listTags[newSel].IsSelect = true;
                        }
                    }
                    listTags.RemoveAt(i);
                    this.Controls.Remove(m_curTag);
                    resizeComponents();
                    this.Invalidate();
                    // The id is read before data.RemoveAt(i), which would discard it.
                    string strId = data[i].id;
                    data.RemoveAt(i);
                    ModelData.modelMain.data.RemoveAt(i);
                    CUpdateWinNoMain.removeByClassId(strId);
                    if (newSel != -1)
                    {
                        // Sent only when the selection moved to another tag.
                        CWin32Msg.sendMsgToMainTread(1284);
                    }
                    ModelData.modelMain.listDelClassifyIds.Add(strId);
                    TagControl.setTagChanged();
                    TagControl.saveChanged();
                    break;
                }
            }
        }
        private void ToolStripMenuItem_Clear_Click(object sender, EventArgs e)
        {
            if (m_curTag != null)
            {
                FormFactory.showMsg(FormFactory.getMainForm().panelCenter, string.Format("确认删除分类（{0}）下的所有内容？", m_curTag.Text), tsClearCallBack, 1);
            }
        }
        /// <summary>
        /// Records the id of every line in listDelIds, then empties the tag's content. It reloads
        /// the editor if this tag is shown, then calls itemsAltered(null).
        /// </summary>
        public void tsClearCallBack()
        {
            int i = listTags.IndexOf(m_curTag);
            if (i != -1)
            {
                foreach (DataLine dataline in ModelData.modelMain.data[i].data.listLines)
                {
                    ModelData.modelMain.listDelIds.Add(dataline.id);
                }
                ModelData.modelMain.data[i].data.clear();
                if (ModelData.modelMain.data[i].tag.select)
                {
                    FormFactory.getMainForm().mainEditor.setData(ModelData.modelMain.data[i].data);
                }
                FormFactory.getMainForm().mainEditor.itemsAltered(null);
            }
        }
        /// <summary>
        /// Swaps the tag with the one above it; the first tag stays put.
        /// </summary>
        private void ToolStripMenuItem_Up_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < listTags.Count; i++)
            {
                if (listTags[i] == m_curTag)
                {
                    if (i - 1 >= 0)
                    {
                            changePos(m_curTag, listTags[i - 1]);
                            TagControl.setTagChanged();
                            TagControl.saveChanged();
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Swaps the tag with the one below it; the last tag stays put.
        /// </summary>
        private void ToolStripMenuItem_Down_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < listTags.Count; i++)
            {
                if (listTags[i] == m_curTag)
                {
                    if (i + 1 < listTags.Count)
                    {
                            changePos(m_curTag, listTags[i + 1]);
                            TagControl.setTagChanged();
                            TagControl.saveChanged();
                    }
                    break;
                }
            }
        }
        private void Ctr_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                FormFactory.getMainForm().mainEditor.clearMulSel ();
            }
        }
        /// <summary>
        /// Acts only for a left mouse click; when the event data are not MouseEventArgs, nothing
        /// happens.
        /// </summary>
        private void button_Add_Click(object sender, EventArgs e)
        {
            MouseEventArgs me = e as MouseEventArgs;
            if (me != null && me.Button == System.Windows.Forms.MouseButtons.Left)
            {
                this.ToolStripMenuItem_Add_Click(null, null);
            }
        }
        /// <summary>
        /// Opens the log form if the button is released inside itself and the form is not already
        /// visible; otherwise hides the current form.
        /// </summary>
        private void button_orderByTimer_Click(object sender, EventArgs e)
        {
            MouseEventArgs me = e as MouseEventArgs;
            if (me != null && me.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (button_orderByTimer.DisplayRectangle.Contains(button_orderByTimer.PointToClient(Control.MousePosition)))
                {
                    if (FormFactory.s_FormLogDateLine == null || !FormFactory.s_FormLogDateLine.Visible)
                    {
                        FormFactory.showForm<FormLogDateLine>(ref FormFactory.s_FormLogDateLine);
                        return;
                    }
                }
                FormFactory.hideCurForm();
            }
        }
        /// <summary>
        /// Switches both buttons and each tag together.
        /// </summary>
        public void setDisble(bool bDis)
        {
            this.button_add.Enabled = !bDis;
            this.button_orderByTimer.Enabled = !bDis;
            foreach (TagControl t in listTags)
            {
                t.setDisble(bDis);
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
