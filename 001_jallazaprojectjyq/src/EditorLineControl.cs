/*
 * Renders one editable line of a list-style editor as a card: a shadow, a grey left strip with the
 * line number, a multiline CTextBox, and an optional bottom strip showing a reminder time with
 * delay and importance tags. The line is bound to the parent MainEditorControl's data.listLines
 * entry at IndexInParent. Edits are copied into that entry, and changed ids go to
 * ModelData.modelMain.listAlterIds, with CItemAlter lists passed to par.itemsAltered on focus loss
 * or after a drag. Height follows the wrapped line count plus static paddings and the timer strip,
 * and the parent is asked to relayout when it changes. Key, mouse, drag-and-drop and menu actions
 * that touch more than this line are handed to the parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Tools;
using System.Runtime.InteropServices;
using jallaza.project.jyq.Bussiness;

namespace jallaza.project.jyq {
    /// <summary>
    /// Each instance is tied to one stored line through IndexInParent. Sizes, colours and IME state
    /// held in static fields are shared by every line.
    /// </summary>
    public class EditorLineControl : UserControl {
        //使控件没有阴影效果，放到Form_main控件中会浮上去
        private const int CS_DropSHADOW = 0x20000;
        private const int GCL_STYLE = (-26);
        [DllImport("user32.dll", EntryPoint = "SetClassLong", CharSet = CharSet.Auto)]
        public static extern int SetClassLong(IntPtr hwnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "GetClassLong", CharSet = CharSet.Auto)]
        public static extern int GetClassLong(IntPtr hwnd, int nIndex);

        /// <summary>
        /// ORs a fixed extended-style flag into the parameters used when the window handle is
        /// created, so it only has effect at handle creation.
        /// </summary>
        protected override CreateParams CreateParams{
            get{
                CreateParams paras = base.CreateParams;
                paras.ExStyle |= 0x02000000;
                return paras;
            }
        }
        /// <summary>
        /// -1 means not yet bound to a stored line. Every data access elsewhere checks the index
        /// against 0 and listLines.Count() before using it.
        /// </summary>
        private  int m_IndexInParent =-1;
        /// <summary>
        /// Reminder text. When non-empty, getHeight adds m_heightTimer and OnPaint draws the timer
        /// strip at the bottom of the card.
        /// </summary>
        private string m_strTimer ;
        /// <summary>
        /// Writing this field directly, as setDateTimer does, skips the Invalidate that the
        /// TimerOutDate property performs.
        /// </summary>
        public bool m_TimerOutDate = false;
        public string strDelay;
        public bool bImportent = false;
        private bool m_bComplete = false;
        public bool TimerOutDate { 
            get {
                return m_TimerOutDate;
            }
            set {
                m_TimerOutDate = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// The setter reads Parent.GetType(), so it needs the control to be parented. The text box
        /// is restyled only when the parent's exact type is MainEditorControl, not a subclass.
        /// </summary>
        public bool bComplete { 
            get {
                return m_bComplete;
            }
            set {
                m_bComplete = value;
                if (this.Parent.GetType() == typeof(MainEditorControl)) {
                    this.textBox1.setComplete(m_bComplete, m_colorText);
                }
            }
        }
        public int IndexInParent {
            get {
                return m_IndexInParent;
            }
            set {
                m_IndexInParent = value;
            }
        }
        /// <summary>
        /// Unscaled pixel sizes of the timer font and timer strip. scaleOnce overwrites them.
        /// </summary>
        public static int m_fontSizeTimer = 12;
        public static int m_heightTimer = 28;

        /// <summary>
        /// Set only around the Text assignment in initText. It makes Ctr_TextChanged skip recording
        /// the caret and scrolling the parent, but the text is still written to listLines.
        /// </summary>
        public bool m_bFilling = false;
        /// <summary>
        /// Multi-selection flag. Ctrl+left click toggles it through setSelect and clearSelect.
        /// </summary>
        public bool m_sel = false;

        Font m_fontLineNum = new Font("Arial", 10, FontStyle.Regular, GraphicsUnit.Pixel);

        /// <summary>
        /// Static, so the Graphics created from the first instance's text box that asks for it is
        /// reused by all lines. It is used only to measure a character in the drag hit tests.
        /// </summary>
        private static Graphics m_g = null;
        public Graphics getGraphics() {
            if (m_g == null) {
                m_g = this.textBox1.CreateGraphics();
            }
            return m_g;
        }
        /// <summary>
        /// Last wrapped line count seen by altHeightByText. Resetting it to -1 forces the next call
        /// to recompute the height even if the count is unchanged.
        /// </summary>
        int m_nlineCount = -1;
        /// <summary>
        /// Text as it was at the last Text assignment or focus loss. Ctr_LostFocus, saveIfCan and
        /// isAltered compare the live text against it to detect an edit.
        /// </summary>
        string m_textLostFocus = string.Empty;
        /// <summary>
        /// Text selected at the last left mouse-up. Together with m_nPosSelStart it decides whether
        /// the next left press starts a drag.
        /// </summary>
        public string m_strSelect = string.Empty;
        /// <summary>
        /// Outer margins around the card. They enter every size, paint and hit-test calculation
        /// below.
        /// </summary>
        public static Padding m_padding = new Padding(11, 5, 13, 2);
        public void altSkinColor(Color color) {
            this.button1.BackColor = color;
        }
        /// <summary>
        /// Width of the grey strip that holds the line number. With the other paddings it puts the
        /// text box at x = 11 + 22 + 10 = 43 before scaling.
        /// </summary>
        public static int m_leftEdgeWidth = 22;
        public static Padding m_paddingTextBox =  new Padding( 10, 7, 10, 7);
        public static Color mc_backColorText = Color.FromArgb(253,252,251);
        public static Color m_backColorEdge = Color.FromArgb(232,231,230);
        /// <summary>
        /// Static and overwritten from CGloable.colorText by every constructor. setSynSevStyle uses
        /// it as the colour of lines that have nothing pending upload.
        /// </summary>
        public static Color m_colorText;
        /// <summary>
        /// Per-instance text background. It switches between mc_backColorText and blue as the line
        /// is selected or cleared.
        /// </summary>
        private Color m_backColorText ;
        /// <summary>
        /// Whether the text was empty before the current change. Ctr_TextChanged applies the
        /// 500-line limit only when an empty line gets its first text.
        /// </summary>
        bool m_bPreEmpty = false;
        /// <summary>
        /// Rectangle where OnPaint last drew the line number. invalidLineNum repaints only this
        /// area.
        /// </summary>
        Rectangle m_rectLineNum;
        public bool m_delEndEnter;

        /// <summary>
        /// Per-line character cap. Ctr_TextChanged cuts longer text to this length.
        /// </summary>
        static int sc_textMaxLen = 500;
        /// <summary>
        /// Static, so the IME mode the user picks in one line is applied to whichever line is
        /// entered next. The Pre value lets ctr_ImeModeChanged step back one change.
        /// </summary>
        static ImeMode s_imeModeEnterPre = ImeMode.OnHalf;
        static ImeMode s_imeModeEnter = ImeMode.OnHalf;
        /// <summary>
        /// Set when the text box's IME mode changes and cleared when the text box is entered.
        /// </summary>
        bool m_bNeedReverse = false;
        bool m_bDrag;
        /// <summary>
        /// Inline box for typing a new line number. It is created on the first double click on the
        /// number and then reused.
        /// </summary>
        TextBox m_tbNum;


        static EditorLineControl() {
            s_colorTagImportant = Color.FromArgb(-6658484);
            s_colorTagDelay=Color.FromArgb(-961924);
        }
        public int m_nPosSelStart;
        /// <summary>
        /// InitializeComponent has to run first because the lines after it use the designer-made
        /// textBox1, button1 and menu items.
        /// </summary>
        public EditorLineControl() {
            this.InitializeComponent();
           
            this.ToolStripMenuItemLineComp.Click += new System.EventHandler( this.ToolStripMenuItem_complete_Click);
            this.button1.BackgroundImage = jallaza.project.jyq.Resources.Resource1.editor_setTime;
            this.button1.BackgroundImageLayout = ImageLayout.Center;
            this.button1.MouseDown += button1_MouseDown;
            this.button1.BringToFront();
            this.Load += Control_Load;
            // OnPaint draws the whole card from Width and Height, so the control paints itself, is
            // double-buffered and is redrawn on every resize.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.textBox1.Font = new Font("Arial", 12, FontStyle.Regular, GraphicsUnit.Pixel);
            this.textBox1.AutoSize = true;
            // An empty strip. Control_Load also gives it to the text box, which replaces the text
            // box's default menu, while showContextMenu opens contextMenuStrip1 or
            // contextMenuStrip_timer by hand depending on where the click falls.
            this.ContextMenuStrip = new ContextMenuStrip();
            // The time button stays hidden until the text is non-blank and the box has focus (see
            // showButtonWhenTextChanged and showDtButton).
            this.button1.Hide();
            this.Resize += Ctr_Resize;

            // The getter below always returns Color.Empty, so this only reaches base.BackColor.
            this.BackColor = Color.Empty;
            m_backColorText = mc_backColorText;
            m_colorText = CGloable.colorText;
            // Settings may be absent here. In that case hyperlink detection is left at the text
            // box's own default and the button keeps the green fallback set below.
            if (ModelData.setting != null) {
                this.hyperlinkDistinguish(ModelData.setting.hyperlinkDistinguish);
            }
            // Right clicks on both the text box and the card margins go to showContextMenu, which
            // tests the position in control coordinates.
            this.textBox1.MouseDown += this.showContextMenu;
            this.MouseDown += this.showContextMenu;
            this.MouseHover += this.showTips;
            Color tmpCol = Color.Green;
            if (ModelData.setting != null) {
                tmpCol = ModelData.setting.getTitleBackCol();
            }
            this.button1.BackColor = tmpCol;
            // The handler is attached before the mode is assigned, so this first assignment
            // already runs textBox1_ImeModeChanged.
            this.textBox1.ImeModeChanged += this.textBox1_ImeModeChanged;
            this.textBox1.ImeMode = ImeMode.OnHalf;
            this.ImeModeChanged += this.ctr_ImeModeChanged;
            this.ImeMode = ImeMode.OnHalf;
            this.MouseDown += this.this_MouseDown;
            this.strDelay = string.Empty;
        }

        /// <summary>
        /// Replaces each shared static size with CWidgetScale.getScale of its current value. Each
        /// call scales the values that are already scaled, and controls built before the call keep
        /// their old layout until their next resize or paint.
        /// </summary>
        public static void scaleOnce() {
            m_fontSizeTimer = CWidgetScale.getScale(m_fontSizeTimer);
            m_heightTimer = CWidgetScale.getScale(m_heightTimer);
            m_padding = CWidgetScale.getScale(m_padding);
            m_leftEdgeWidth = CWidgetScale.getScale(m_leftEdgeWidth);
            m_paddingTextBox = CWidgetScale.getScale(m_paddingTextBox);
        }

        /// <summary>
        /// The getter reports Color.Empty whatever was set. The setter still stores the value on
        /// the base control.
        /// </summary>
        public override Color BackColor {
            get {
                return Color.Empty;
            }
            set {
                base.BackColor = value;
            }
        }

        /// <summary>
        /// Text box handlers are attached here rather than in the constructor. Text assigned before
        /// the control loads therefore never reaches Ctr_TextChanged.
        /// </summary>
        private void Control_Load(object sender,EventArgs e) {
            // Creates and disposes a Graphics, which makes sure the window handle exists before
            // the layout below.
            this.CreateGraphics().Dispose();
            this.AllowDrop = true;
            // Unscaled, this places the text box at (11 + 22 + 10, 5 + 7) = (43, 12), just inside
            // the text area of the card.
            this.textBox1.Location = new Point(m_padding.Left + m_leftEdgeWidth + m_paddingTextBox.Left,m_padding.Top + m_paddingTextBox.Top);
            if (ModelData.setting != null) {
                this.setContentFontSize(ModelData.setting.contentFontSize);
            }
            textBox1.TextChanged += Ctr_TextChanged;
            this.textBox1.KeyPress += Ctr_KeyPress;
            this.textBox1.KeyDown += Ctr_KeyDown;
            this.textBox1.MouseDown += Ctr_MouseDown;
            this.MouseDoubleClick += Ctr_MouseDoubleClick;
            this.textBox1.MouseWheel += Ctr_MouseWheel;
            this.textBox1.ContextMenuStrip = this.ContextMenuStrip;
            this.textBox1.Enter += Ctr_Enter;
            this.textBox1.LostFocus += Ctr_LostFocus;
            this.textBox1.AllowDrop = true;
            this.textBox1.MouseUp += Ctr_MouseUp;
            this.textBox1.DragEnter += Ctr_DragEnter;
            this.textBox1.DragDrop += Ctr_DragDrop;
            this.textBox1.MouseLeave += Ctr_MouseLeave;
            this.textBox1.MouseEnter += Ctr_MouseEnter;
            this.textBox1.MouseMove += Ctr_MouseMove;
            this.textBox1.MouseMove += this.textBox1_MouseMove;
            // The text box now has three MouseDown handlers, run in the order attached:
            // showContextMenu, Ctr_MouseDown and textBox1_MouseDown. It also has two MouseMove
            // handlers.
            this.textBox1.MouseDown += this.textBox1_MouseDown;
        }
        /// <summary>
        /// A size of zero or less falls back to 14. The font is rebuilt only when its Size differs
        /// from the requested value.
        /// </summary>
        public void setContentFontSize(int nFontSize) {
            if (nFontSize <= 0) {
                nFontSize = 14;
            }
            if (this.textBox1.Font.Size != nFontSize) {
                this.textBox1.Font = new System.Drawing.Font("微软雅黑", CWidgetScale.getScale(nFontSize), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
                // The line height changed even if the wrapped count did not, so the cached count
                // is dropped to force altHeightByText to resize.
                this.m_nlineCount = -1;
                this.altHeightByText();
            }
        }
        /// <summary>
        /// Reads come straight from the text box. Writes also resize the card, reset the edit
        /// baseline m_textLostFocus and m_bPreEmpty, and, once loaded, fire Ctr_TextChanged, which
        /// stores the text in listLines.
        /// </summary>
        public override string Text {
            get {
                return this.textBox1.Text;
            }
            set {
                string strVal = value;
                this.textBox1.Text = strVal;
                this.altHeightByText();
                this.m_textLostFocus = strVal;
                this.m_bPreEmpty = string.IsNullOrEmpty(strVal);
                var par = (MainEditorControl)this.Parent;
                if (par != null && par.data!=null && m_IndexInParent > 0 && m_IndexInParent < par.data.listLines.Count() && string.IsNullOrEmpty(strVal)) {
                    par.data.listLines[m_IndexInParent].id = CCommon.CreateId();
                }
            }
        }
        /// <summary>
        /// Write-only. Changing the reminder text resizes the card by the timer strip height, and
        /// ResizeRedraw then repaints it.
        /// </summary>
        public string strTimer {
            set {
                this.m_strTimer = value;
                this.altHeight();
            }
        }
       /// <summary>
       /// Wraps the Text assignment in m_bFilling so that loading a line does not move the parent's
       /// stored caret or scroll the parent.
       /// </summary>
       public void initText(string strVal) {
            this.m_bFilling = true;
            this.Text = strVal;
            this.m_bFilling = false;
        }
        public int SelectionStart {
            get {
                return  this.textBox1.SelectionStart;
                
            }
            set {
                this.textBox1.SelectionStart = value;
            }
        }
        public int SelectionLength {
            get {
                return this.textBox1.SelectionLength ;
            }
            set {
                this.textBox1.SelectionLength = value;
            }
        }
        /// <summary>
        /// Reports the text box's focus, which is the only focusable content of the line.
        /// </summary>
        public override bool Focused {
            get {
                return this.textBox1.Focused;
            }
        }
        public void textLoseFocus() {
            this.button1.Focus();
        }
        /// <summary>
        /// Paints in this order: shadow, grey edge, text background, the pin image at x = -7
        /// (partly left of the control), the timer strip when there is reminder text, and finally
        /// the line number.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe) {
            var g  = pe.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            //画阴影
            CDraw.drawShadow(new Rectangle(m_padding.Left, m_padding.Top, this.Width-m_padding.Left-m_padding.Right, this.Height-m_padding.Top-m_padding.Bottom), g, 5);
            //画背景
           using (var brh = new SolidBrush(EditorLineControl.m_backColorEdge)) g.FillRectangle(brh, new Rectangle(m_padding.Left,m_padding.Top,m_leftEdgeWidth,this.Height - (m_padding.Top + m_padding.Bottom)));
           using (var brh = new SolidBrush(m_backColorText)) g.FillRectangle(brh, new Rectangle(m_padding.Left + m_leftEdgeWidth, m_padding.Top, this.Width  - (m_padding.Left + m_leftEdgeWidth + m_padding.Right), this.Height - (m_padding.Top + m_padding.Bottom)));
            g.DrawImage(jallaza.project.jyq.Resources.Resource1.editor_pin,new Rectangle(-7, m_padding.Top + 7, jallaza.project.jyq.Resources.Resource1.editor_pin.Width, jallaza.project.jyq.Resources.Resource1.editor_pin.Height));
            // Horizontal gap used between the edge and the timer text and before the right
            // padding.
            int hoffset = CWidgetScale.getScale(10);
            if (!string.IsNullOrEmpty(m_strTimer)) {
                // Top of the timer strip. A 2 px separator runs across the card at this y.
                Point ptTimerTop = new Point(m_padding.Left, this.Height - m_padding.Bottom  - m_heightTimer);
                using (var pen = new Pen(Color.FromArgb(224, 223, 222), 2)) g.DrawLine(pen, ptTimerTop, new Point(this.Width-m_padding.Right,ptTimerTop.Y));
                Font fontTimer = new Font("Arial", m_fontSizeTimer, FontStyle.Regular, GraphicsUnit.Pixel);
                // Timer text is drawn in one colour when the reminder is out of date and in
                // another otherwise.
                var brhTimer = new SolidBrush((m_TimerOutDate)? Color.FromArgb(252, 35, 92) : Color.FromArgb(63, 164, 202));
                // Width taken by tags, which are placed from the right. The delay tag goes at the
                // far right and the importance tag just left of it.
                float widthAdd = 0;
                if (!string.IsNullOrEmpty(this.strDelay)) {
                    string strDelayTag = "[已延时]";
                    widthAdd += g.MeasureString(strDelayTag, fontTimer).Width;
                    using (var brh = new SolidBrush(s_colorTagDelay)) g.DrawString(strDelayTag, fontTimer, brh, this.Width - ( m_padding.Right+hoffset) - widthAdd, this.Height - EditorLineControl.m_heightTimer + CWidgetScale.getScale(5));
                }
                if (bImportent) {
                    string strImportentTag = "[重要事项]";
                    widthAdd += g.MeasureString(strImportentTag, fontTimer).Width;
                    using (var brh = new SolidBrush(s_colorTagImportant)) g.DrawString(strImportentTag, fontTimer, brh, this.Width - ( m_padding.Right + hoffset) - widthAdd , this.Height - EditorLineControl.m_heightTimer+ CWidgetScale.getScale(5));
                }
                int charFitted;
                int linesfilled;
                // Fits the timer text into one line of the width left after the edge, paddings,
                // gap and tags. charFitted receives how many characters fit.
                g.MeasureString(m_strTimer, fontTimer, new SizeF(this.Width  - (m_padding.Left + m_leftEdgeWidth + m_padding.Right + hoffset) - widthAdd, fontTimer.GetHeight()), StringFormat.GenericDefault,out charFitted, out linesfilled);
                string strTimer = m_strTimer;
                if (charFitted < m_strTimer.Length) {
                    // Keeps two fewer characters than fit so that "..." has room. For example, 20
                    // fitting characters out of 30 gives the first 18 plus "...". Math.Max
                    // prevents a negative length when fewer than 2 fit.
                    strTimer = m_strTimer.Substring(0, Math.Max(charFitted - 2, 0)) + "...";
                }
                g.DrawString(strTimer , fontTimer,brhTimer, new Point(m_padding.Left + m_leftEdgeWidth + hoffset, this.Height - EditorLineControl.m_heightTimer+ CWidgetScale.getScale(5)));
                fontTimer.Dispose();
                brhTimer.Dispose();
            }
            //绘制行数
            var par = (MainEditorControl)this.Parent;
            // Line numbers are shown 1-based, so index 0 is drawn as "1".
            int lineNum = m_IndexInParent + 1;
            SizeF szVal =g.MeasureString(lineNum.ToString(), m_fontLineNum);
            // Right-aligns the number against the right border of the grey edge and bottom-aligns
            // it with the card's lower padding.
            m_rectLineNum =new Rectangle(
                        new Point((int)(m_padding.Left + m_leftEdgeWidth- szVal.Width), (int)(Height - m_padding.Bottom - szVal.Height))
                        , szVal.ToSize());
            Color colLine = Color.FromArgb(-5000269);
            using (var brh = new SolidBrush(colLine)) g.DrawString(lineNum.ToString(), m_fontLineNum, brh, m_rectLineNum.Location);
        }
        /// <summary>
        /// Repaints only the area of the last drawn number, for example when lines are renumbered.
        /// It relies on OnPaint having run at least once.
        /// </summary>
        public void invalidLineNum() {
            this.Invalidate(this.m_rectLineNum);
        }
        /// <summary>
        /// Counts wrapped lines as the line of the last character index plus one. Only when that
        /// count changes does it resize the text box and card and repaint, returning true so the
        /// caller can relayout the parent.
        /// </summary>
        public bool altHeightByText() {
            bool bAlt = false;
            var lineCnt = this.textBox1.GetLineFromCharIndex(this.textBox1.TextLength) + 1;
            if (this.m_nlineCount != lineCnt) {
                m_nlineCount = lineCnt;
                this.textBox1.Height = getTextHeight();
                this.altHeight();
                bAlt = true;
                this.Invalidate();
            }
            return bAlt;
        }
        private void altHeight() {
            this.Height = getHeight(textBox1.Height );
        }
        /// <summary>
        /// Height the card would need for the current text, computed without changing any size.
        /// </summary>
        public int getHeight() {
            return getHeight(getTextHeight());
        }
        /// <summary>
        /// Each line takes the font height plus 1 px, with 5 px added and the total rounded up. For
        /// example, 3 lines at 18.6 px give 3 * 19.6 + 5 = 63.8, which becomes 64.
        /// </summary>
        int getTextHeight() {
            var lineCnt = this.textBox1.GetLineFromCharIndex(this.textBox1.TextLength) + 1;
            int textHeight = (int)Math.Ceiling( lineCnt *( textBox1.Font.GetHeight() + 1) + 5);
            return textHeight ;
        }
        /// <summary>
        /// Adds the text box paddings (7 + 7), the card paddings (5 + 2) and, if reminder text
        /// exists, the timer strip. Unscaled, 64 becomes 85, or 113 with a timer.
        /// </summary>
        int getHeight(int nHeightText) {
            int val = EditorLineControl.m_paddingTextBox.Top + EditorLineControl.m_paddingTextBox.Bottom + m_padding.Top + m_padding.Bottom + ((string.IsNullOrEmpty(this.m_strTimer)) ? 0 : EditorLineControl.m_heightTimer);
            return nHeightText + val;
        }
        /// <summary>
        /// Runs on every text change once the control has loaded. The steps are: enforce the length
        /// cap, enforce the 500-line cap, keep the edited line visible, resize, mirror the text
        /// into listLines, update the button and remember whether the text is now empty.
        /// </summary>
        public void Ctr_TextChanged(object sender, EventArgs e) {
            if (this.textBox1.Text.Length > sc_textMaxLen) {
                // The handler is detached while truncating so the shortened text does not re-enter
                // this method. The caret is then put at the end.
                textBox1.TextChanged -= Ctr_TextChanged;
                this.textBox1.Text = this.textBox1.Text.Substring(0, sc_textMaxLen);
                this.textBox1.SelectionStart = this.textBox1.Text.Length;
                textBox1.TextChanged += Ctr_TextChanged;
            }
            var par = (MainEditorControl)this.Parent;
            // Only when a previously empty line gets text. It counts the other non-empty stored
            // lines and refuses the new line once 500 of them exist.
            if (this.m_bPreEmpty && par != null) {
                int cntNoEmptyLine = 0;
                for (int i = 0; i < par.data.listLines.Count(); i++) {
                    var liPer = par.data.listLines[i];
                    if (!string.IsNullOrEmpty(liPer.text) && i != this.IndexInParent) {
                        cntNoEmptyLine++;
                    }
                }
                if (cntNoEmptyLine >= 500) {
                    FormFactory.showMsg(this, "总行数不能超过500行！");
                    textBox1.TextChanged -= Ctr_TextChanged;
                    // Clears the box without re-entering, then returns before anything is written
                    // to listLines. m_bPreEmpty stays true, so the next attempt is checked again.
                    this.textBox1.Text = string.Empty;
                    textBox1.TextChanged += Ctr_TextChanged;
                    return;
                }
            }

            if (par != null) {
                // Stores the caret in the parent's data, then computes the text bottom in the
                // parent's coordinates, using 10 px extra instead of the 5 px in getTextHeight. It
                // relayouts if assureYShow reports that it scrolled.
                if (!m_bFilling && m_IndexInParent >=0 && m_IndexInParent < par.data.listLines.Count()) {
                    par.data.dataForcusStart = textBox1.SelectionStart;
                    par.data.dataForcusLen = textBox1.SelectionLength;
                    var lineCnt = this.textBox1.GetLineFromCharIndex(this.textBox1.TextLength) + 1;
                    int textHeight = (int)Math.Ceiling(lineCnt * (textBox1.Font.GetHeight() + 1) + 10);
                    int textBottom = textHeight;
                    textBottom += this.textBox1.Location.Y;
                    textBottom += this.Location.Y;
                    if (par.assureYShow(textBottom)) {
                        par.resizeComponents();
                    }
                }
                if (this.altHeightByText()) {
                    par.data.dataForcusStart = textBox1.SelectionStart;
                    par.data.dataForcusLen = textBox1.SelectionLength;
                    par.resizeComponents();
                }
                // Mirrors text and height into the bound entry. An index past the end of the list
                // is a blank row shown beyond the stored lines.
                if (m_IndexInParent >= 0) {
                    if (m_IndexInParent < par.data.listLines.Count()) {
                        par.data.listLines[m_IndexInParent].text = this.Text;
                        par.data.listLines[m_IndexInParent].height = this.Height;
                    } else {
                        if (!string.IsNullOrEmpty(this.Text)) {//能够滚动出不是空白行的行
                            // Pads with empty DataLine entries so the new entry lands at
                            // m_IndexInParent. With Count 5 and index 7, two blanks are added
                            // (indices 5 and 6) and the text goes to index 7.
                            while ((this.m_IndexInParent - par.data.listLines.Count()) > 0) {
                                par.data.listLines.Add(new DataLine());
                            }
                            par.data.listLines.Add(new DataLine() { text = this.Text ,height = this.Height});
                        }
                    }
                }
            }
            showButtonWhenTextChanged();
            // Updated last, so the 500-line check above always sees the state before this change.
            this.m_bPreEmpty = string.IsNullOrEmpty(this.textBox1.Text);
        }

        /// <summary>
        /// Hides the time button for blank or whitespace-only text. It shows the button only while
        /// the box has focus and the parent's exact type is MainEditorControl, and otherwise leaves
        /// it as it was.
        /// </summary>
        protected virtual void showButtonWhenTextChanged() {
            if (string.IsNullOrEmpty(this.textBox1.Text.Trim())) {
                button1.Hide();
            } else {
                if (textBox1.Focused && this.Parent.GetType() == typeof(MainEditorControl)) {
                    this.button1.Show();
                }
            }
        }
        /// <summary>
        /// Like showButtonWhenTextChanged but does not need focus, and also refuses completed
        /// lines.
        /// </summary>
        public void showDtButton() {
            if (this.Parent.GetType() == typeof(MainEditorControl) && !string.IsNullOrEmpty(this.textBox1.Text.Trim()) && (bComplete == false)) {
                this.button1.Show();
            }
        }

        public void hideDtButton() {
            this.button1.Hide();
        }

        /// <summary>
        /// Only Enter is handled. By default plain Enter moves to the next line and Ctrl+Enter
        /// types a newline inside the line. A shortcutOperation of 1 swaps the two.
        /// </summary>
        private void Ctr_KeyPress(object sender, KeyPressEventArgs e) {
            bool bMatch = false;
            switch (e.KeyChar) {
                case '\n':
                case '\r':
                        // True for Enter without Ctrl. Any other modifier state, including Ctrl
                        // with extra keys, counts as plain here.
                        bMatch = !(Control.ModifierKeys ==Keys.Control);
                    bMatch = (ModelData.setting.shortcutOperation == 1)?!bMatch:bMatch;
                    if (bMatch) {
                        e.Handled = true;
                        var par = (MainEditorControl)this.Parent;
                        if (par != null) {
                            par.goNextLine(this);
                        }
                    } else {
                        var par = (MainEditorControl)this.Parent;
                        if (par != null) {
                            // In the newline case, a caret at position 0 makes the parent insert
                            // an empty line above this one instead of breaking the text.
                            if ((this.textBox1.SelectionStart == 0)) {
                                par.preAddEmptyLine(this);
                                e.Handled = true;
                            }
                        }
                    }
                    break;
            }
        }
        private void Ctr_KeyDown(object sender, KeyEventArgs e) {
            switch (e.KeyCode) {
                // A multi-line selection held by the parent takes priority. Only when none is
                // deleted does an empty line ask the parent to remove itself; the flag tells the
                // parent whether Backspace or Delete was pressed.
                case Keys.Back:
                case Keys.Delete:
                    var par1 =(MainEditorControl)this.Parent;
                    if (par1.delMulSel()) {
                        e.Handled = true;
                        return;
                    }
                    if (string.IsNullOrEmpty(this.textBox1.Text)) {
                        par1.delEmptyLine(this.IndexInParent, e.KeyCode == Keys.Back);
                        return;
                    }
                    break;
                case Keys.Tab:
                    e.Handled = true;
                    var par = (MainEditorControl)this.Parent;
                    // Points the parent's focus at the following line, then lets it scroll that
                    // line into view and relayout.
                    par.data.dataForcusIndex = this.IndexInParent + 1;
                    par.assureFocusShow();
                    par.resizeComponents();
                    break;
                default:
                    break;

            }
        }
        /// <summary>
        /// Focuses the text box before selecting so that the selection is visible, then offers the
        /// time button.
        /// </summary>
        public void textBox1Select(int nStart,int len) {
            textBox1.Focus();
            this.textBox1.Select(nStart, len);
            showDtButton();
        }
        /// <summary>
        /// Re-raises the wheel event from the text box as this control's own MouseWheel, so
        /// handlers on the line receive it.
        /// </summary>
        private void Ctr_MouseWheel(object sender, EventArgs e) {
            base.OnMouseWheel((MouseEventArgs)e);
        }
        /// <summary>
        /// Applies the shared IME mode without recording it as a user change, and records this line
        /// and its selection as the parent's focus position.
        /// </summary>
        void Ctr_Enter(object sender, EventArgs e) {
            this.setImeModeNoEve(s_imeModeEnter);
            m_bNeedReverse = false;
            var par = (MainEditorControl)this.Parent;
            if (par != null) {
                par.data.dataForcusIndex = this.IndexInParent;
                 par.data.dataForcusLen = this.textBox1.SelectionLength;
                 par.data.dataForcusStart = this.textBox1.SelectionStart;
            }
        }

        /// <summary>
        /// True when the live text differs from the baseline taken at the last Text assignment or
        /// focus loss.
        /// </summary>
        public bool isAltered() {
            return this.m_textLostFocus != this.Text;
        }
        /// <summary>
        /// Hides the button and forgets the drag selection. For a stored line whose text changed
        /// since the baseline, it flags upload, records the id once in listAlterIds and reports the
        /// stored text through itemsAltered. Ctr_TextChanged has already written that text.
        /// </summary>
        public void Ctr_LostFocus(object sender, EventArgs e) {
            m_strSelect = string.Empty;
            this.button1.Hide();
            var par = (MainEditorControl)this.Parent;
                    if (IndexInParent < par.data.listLines.Count()) {//旧行
                        var listAlter = new System.Collections.Generic.List<MainEditorControl.CItemAlter>();
                        if (this.m_textLostFocus != this.Text) {
                            FormFactory.getMainForm().toolsCtr.setUpload();
                            if (!ModelData.modelMain.listAlterIds.Contains(par.data.listLines[this.IndexInParent].id))
                                ModelData.modelMain.listAlterIds.Add(par.data.listLines[this.IndexInParent].id);
                            listAlter.Add(new MainEditorControl.CItemAlter() { type = 1, id = par.data.listLines[this.IndexInParent].id, data = par.data.listLines[this.IndexInParent].text });
                            // When text was typed into a previously blank line, the nearest line
                            // above that has text and is not yet in listAlterIds is added. Lines
                            // above that are already listed are passed over and the search
                            // continues upward.
                            if (string.IsNullOrEmpty(this.m_textLostFocus)) {//从空白行输入了文本
                                for (int i = (this.IndexInParent - 1); i >= 0; i--) {
                                    if (!string.IsNullOrEmpty(par.data.listLines[i].text)) {
                                        if (!ModelData.modelMain.listAlterIds.Contains(par.data.listLines[i].id)) {
                                            ModelData.modelMain.listAlterIds.Add(par.data.listLines[i].id);//记录不需要上传的行
                                            break;
                                        }
                                    }
                                }
                            }
                            // If the line is now empty, an id that CCommon.isTempId accepts is
                            // only taken out of listAlterIds and is still reported below. Any
                            // other id makes the parent delete the line and return early, which
                            // skips itemsAltered and leaves the baseline unchanged.
                            if (string.IsNullOrEmpty(this.Text)) {//整行没有文本了
                               var  itId= par.data.listLines[this.IndexInParent].id ;
                                if (CCommon.isTempId(itId)) {
                                    //本地刚创建的行
                                    if (ModelData.modelMain.listAlterIds.Contains(itId)) {//防止替换的时候出错
                                        ModelData.modelMain.listAlterIds.Remove(itId);
                                    }
                                }
                                else {
                                    //行数据要删掉,不需要保存该行改变
                                    par.delLine(this.IndexInParent);
                                    FormFactory.getMainForm().toolsCtr.updateCloudState();
                                    return;
                                } 
                            }
                            par.itemsAltered(listAlter);
                            FormFactory.getMainForm().toolsCtr.updateCloudState();
                        }
                    }
            // New baseline for the next edit comparison.
            this.m_textLostFocus = Text;
        }
        /// <summary>
        /// 如果隔壁去调用该行不存在,保存下改变,防止改变行的事件丢失了，
        /// 在这里增加了 事件丢失的概率
        /// </summary>
        public void saveIfCan() {
            var par = (MainEditorControl)this.Parent;
            if (IndexInParent < par.data.listLines.Count()) {//旧行
                if ((this.m_textLostFocus != this.Text) &&
                    (this.m_textLostFocus == par.data.listLines[this.IndexInParent].text)) {
                        par.data.listLines[this.IndexInParent].text = this.Text;
                        ModelData.modelMain.listAlterIds.Add(par.data.listLines[this.IndexInParent].id);
                }
            }
            this.m_textLostFocus = Text;
        }
        
        /// <summary>
        /// Closes the current floating form on a press on the card, except when the parent is
        /// CMainEidtorByTime. Any exception from hiding is swallowed.
        /// </summary>
        private void this_MouseDown(object sender, MouseEventArgs e) {
            try {
                if (!(this.Parent is CMainEidtorByTime)) {//读取历史时面板也隐藏
                    FormFactory.hideCurForm();
                }
            } catch { 
            }
        }

        /// <summary>
        /// Hides the floating form and raises this control's MouseDown. For the left button, a held
        /// Ctrl (CCtrData.s_KeyCtrDown) toggles multi-selection. Otherwise the press either starts
        /// a drag of the remembered selection or clears it.
        /// </summary>
        private void Ctr_MouseDown(object sender, MouseEventArgs e) {
            FormFactory.hideCurForm();
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left) {
                if (CCtrData.s_KeyCtrDown) {
                    Console.Write("Ctr_MouseDown 切换选中状态        " + this.m_sel.ToString());
                    if (this.m_sel == false) {
                        Console.WriteLine("选中状态");
                        this.setSelect();
                    } else {
                        Console.WriteLine("未选中");
                        this.clearSelect();
                    }
                } else {
                    this.m_bDrag = false;
                    if (m_strSelect.Count() > 0) {
                        var pointMouse = this.textBox1.PointToClient(MousePosition);
                        int nPosSel = this.textBox1.GetCharIndexFromPosition(pointMouse);
                        var ptChar = textBox1.GetPositionFromCharIndex(nPosSel);
                        if (this.textBox1.Text.Length > 0) {
                            // If the press lies past the hit character's width minus 3 px, the
                            // index is moved one on. A drag starts only if that moved index still
                            // falls inside the remembered selection.
                            if ((pointMouse.X - ptChar.X) > (this.getGraphics().MeasureString(this.textBox1.Text.Substring(nPosSel, 1), this.textBox1.Font, this.textBox1.Width).Width - (3))){
                                nPosSel = nPosSel + 1;
                            }
                        }
                        // The drag area is [start, start + length). For a selection at 4 with
                        // length 3, indices 4 to 6 start a drag and 7 does not.
                        if ((nPosSel >= m_nPosSelStart) && (nPosSel < (m_nPosSelStart + m_strSelect.Length))) {
                            this.m_bDrag = true;
                        }
                    }
                    if (m_bDrag) {
                        // Restores the remembered selection, which the press may have collapsed,
                        // then starts a Move drag carrying the tag index, line index, position,
                        // text and source control. DoDragDrop returns only when the drag ends.
                        textBox1.Select(m_nPosSelStart, m_strSelect.Length);
                        var data = new DragData() {
                            indexMain = ModelData.getCurTagIndex(),
                            indexSub = this.IndexInParent,
                            nPosSelStart = m_nPosSelStart,
                            strSel = m_strSelect,
                            source = this
                        };
                        this.textBox1.DoDragDrop(data, DragDropEffects.Move);
                    } else {
                        // A press outside the selection forgets it, and the time button comes back
                        // for non-blank text.
                        this.m_strSelect = string.Empty;
                        if (!string.IsNullOrEmpty(this.textBox1.Text.Trim())) {
                            this.button1.Show();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// On left mouse-up, copies the caret and selection into the parent's data. A non-empty
        /// selection is remembered as a drag candidate; an empty one leaves the previous candidate
        /// for Ctr_MouseDown to clear.
        /// </summary>
        private void Ctr_MouseUp(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                var par = (MainEditorControl)this.Parent;
                if (par != null) {
                    par.data.dataForcusStart = textBox1.SelectionStart;
                    par.data.dataForcusLen = textBox1.SelectionLength;
                }
                if (this.textBox1.SelectedText.Count() > 0) {
                    m_strSelect = this.textBox1.SelectedText;
                    m_nPosSelStart = this.textBox1.SelectionStart;
                }
                base.OnMouseUp(e);
            }
        }
        /// <summary>
        /// Drag payload. indexMain is the tag index from ModelData.getCurTagIndex and indexSub the
        /// line index within it. source is the originating control, which is used only when the
        /// drop lands in the same tag.
        /// </summary>
        public class DragData {
            public int indexMain;
            public int indexSub;
            public int nPosSelStart;
            public string strSel;
            public EditorLineControl source;
        }
        /// <summary>
        /// Accepts only this control's own DragData, so files or text dragged from elsewhere are
        /// refused.
        /// </summary>
        private void Ctr_DragEnter(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(typeof(DragData))) {
                e.Effect = DragDropEffects.All;
            } else {
                e.Effect = DragDropEffects.None;
            }
        }
        /// <summary>
        /// Moves dragged text into this line. A drop onto the line it came from does nothing except
        /// refocus. Otherwise the text is inserted at the drop point, removed from the source, both
        /// lines are recorded as altered, and the result goes to itemsAltered.
        /// </summary>
        private void Ctr_DragDrop(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(typeof(DragData))) {
                DragData data = (DragData)e.Data.GetData(typeof(DragData));
                if (data != null) {
                    var indexMain = ModelData.getCurTagIndex();
                    if (data.indexMain != indexMain || data.indexSub != this.IndexInParent) {
                        var pointMouse = this.textBox1.PointToClient(MousePosition);
                        int nPosSel =this.textBox1.GetCharIndexFromPosition(pointMouse);
                        var ptChar = textBox1.GetPositionFromCharIndex(nPosSel);
                        if (this.textBox1.Text.Length > 0) {
                            // Same edge rule as in Ctr_MouseDown: it moves the insert point one
                            // character on, so a drop on the right part of a character inserts
                            // after it.
                            if ((pointMouse.X - ptChar.X) > (this.getGraphics().MeasureString(this.textBox1.Text.Substring(nPosSel, 1), this.textBox1.Font, this.textBox1.Width).Width - (3))) {
                                nPosSel++;

                            }
                        }
                        // Going through the Text setter resizes the card, resets this line's
                        // baseline and, through Ctr_TextChanged, stores the new text in listLines.
                        this.Text = this.textBox1.Text.Insert(nPosSel, data.strSel);
                        // Read before the source text is set: emptying a line through the Text
                        // setter gives the stored line a fresh id.
                        var idSource = ModelData.modelMain.data[data.indexMain].data.listLines[data.indexSub].id;
                        //旧行删掉
                        if (data.indexMain == indexMain) {//同tag
                            // In the same tag the source control is still live, so editing its
                            // Text updates both its box and its stored entry.
                            var source = data.source;
                            source.Text = source.textBox1.Text.Remove(data.nPosSelStart, data.strSel.Length);
                            source.m_strSelect = string.Empty;
                        }
                        if (data.indexMain != indexMain) {
                            // From another tag only the stored model text is cut, because that
                            // tag's controls are not the ones shown.
                            ModelData.modelMain.data[data.indexMain].data.listLines[data.indexSub].text = ModelData.modelMain.data[data.indexMain].data.listLines[data.indexSub].text.Remove(data.nPosSelStart, data.strSel.Length);
                        }
                        //保存新选中的部分
                        textBox1.Select(nPosSel, data.strSel.Length);
                        // Remembers the dropped text as the new selection so it can be dragged
                        // again straight away.
                        m_nPosSelStart = nPosSel;
                        m_strSelect = data.strSel;
                        var par = (MainEditorControl)this.Parent;
                        // Both ids are added without a duplicate check. The target id is read
                        // after the insert.
                        ModelData.modelMain.listAlterIds.Add(idSource);
                        ModelData.modelMain.listAlterIds.Add(par.data.listLines[this.IndexInParent].id);
                        // The source line has no text left. In the else branch its server id is
                        // deleted and the source line gets a fresh id.
                        if (string.IsNullOrEmpty(ModelData.modelMain.data[data.indexMain].data.listLines[data.indexSub].text)) {//源没有字符了
                            var itId = idSource;
                            if (CCommon.isTempId(itId)) {
                                //本地刚创建的行
                                if (ModelData.modelMain.listAlterIds.Contains(itId)) {//防止替换的时候出错
                                    ModelData.modelMain.listAlterIds.Remove(itId);
                                }
                            } else {//无论如何，行都没有字符了,清除id
                                ModelData.modelMain.listDelIds.Add(itId);
                                ModelData.modelMain.data[data.indexMain].data.listLines[data.indexSub].id = CCommon.CreateId();
                            }
                        }
                        // The dropped text equals the whole line only if this line was empty
                        // before the drop. In that case the same marking of the nearest earlier
                        // text line as in Ctr_LostFocus applies.
                        if (data.strSel == this.Text) {//原行为空
                            for (int i = (this.IndexInParent - 1); i >= 0; i--) {
                                if (!string.IsNullOrEmpty(par.data.listLines[i].text)) {
                                    if (!ModelData.modelMain.listAlterIds.Contains(par.data.listLines[i].id)) {
                                        ModelData.modelMain.listAlterIds.Add(par.data.listLines[i].id);//记录不需要上传的行
                                        break;
                                    }
                                }
                            }
                        }
                        // Reports the source entry, which may now carry a fresh id, and the target
                        // entry through this control's parent, even when the source came from
                        // another tag.
                        var listAlter = new System.Collections.Generic.List<MainEditorControl.CItemAlter>();
                        listAlter.Add(new MainEditorControl.CItemAlter() { type = 1, id = ModelData.modelMain.data[data.indexMain].data.listLines[data.indexSub].id, data = ModelData.modelMain.data[data.indexMain].data.listLines[data.indexSub].text});
                        listAlter.Add(new MainEditorControl.CItemAlter() { type = 1, id = par.data.listLines[this.IndexInParent].id, data = par.data.listLines[this.IndexInParent].text });
                        par.itemsAltered(listAlter);
                    }
                    this.textBox1.Focus();
                }
            }
        }

        /// <summary>
        /// A double click within 15 px of the bottom on the grey edge (width + 3 px) opens an
        /// inline box over the line number, prefilled with the current 1-based number and fully
        /// selected. Empty lines are skipped.
        /// </summary>
        private void Ctr_MouseDoubleClick(object sender, MouseEventArgs e) {
            int height = 15;
            var ptCursor = this.PointToClient(MousePosition);
            var rectFind = new Rectangle(m_padding.Left, this.Height - m_padding.Bottom - height, m_leftEdgeWidth + 3, height);
            if (rectFind.Contains(ptCursor) && (!string.IsNullOrEmpty(textBox1.Text))) {
                if (m_tbNum == null) {
                    m_tbNum = new TextBox();
                    m_tbNum.KeyDown += tbNum_KeyDown;
                    m_tbNum.LostFocus += tbNum_LostFocus;
                    this.Controls.Add(m_tbNum);
                }
                m_tbNum.Font = m_fontLineNum;
                m_tbNum.Size = rectFind.Size;
                m_tbNum.Location = rectFind.Location;
                var par = (MainEditorControl)this.Parent;
                int lineNum = m_IndexInParent + 1;
                m_tbNum.Text = lineNum + "";
                m_tbNum.Show();
                m_tbNum.Focus();
                m_tbNum.SelectAll();
            }
        }
        /// <summary>
        /// Enter hides the box and, if the text parses as an integer, asks the main form's editor
        /// to move this line to that 1-based position. Text that does not parse is ignored.
        /// </summary>
        private void tbNum_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Return) {
                m_tbNum.Hide();
                int NewLine;
                bool bMat = int.TryParse(m_tbNum.Text, out NewLine);
                if (bMat) {
                    FormFactory.getMainForm().mainEditor.moveLine(this.IndexInParent, NewLine - 1);
                }
            }
        }
        /// <summary>
        /// Leaving the box cancels without moving the line.
        /// </summary>
        private void tbNum_LostFocus(object sender, EventArgs e) {
            m_tbNum.Hide();
        }
        /// <summary>
        /// Disables the text box and the time button. The card still paints and takes mouse input.
        /// </summary>
        public void setReadonly() {
            this.textBox1.Enabled = false;
            this.button1.Enabled = false;
        }
        /// <summary>
        /// Uses one shared FormAddTimer dialog, created on first use and reused by every line. It
        /// is bound to this line, placed just below it and centred on the parent's width, then
        /// filled from the stored remind setting. Lines with no text open nothing.
        /// </summary>
        private void button1_MouseDown(object sender, MouseEventArgs e) {
            FormFactory.hideCurForm();
            if (!string.IsNullOrEmpty(this.textBox1.Text)) {
                if (FormFactory.s_FormAddTimer == null) {
                    FormFactory.s_FormAddTimer = new CFormDialog<FormAddTimer>(0);
                }
                FormFactory.s_FormAddTimer.ctrChild().m_ctrLine = this;
                FormFactory.s_FormAddTimer.setCtrParent(this);
                FormFactory.s_FormAddTimer.Location = this.PointToScreen(new Point((this.Parent.Width - FormFactory.s_FormAddTimer.Width) / 2, this.Height));
                var par = (MainEditorControl)this.Parent;
                FormFactory.s_FormAddTimer.ctrChild().init(  par.data.listLines[this.IndexInParent].remindSetting);
                FormFactory.s_FormAddTimer.ShowDialogUpOrDown(FormFactory.getMainForm(), true);
            }
        }

        /// <summary>
        /// Stores the reminder in the bound entry, then reads back the display string, out-of-date
        /// state, delay text and importance (remindRType 1) from that entry, and clears the
        /// completed state. A copy carrying the bWinSet flag goes to reminderAltered with the
        /// selected tag's id and text.
        /// </summary>
        public void setDateTimer(CRetMainContentTimer val ,bool bWinSet = false) {
            if (!string.IsNullOrEmpty(this.textBox1.Text)) {
                this.m_strTimer = string.Empty;
                var par = (MainEditorControl)this.Parent;
                if ((par != null) && (IndexInParent>=0) && (IndexInParent < par.data.listLines.Count())) {
                    par.data.listLines[IndexInParent].setRemindSetting(val);

                    this.m_strTimer = par.data.listLines[IndexInParent].strTimer;
                    this.m_TimerOutDate = par.data.listLines[IndexInParent].isOutdate();
                    this.strDelay = par.data.listLines[IndexInParent].getDelayStr();
                    this.bImportent = (par.data.listLines[IndexInParent].remindSetting.remindRType == 1);
                    this.bComplete = false;
                    if (IndexInParent < par.data.listLines.Count()) {//旧行
                        ModelData.modelMain.listAlterIds.Add(par.data.listLines[IndexInParent].id);
                        // The tag shown is the one whose tag.select is true.
                        var indexTag = ModelData.modelMain.data.FindIndex(m => m.tag.select == true);
                        //日历链表
                        var modelTag = ModelData.modelMain.data[indexTag].tag;
                        var dataLine = par.data.listLines[IndexInParent].copyNew();
                        dataLine.remindSetting.bCurWifiRemind = bWinSet;
                        par.reminderAltered(dataLine, modelTag.id, modelTag.text,true);
                    }
                }
                // The timer fields were written directly above, so the height and repaint are
                // applied here.
                altHeight(); 
                this.Invalidate();
                par.resizeComponents();
            }
        }
        /// <summary>
        /// Clears the time display. If a stored reminder exists, it marks its setting with the
        /// delete action, records the id and reports the change through reminderAltered for the
        /// selected tag.
        /// </summary>
        public void clearDateTimer() {
            var bChanged = false;
            if (!string.IsNullOrEmpty(this.textBox1.Text)) {
                var par = (MainEditorControl)this.Parent;
                if ((par != null) && (IndexInParent >= 0) && (IndexInParent < par.data.listLines.Count()) && (par.data.listLines[IndexInParent].remindSetting != null)) {
                    par.data.listLines[IndexInParent].strTimer = string.Empty;
                    par.data.listLines[IndexInParent].remindSetting.actionType = (int)CHttp.eActionType.delete;
                    bChanged = true;
                }
                // The property setter also shrinks the card by the timer strip height.
                this.strTimer = string.Empty;
                this.Invalidate();
                par.resizeComponents();
                if (bChanged) {
                    ModelData.modelMain.listAlterIds.Add(par.data.listLines[IndexInParent].id);
                    var indexTag = ModelData.modelMain.data.FindIndex(m => m.tag.select == true);
                    //日历链表
                    var modelTag = ModelData.modelMain.data[indexTag].tag;
                    par.reminderAltered(par.data.listLines[IndexInParent], modelTag.id, modelTag.text, true);
                }
            }
        }
        /// <summary>
        /// These forward the text box's mouse events as the control's own, so that hover handlers
        /// such as showTips also fire over the text.
        /// </summary>
        public void Ctr_MouseLeave(object sender,EventArgs e) {
            this.OnMouseLeave(e);
        }
        public void Ctr_MouseEnter(object sender, EventArgs e) {
            this.OnMouseEnter(e);
        }
        public void Ctr_MouseMove(object sender, MouseEventArgs e) {
            this.OnMouseMove(e);
        }
        /// <summary>
        /// Key is the start index and Value the length of the link last found under the mouse.
        /// textBox1_MouseDown passes them to Substring.
        /// </summary>
        KeyValuePair<int, int> m_curHypeLine ;
        /// <summary>
        /// Looks up links in the text and keeps the one containing the character under the mouse.
        /// The test includes the position one past the link's end. The hand cursor appears only
        /// while the main form's m_dtLastControlCmd is less than 300 ms old.
        /// </summary>
        public void textBox1_MouseMove(object sender, MouseEventArgs e) {
            var pointMouse = this.textBox1.PointToClient(MousePosition);
            int nPosSel = this.textBox1.GetCharIndexFromPosition(pointMouse);
            var dicHype = CCommon.getHypeLink(this.Text);
            bool bFind = false;
            foreach (var item in dicHype) {
                if ((item.Key <= nPosSel) && (nPosSel <= (item.Key + item.Value))) {
                    bFind = true;
                    m_curHypeLine = item;
                    break;
                }
            }
            if ((DateTime.Now - FormFactory.getMainForm().m_dtLastControlCmd).TotalMilliseconds < 300) {
                if (bFind) {
                    textBox1.Cursor = Cursors.Hand;
                    return;
                }
            }
            textBox1.Cursor = Cursors.IBeam;
        }
        /// <summary>
        /// Opens the link found by the last mouse move. It depends on textBox1_MouseMove having set
        /// both the hand cursor and m_curHypeLine.
        /// </summary>
        private void textBox1_MouseDown(object sender, MouseEventArgs e) {
            if (this.textBox1.Cursor == Cursors.Hand) {
                Process.Start(this.Text.Substring(m_curHypeLine.Key, m_curHypeLine.Value));
            }
        }
        /// <summary>
        /// Visual part of selection only: blue background with white text. The stored bSel is left
        /// unchanged.
        /// </summary>
        public void setSelectInterface() {
            m_sel = true;
            m_backColorText = Color.Blue;
            this.textBox1.ForeColor = Color.White;
            this.textBox1.BackColor = m_backColorText;
            this.Invalidate();
        }
        /// <summary>
        /// Marks the line selected on screen and, when the index is valid, in the stored entry.
        /// </summary>
        public void setSelect() {
            this.setSelectInterface();
            var par = (MainEditorControl)this.Parent;
            if ((par != null) && (IndexInParent >= 0) && (IndexInParent < par.data.listLines.Count())) {
                par.data.listLines[IndexInParent].bSel = true;
            }
        }

        /// <summary>
        /// Restores the normal background. The foreground comes from sync state: an id still in
        /// CTreadUpLoad.s_AltItemIds turns red, any other id uses m_colorText.
        /// </summary>
        public void clearSelectInterface() {
            m_sel = false;
            m_backColorText = mc_backColorText;
            var syn = false;
            var par = (MainEditorControl)this.Parent;
            if ((par != null) && (par.data.listLines.Count() > IndexInParent) && (IndexInParent >= 0)) {
                if (CTreadUpLoad.s_AltItemIds.Contains(par.data.listLines[IndexInParent].id) ) {
                    syn = true;
                }
            }
            this.setSynSevStyle(!syn);
            this.textBox1.BackColor = m_backColorText;
            this.textBox1.Invalidate();
            this.Invalidate();
        }

        public void clearSelect() {
            clearSelectInterface();
            var par = (MainEditorControl)this.Parent;
            if ((par != null) && (IndexInParent >= 0) && (IndexInParent < par.data.listLines.Count())) {
                par.data.listLines[IndexInParent].bSel = false;
            }
        }
        /// <summary>
        /// Runs before the text box's key handling. Tab and Shift+Tab move the parent's focus one
        /// line down or up and are consumed. Ctrl+A, Ctrl+Shift+A and Ctrl+C run their action but
        /// return false, so the key is still processed normally afterwards.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            bool bHandle = false;
            switch (keyData) {
                case (Keys.Tab)://这3行代码可以让ctr焦点跳到下面的行
                    var par = (MainEditorControl)this.Parent;
                    par.data.dataForcusIndex= this.IndexInParent + 1;
                    par.assureFocusShow();
                    par.resizeComponents();
                    bHandle = true;
                    break;
                case (Keys.Tab | Keys.Shift)://这3行代码可以让ctr焦点跳到上面的行
                    var par1 = (MainEditorControl)this.Parent;
                    par1.data.dataForcusIndex = this.IndexInParent - 1;
                    par1.assureFocusShow();
                    par1.resizeComponents();
                    bHandle = true;
                    break;
                case Keys.Control | Keys.A:
                    this.textBox1.SelectAll();
                    break;
                case Keys.Control | Keys.A | Keys.Shift:
                    var par2 = (MainEditorControl)this.Parent;
                    par2.mulSelAll();
                    break;
                case Keys.Control | Keys.C:
                    var par3 = (MainEditorControl)this.Parent;
                    par3.copyMulSel();
                    break;
                default:
                    bHandle = base.ProcessCmdKey(ref msg, keyData);
                    break;
            }
            return bHandle;
        }
        /// <summary>
        /// Recolours the text from upload state: red while the id is in CTreadUpLoad.s_AltItemIds,
        /// the normal text colour otherwise.
        /// </summary>
        public void updateForeColor() {
            var par = (MainEditorControl)this.Parent;
            if ((par != null) && (IndexInParent >= 0) && (IndexInParent < par.data.listLines.Count())) {
                var syn = true;
                if (CTreadUpLoad.s_AltItemIds.Contains(par.data.listLines[IndexInParent].id)) {
                    Console.WriteLine(this.textBox1.Text);
                    syn = false;
                }
                this.setSynSevStyle(syn);
            }
        }
        public void setSynSevStyle(bool syn) {
            if (syn) {
                this.textBox1.ForeColor=m_colorText;
            } else {
                this.textBox1.ForeColor=Color.Red;
            }
        }
        /// <summary>
        /// Keeps the text box width equal to the text area minus its side paddings, so 300 px
        /// unscaled gives 300 - 11 - 13 - 22 - 10 - 10 = 234. The button is pinned to the top right
        /// inside the padding.
        /// </summary>
        void Ctr_Resize(object sender, EventArgs e) {
            this.textBox1.Width = this.Width - m_padding.Left - m_padding.Right - m_leftEdgeWidth - m_paddingTextBox.Left - m_paddingTextBox.Right;
            this.button1.Location = new Point(this.Width - EditorLineControl.m_padding.Right - this.button1.Width, EditorLineControl.m_padding.Top);
        }

        public void hyperlinkDistinguish(bool bVal) {
            this.textBox1.hyperlinkDistinguish(bVal);
        }

        private void ToolStripMenuItem_undo_Click(object sender, EventArgs e) {
            this.textBox1.Undo();
        }

        private void ToolStripMenuItem_cut_Click(object sender, EventArgs e) {
            this.textBox1.Cut();
        }

        private void ToolStripMenuItem_copy_Click(object sender, EventArgs e) {
            this.textBox1.Copy();
        }

        private void ToolStripMenuItem_paste_Click(object sender, EventArgs e) {
            this.textBox1.Paste();
        }

        /// <summary>
        /// Cuts the selection through Text, which fires Ctr_TextChanged, then puts the caret back
        /// where the selection began.
        /// </summary>
        private void ToolStripMenuItem_del_Click(object sender, EventArgs e) {
            var nSelStart = this.textBox1.SelectionStart;
            this.textBox1.Text = this.textBox1.Text.Remove(nSelStart, this.textBox1.SelectionLength);
            this.textBox1.SelectionStart = nSelStart;
        }

        private void ToolStripMenuItem_selAll_Click(object sender, EventArgs e) {
            this.textBox1.SelectAll();
        }

        /// <summary>
        /// Used by both menus: the designer wires 删除本条ToolStripMenuItem to this handler as well.
        /// </summary>
        private void ToolStripMenuItem_delItem_Click(object sender, EventArgs e) {
            var par = (MainEditorControl)this.Parent;
            par.delLine(this.IndexInParent);
        }
        private void contextMenuStrip1_init() {

        }

        /// <summary>
        /// Undo, cut, copy, delete and paste are enabled from the text box state and the clipboard.
        /// On a completed line every item except copyItem and delItem is disabled.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e) {
            this.ToolStripMenuItem_undo.Enabled = this.textBox1.CanUndo;
            this.ToolStripMenuItem_del.Enabled = this.ToolStripMenuItem_copy.Enabled = this.ToolStripMenuItem_cut.Enabled
                = (this.textBox1.SelectionLength > 0);
            this.ToolStripMenuItem_paste.Enabled = Clipboard.ContainsText();
            if (this.bComplete) {
                this.ToolStripMenuItem_undo.Enabled =this.ToolStripMenuItem_del.Enabled = this.ToolStripMenuItem_copy.Enabled = this.ToolStripMenuItem_cut.Enabled
                    = this.ToolStripMenuItem_selAll.Enabled = this.ToolStripMenuItem_paste.Enabled
                    = this.ToolStripMenuItemLineComp.Enabled =false;
            }
        }
        /// <summary>
        /// Right clicks only, and only under a MainEditorControl. The zone is taken from the mouse
        /// position in control coordinates: between the top padding and the timer strip opens the
        /// text menu, and inside the timer strip opens the timer menu.
        /// </summary>
        private void showContextMenu(object sender, MouseEventArgs e) {
            if (this.Parent.GetType() == typeof(MainEditorControl)) {
                if (e.Button == System.Windows.Forms.MouseButtons.Right) {
                    var locationMouse = this.PointToClient(Control.MousePosition);
                    if (locationMouse.Y > m_padding.Top) {
                        if (locationMouse.Y < this.Height - m_padding.Bottom - ((string.IsNullOrEmpty(this.m_strTimer))?0: EditorLineControl.m_heightTimer)) {
                            this.contextMenuStrip1_init();
                            this.contextMenuStrip1.Show(Control.MousePosition);
                            return;
                        }
                    } 
                    if (!string.IsNullOrEmpty(this.m_strTimer) && (locationMouse.Y > this.Height - m_padding.Bottom - EditorLineControl.m_heightTimer) && (locationMouse.Y < this.Height - m_padding.Bottom)) {
                        this.contextMenuStrip_timer.Show(Control.MousePosition);
                    }
                }
            }
        }
        /// <summary>
        /// Tag colours used by OnPaint. The static constructor sets them.
        /// </summary>
        public static Color s_colorTagImportant;
        public static Color s_colorTagDelay;
        /// <summary>
        /// Hovering the timer strip of a line that has a delay shows the delay text for 30000 ms.
        /// Hovering the text area shows nothing.
        /// </summary>
        private void showTips(object sender, EventArgs e) {
            if (this.Parent.GetType() == typeof(MainEditorControl)) {
                var locationMouse = this.PointToClient(Control.MousePosition);
                if (locationMouse.Y > m_padding.Top) {
                    if (locationMouse.Y < this.Height - m_padding.Bottom - ((string.IsNullOrEmpty(this.m_strTimer)) ? 0 : EditorLineControl.m_heightTimer)) {
                        return;
                    }
                }
                if (!string.IsNullOrEmpty(this.m_strTimer) && (locationMouse.Y > this.Height - m_padding.Bottom - EditorLineControl.m_heightTimer) && (locationMouse.Y < this.Height - m_padding.Bottom)) {
                    if (!string.IsNullOrEmpty(this.strDelay)) {
                        this.toolTipDelayTime.Show("延时时间:" + this.strDelay , this,30000);
                    }
                }
            }
        }

        private void ToolStripMenuItem_clear_Click(object sender, EventArgs e) {
            this.clearDateTimer();
        }

        /// <summary>
        /// Completes the reminder for this line's id in the selected tag and clears the local delay
        /// text. The card is not repainted here.
        /// </summary>
        private void ToolStripMenuItem_complete_Click(object sender, EventArgs e) {
            var par = (MainEditorControl)this.Parent;
            if (par != null && this.IndexInParent >= 0 && this.IndexInParent < par.data.listLines.Count()) {
                var idCur = par.data.listLines[this.IndexInParent].id;
                var indexTag = ModelData.modelMain.data.FindIndex(m => m.tag.select == true);
                //日历链表
                var tagData = ModelData.modelMain.data[indexTag].tag;
                ModelData.modelMain.completeReminder(tagData.id, idCur, false);
                this.strDelay = string.Empty;
            }
        }

        /// <summary>
        /// Labels the clear item by reminder kind: one label when the remind setting has
        /// connectWifiIds, the other otherwise.
        /// </summary>
        private void contextMenuStrip_timer_Opening(object sender, CancelEventArgs e) {
            var par = (MainEditorControl)this.Parent;
            if ((this.IndexInParent >= 0) && (this.IndexInParent < par.data.listLines.Count()) &&
                (par.data.listLines[this.IndexInParent].remindSetting != null) && !string.IsNullOrEmpty(par.data.listLines[this.IndexInParent].remindSetting.connectWifiIds)) {
                ToolStripMenuItem_clear.Text = "清除WiFi";
            } else {
                ToolStripMenuItem_clear.Text = "清除时间";
            }

        }

        /// <summary>
        /// Records a user IME change in the shared pair so the next line entered gets the new mode,
        /// and flags it so that ctr_ImeModeChanged can undo it.
        /// </summary>
        private void textBox1_ImeModeChanged(object sender, EventArgs e) {
            m_bNeedReverse = true;
            s_imeModeEnterPre = s_imeModeEnter;
            s_imeModeEnter = this.textBox1.ImeMode;
        }

        /// <summary>
        /// When the control's own IME mode changes after the text box's mode was changed, the
        /// previous shared mode is restored to the text box.
        /// </summary>
        private void ctr_ImeModeChanged(object sender, EventArgs e) {
            if (m_bNeedReverse) {
                s_imeModeEnter = s_imeModeEnterPre;
                this.setImeModeNoEve(s_imeModeEnter);
            }
        }
        /// <summary>
        /// Detaches the change handler while setting the mode, so a mode applied by code is not
        /// recorded in the shared state or flagged.
        /// </summary>
        private void setImeModeNoEve(ImeMode imeMode) {
            this.textBox1.ImeModeChanged -= this.textBox1_ImeModeChanged;
            this.textBox1.ImeMode = imeMode;
            this.textBox1.ImeModeChanged += this.textBox1_ImeModeChanged;
        }

        /// <summary>
        /// Copies the whole line rather than the selection.
        /// </summary>
        private void ToolStripMenuItem_copyItem_Click(object sender, EventArgs e) {
            Clipboard.SetText(textBox1.Text);
        }

        private System.ComponentModel.IContainer components;
        private CTextBox textBox1;
        private CButtonTrans button1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem ToolStripMenuItem_undo;
        private ToolStripMenuItem ToolStripMenuItem_cut;
        private ToolStripMenuItem ToolStripMenuItem_copy;
        private ToolStripMenuItem ToolStripMenuItem_selAll;
        private ToolStripMenuItem ToolStripMenuItem_delItem;
        private ToolStripMenuItem ToolStripMenuItem_del;
        private ToolStripMenuItem ToolStripMenuItem_paste;
        private ContextMenuStrip contextMenuStrip_timer;
        private ToolStripMenuItem ToolStripMenuItem_clear;
        /// <summary>
        /// Delete entry of the timer menu, wired to ToolStripMenuItem_delItem_Click.
        /// </summary>
        private ToolStripMenuItem 删除本条ToolStripMenuItem;
        private ToolStripMenuItem ToolStripMenuItem_complete;
        private ToolTip toolTipDelayTime;
        private ToolStripMenuItem ToolStripMenuItem_copyItem;
        /// <summary>
        /// Its Click handler is attached in the constructor, not in InitializeComponent.
        /// </summary>
        private ToolStripMenuItem ToolStripMenuItemLineComp;

        /// <summary>
        /// Disposes the designer container, which owns both menus and the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The positions and the 300x35 size set here are replaced by
        /// Control_Load, Ctr_Resize and altHeight once the control is in use.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ToolStripMenuItem_undo = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_cut = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_copy = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_paste = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_del = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_selAll = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_copyItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_delItem = new System.Windows.Forms.ToolStripMenuItem();
            this.textBox1 = new jallaza.project.jyq.JyqControls.CTextBox();
            this.button1 = new jallaza.project.jyq.JyqControls.CButtonTrans();
            this.contextMenuStrip_timer = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ToolStripMenuItem_complete = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_clear = new System.Windows.Forms.ToolStripMenuItem();
            this.删除本条ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTipDelayTime = new System.Windows.Forms.ToolTip(this.components);
            this.ToolStripMenuItemLineComp = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.contextMenuStrip_timer.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItem_undo,
            this.ToolStripMenuItem_cut,
            this.ToolStripMenuItem_copy,
            this.ToolStripMenuItem_paste,
            this.ToolStripMenuItem_del,
            this.ToolStripMenuItem_selAll,
            this.ToolStripMenuItem_copyItem,
            this.ToolStripMenuItem_delItem,
            this.ToolStripMenuItemLineComp});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(153, 224);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // ToolStripMenuItem_undo
            // 
            this.ToolStripMenuItem_undo.Name = "ToolStripMenuItem_undo";
            this.ToolStripMenuItem_undo.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_undo.Text = "撤销";
            this.ToolStripMenuItem_undo.Click += new System.EventHandler(this.ToolStripMenuItem_undo_Click);
            // 
            // ToolStripMenuItem_cut
            // 
            this.ToolStripMenuItem_cut.Name = "ToolStripMenuItem_cut";
            this.ToolStripMenuItem_cut.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_cut.Text = "剪切";
            this.ToolStripMenuItem_cut.Click += new System.EventHandler(this.ToolStripMenuItem_cut_Click);
            // 
            // ToolStripMenuItem_copy
            // 
            this.ToolStripMenuItem_copy.Name = "ToolStripMenuItem_copy";
            this.ToolStripMenuItem_copy.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_copy.Text = "复制";
            this.ToolStripMenuItem_copy.Click += new System.EventHandler(this.ToolStripMenuItem_copy_Click);
            // 
            // ToolStripMenuItem_paste
            // 
            this.ToolStripMenuItem_paste.Name = "ToolStripMenuItem_paste";
            this.ToolStripMenuItem_paste.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_paste.Text = "粘贴";
            this.ToolStripMenuItem_paste.Click += new System.EventHandler(this.ToolStripMenuItem_paste_Click);
            // 
            // ToolStripMenuItem_del
            // 
            this.ToolStripMenuItem_del.Name = "ToolStripMenuItem_del";
            this.ToolStripMenuItem_del.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_del.Text = "删除";
            this.ToolStripMenuItem_del.Click += new System.EventHandler(this.ToolStripMenuItem_del_Click);
            // 
            // ToolStripMenuItem_selAll
            // 
            this.ToolStripMenuItem_selAll.Name = "ToolStripMenuItem_selAll";
            this.ToolStripMenuItem_selAll.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_selAll.Text = "全选";
            this.ToolStripMenuItem_selAll.Click += new System.EventHandler(this.ToolStripMenuItem_selAll_Click);
            // 
            // ToolStripMenuItem_copyItem
            // 
            this.ToolStripMenuItem_copyItem.Name = "ToolStripMenuItem_copyItem";
            this.ToolStripMenuItem_copyItem.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_copyItem.Text = "复制本条";
            this.ToolStripMenuItem_copyItem.Click += new System.EventHandler(this.ToolStripMenuItem_copyItem_Click);
            // 
            // ToolStripMenuItem_delItem
            // 
            this.ToolStripMenuItem_delItem.Name = "ToolStripMenuItem_delItem";
            this.ToolStripMenuItem_delItem.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_delItem.Text = "删除本条";
            this.ToolStripMenuItem_delItem.Click += new System.EventHandler(this.ToolStripMenuItem_delItem_Click);
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Location = new System.Drawing.Point(5, 5);
            this.textBox1.Margin = new System.Windows.Forms.Padding(0);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(100, 21);
            this.textBox1.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.Transparent;
            this.button1.FlatAppearance.BorderSize = 0;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.Location = new System.Drawing.Point(265, 0);
            this.button1.Margin = new System.Windows.Forms.Padding(0);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(25, 25);
            this.button1.TabIndex = 1;
            this.button1.UseVisualStyleBackColor = false;
            // 
            // contextMenuStrip_timer
            // 
            this.contextMenuStrip_timer.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItem_complete,
            this.ToolStripMenuItem_clear,
            this.删除本条ToolStripMenuItem});
            this.contextMenuStrip_timer.Name = "contextMenuStrip_timer";
            this.contextMenuStrip_timer.Size = new System.Drawing.Size(125, 70);
            this.contextMenuStrip_timer.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_timer_Opening);
            // 
            // ToolStripMenuItem_complete
            // 
            this.ToolStripMenuItem_complete.Name = "ToolStripMenuItem_complete";
            this.ToolStripMenuItem_complete.Size = new System.Drawing.Size(124, 22);
            this.ToolStripMenuItem_complete.Text = "已完成";
            this.ToolStripMenuItem_complete.Click += new System.EventHandler(this.ToolStripMenuItem_complete_Click);
            // 
            // ToolStripMenuItem_clear
            // 
            this.ToolStripMenuItem_clear.Name = "ToolStripMenuItem_clear";
            this.ToolStripMenuItem_clear.Size = new System.Drawing.Size(124, 22);
            this.ToolStripMenuItem_clear.Text = "清除时间";
            this.ToolStripMenuItem_clear.Click += new System.EventHandler(this.ToolStripMenuItem_clear_Click);
            // 
            // 删除本条ToolStripMenuItem
            // 
            this.删除本条ToolStripMenuItem.Name = "删除本条ToolStripMenuItem";
            this.删除本条ToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.删除本条ToolStripMenuItem.Text = "删除本条";
            this.删除本条ToolStripMenuItem.Click += new System.EventHandler(this.ToolStripMenuItem_delItem_Click);
            // 
            // ToolStripMenuItemLineComp
            // 
            this.ToolStripMenuItemLineComp.Name = "ToolStripMenuItemLineComp";
            this.ToolStripMenuItemLineComp.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItemLineComp.Text = "已完成";
            // 
            // EditorLineControl
            // 
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.button1);
            this.Font = new System.Drawing.Font("宋体", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "EditorLineControl";
            this.Size = new System.Drawing.Size(300, 35);
            this.contextMenuStrip1.ResumeLayout(false);
            this.contextMenuStrip_timer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
