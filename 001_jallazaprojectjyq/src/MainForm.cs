/*
 * The borderless main window. A top panel holds the toolbar, a left panel holds the tag bar, and a
 * centre panel holds the editor, reminder panel and dialogs. The constructor builds the panels,
 * tray icon, 100 ms timer and application message filter. init must run after data is loaded,
 * because it creates the toolbar, tag bar and reminder panel that updateInterface and the message
 * handlers use. Messages posted from worker threads arrive through onMainMsg. Mouse handlers move
 * the window from the toolbar or the centre, and resize it from its edge band. The timer drives
 * the Ctrl tracking and edge hiding.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq
{
    /// <summary>
    /// 主窗口：上面是工具栏，左边是分类，中间是编辑区（面板显示在编辑区上面）。
    /// 无边框，由工具栏和编辑区的空白处拖动，由四边改变大小。
    /// </summary>
    public class MainForm : Form, IChangeSkin, IMessageFilter
    {
        /// <summary>
        /// Base widths before scaling. tagsWidth goes through CWidgetScale when applied to the left
        /// panel, while toolsHeight is used as given.
        /// </summary>
        public static int tagsWidth = 42;
        public static int toolsHeight = 42;
        // 可拖动改变大小的边宽
        private const int EDGE = 4;

        public TagsControl tagsControl;
        public MainEditorControl mainEditor;
        public ToolsControl toolsCtr;
        public Panel panelCenter;
        public NotifyIcon notifyIcon;
        // 正在拖动边框改变大小
        public bool dragSize = false;
        // 最后一次按着 Ctrl 的时间
        public DateTime m_dtLastControlCmd = DateTime.MinValue;

        private Panel panelTop;
        private Panel panelLeft;
        private Timer m_timer;

        // 拖动窗口
        private bool m_bMouseDown = false;
        /// <summary>
        /// m_bMoved stays true from the first real move until the next mouse press, and canClick
        /// reads it.
        /// </summary>
        private bool m_bMoved = false;
        private Point m_ptMouseStart;
        private Point m_ptFormStart;
        // 拖动边框：哪一边（AnchorStyles 组合）
        private AnchorStyles m_edgeSize = AnchorStyles.None;
        /// <summary>
        /// Bounds when a resize starts. Every move computes the new bounds from this snapshot plus
        /// the total mouse offset, not step by step.
        /// </summary>
        private Rectangle m_rtSizeStart;

        // 贴边隐藏
        private bool m_bCanOutScreen = true;
        private bool m_bSideHidden = false;
        /// <summary>
        /// The location to return to when an edge-hidden window comes back.
        /// </summary>
        private Point m_ptBeforeHide;

        public MainForm()
        {
            this.Text = "记事提醒";
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
            // The padding leaves an EDGE-wide band that no docked panel covers. The form's own
            // mouse events fire only there, which is what OnMouseDown uses to start a resize.
            this.Padding = new Padding(EDGE);
            this.KeyPreview = true;
            this.DoubleBuffered = true;
            // 工具栏最窄 300（“更多”加 6 个固定按钮）
            this.MinimumSize = CWidgetScale.getScaleSize(new Size(300 + EDGE * 2, 300));
            Rectangle rtScreen = Screen.PrimaryScreen.WorkingArea;
            this.Size = CWidgetScale.getScaleSize(new Size(400, 640));
            // The window starts 60 pixels in from the right edge and 60 pixels down from the top
            // of the primary working area.
            this.Location = new Point(rtScreen.Right - this.Width - 60, rtScreen.Top + 60);

            panelCenter = new Panel();
            panelCenter.Dock = DockStyle.Fill;
            panelCenter.BackColor = Color.Transparent;
            mainEditor = new MainEditorControl();
            mainEditor.Dock = DockStyle.Fill;
            panelCenter.Controls.Add(mainEditor);
            panelCenter.MouseDown += new MouseEventHandler(panelCenter_MouseDown);
            panelCenter.MouseMove += new MouseEventHandler(panelCenter_MouseMove);
            panelCenter.MouseUp += new MouseEventHandler(panelCenter_MouseUp);
            // Each resize of the centre re-places the panel that is currently shown, via
            // FormFactory.placeCurForm.
            panelCenter.Resize += (sender, e) => FormFactory.placeCurForm();

            panelLeft = new Panel();
            panelLeft.Dock = DockStyle.Left;
            panelLeft.Width = CWidgetScale.getScale(tagsWidth);
            panelLeft.BackColor = Color.Transparent;

            panelTop = new Panel();
            panelTop.Dock = DockStyle.Top;
            panelTop.Height = toolsHeight;
            panelTop.MouseDown += new MouseEventHandler(panelTop_MouseDown);
            panelTop.MouseMove += new MouseEventHandler(panelTop_MouseMove);
            panelTop.MouseUp += new MouseEventHandler(panelTop_MouseUp);

            // Docking runs from the last added control backwards. The top panel therefore takes
            // the full width first, the left panel goes below it, and the centre fills the rest.
            this.Controls.Add(panelCenter);
            this.Controls.Add(panelLeft);
            this.Controls.Add(panelTop);

            notifyIcon = new NotifyIcon();
            notifyIcon.Icon = this.Icon;
            notifyIcon.MouseClick += new MouseEventHandler(notifyIcon_MouseClick);
            ContextMenu menu = new ContextMenu();
            menu.MenuItems.Add("显示主窗口", (sender, e) => showFromTray());
            menu.MenuItems.Add("退出", (sender, e) => exitApp());
            notifyIcon.ContextMenu = menu;

            m_timer = new Timer();
            // The timer runs every 100 ms but starts only at the end of init.
            m_timer.Interval = 100;
            m_timer.Tick += new EventHandler(timer_Tick);
            // The filter sees every mouse message in this thread before its target control does.
            Application.AddMessageFilter(this);
        }

        /// <summary>
        /// 数据读取（ModelData.initData）之后调用：建立工具栏、分类栏和提醒框，显示数据
        /// </summary>
        public void init()
        {
            toolsCtr = new ToolsControl();
            toolsCtr.Dock = DockStyle.Fill;
            // The toolbar shares the window-drag handlers, so dragging on empty toolbar space
            // moves the window.
            toolsCtr.MouseDown += new MouseEventHandler(panelTop_MouseDown);
            toolsCtr.MouseMove += new MouseEventHandler(panelTop_MouseMove);
            toolsCtr.MouseUp += new MouseEventHandler(panelTop_MouseUp);
            panelTop.Controls.Add(toolsCtr);

            // The static scaling must run before the first TagsControl is built.
            TagsControl.scaleOnce();
            EditorLineControl.scaleOnce();
            tagsControl = new TagsControl();
            tagsControl.scaleWidget();
            tagsControl.Location = Point.Empty;
            panelLeft.Controls.Add(tagsControl);

            FormFactory.s_CMsg = new CMsg();
            FormFactory.s_CMsg.Visible = false;
            panelCenter.Controls.Add(FormFactory.s_CMsg);

            notifyIcon.Visible = true;
            setNotifyIconText();
            // updateInterface uses toolsCtr, tagsControl and s_CMsg, so it can only run after all
            // three exist.
            updateInterface();
            // 没有登录也没有选择免登录时显示登录面板
            if (!ModelData.appConf.isLogin() && !ModelData.appConf.bNotLoginClick)
            {
                FormFactory.s_showLogin = true;
                mainEditor.Enabled = false;
                FormFactory.showForm<FormLogin>(ref FormFactory.s_FormLogin);
                // The editor stays disabled while the login panel is open. Automatic login starts
                // straight away.
                FormFactory.s_FormLogin.startAutoLanding();
            }
            m_timer.Start();
        }

        /// <summary>
        /// 登录、免登录或重新加载数据后刷新：分类、编辑区、工具栏状态、皮肤、提醒
        /// </summary>
        public void updateInterface()
        {
            tagsControl.setData(ModelData.getTags());
            int index = ModelData.getCurTagIndex();
            // When no tag is current (-1), the first tag is selected.
            tagsControl.setSel(index == -1 ? 0 : index);
            mainEditor.update();
            // The editor stays disabled for as long as the login panel is shown.
            mainEditor.Enabled = !FormFactory.s_showLogin;
            toolsCtr.init();
            toolsCtr.updateToggle();
            toolsCtr.forceResize();
            ModelData.setting.initBackColor();
            FormFactory.s_CMsg.init();
            setNotifyIconText();
        }

        #region 皮肤
        public void setBColor(CSColorSkin skin)
        {
            // A colour skin drops any background image. An image skin stretches its image and
            // makes the top panel transparent so the image shows through.
            this.BackgroundImage = null;
            this.BackColor = skin.colorWinBack;
            panelTop.BackColor = skin.colorTitleBack;
            applySkin(skin.colorTitleBack);
        }

        public void setBImg(CImgSkin skin)
        {
            this.BackgroundImage = skin.img;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.BackColor = skin.colorWinBack;
            panelTop.BackColor = Color.Transparent;
            applySkin(skin.colorTitleBack);
        }

        private void applySkin(Color colorTitle)
        {
            panelLeft.BackColor = Color.Transparent;
            // toolsCtr is null until init, and a skin may be applied before then.
            if (toolsCtr != null)
            {
                toolsCtr.resetItemBgImg();
                toolsCtr.m_toolsSubControl.ctrChild().BackColor = colorTitle;
                toolsCtr.logoControl.BackColor = Color.White;
            }
            mainEditor.altSkinColor(colorTitle);
            // Passing true repaints the child controls too, so the transparent panels pick up the
            // new background.
            this.Invalidate(true);
        }
        #endregion

        #region 消息
        /// <summary>
        /// CWin32Msg.sendMsgToMainTread 投递的消息，都在主线程执行
        /// </summary>
        public void onMainMsg(int msg, int wParam, int lParam)
        {
            switch (msg)
            {
                case 1281:  // 服务器版本较新，开始合并
                    toolsCtr.setDownload();
                    break;
                case 1284:  // 选中的分类被删除，选中项已改变
                    mainEditor.update();
                    break;
                case 1288:  // 合并结束
                    toolsCtr.updateCloudState();
                    // 其他终端删除的行，去掉它们的提醒
                    lock (CTreadUpdate.s_delItemIds)
                    {
                        foreach (string id in CTreadUpdate.s_delItemIds)
                        {
                            FormFactory.s_CMsg.removeById(id);
                        }
                        CTreadUpdate.s_delItemIds.Clear();
                    }
                    break;
                case 1295:  // 识别网址
                    mainEditor.hyperlinkDistinguish(ModelData.setting.hyperlinkDistinguish);
                    break;
                case 1299:  // 登录失效（411）
                    // This runs only while still logged in and with no login panel open, so
                    // repeated expiry messages act once. It stops both sync threads, saves the
                    // logged-out state, disables the editor, and rebuilds the login form before
                    // showing the notice.
                    if (ModelData.appConf.bLogin && !FormFactory.s_showLogin)
                    {
                        CTreadUpLoad.stop();
                        CTreadUpdate.stop();
                        ModelData.appConf.bLogin = false;
                        ModelData.appConf.save();
                        FormFactory.s_showLogin = true;
                        mainEditor.Enabled = false;
                        FormFactory.s_FormLogin.Dispose();
                        FormFactory.showForm<FormLogin>(ref FormFactory.s_FormLogin);
                        FormFactory.showMsg(FormFactory.s_FormLogin, "登录已失效，请重新登录");
                    }
                    break;
                case 1310:  // 皮肤改变
                    ModelData.setting.alterBackColor();
                    FormFactory.s_FormSkin.reSel();
                    break;
                case 1311:  // 窗口置顶
                    this.TopMost = ModelData.setting.windowTop;
                    break;
                case 1312:  // 开机启动
                    ModelData.setting.alterautoStart();
                    // 重新读取设置：开机启动取注册表中的状态，设置面板随之更新
                    CSetting.updateSetting((int)SETTING_UPDATE_FLAG.FROM_FILE);
                    break;
                case 1315:  // 窗口贴图：不进任务栏，也不能最小化
                    // The window appears in the taskbar only when desktopKeep is off and the
                    // window is visible.
                    this.ShowInTaskbar = !ModelData.setting.desktopKeep && this.Visible;
                    if (ModelData.setting.desktopKeep && this.WindowState == FormWindowState.Minimized)
                    {
                        this.WindowState = FormWindowState.Normal;
                    }
                    break;
                case CWin32Msg.WM_MAIN_UPDATE_USER_INFO:
                    setNotifyIconText();
                    break;
                case CWin32Msg.WM_SETTING_SYNC:
                    if (FormFactory.s_FormSetting != null)
                    {
                        FormFactory.s_FormSetting.update(ModelData.setting);
                    }
                    break;
                case CWin32Msg.WM_MAIN_SYNC_USER_WIFI_ALTERED:
                    mainEditor.invalidAllLine();
                    if (FormFactory.s_FormAddTimer != null)
                    {
                        FormFactory.s_FormAddTimer.ctrChild().updateWifiList();
                    }
                    break;
                case CWin32Msg.WM_MAIN_UPDATE_RIGHT_CONT:
                case CWin32Msg.WM_UPDATE_MAIN_DATA:
                    tagsControl.setData(ModelData.getTags());
                    mainEditor.update();
                    tagsControl.Invalidate();
                    break;
                case CWin32Msg.WM_MAIN_RIGHT_COUNTT:
                    FormFactory.s_CMsg.init();
                    break;
                case CWin32Msg.WM_UPLOAD_RIGHT_COUNTT:
                    toolsCtr.updateCloudState();
                    // 上传后还未上传的行（CTreadUpLoad.s_AltItemIds）重新标红
                    mainEditor.updateOutdate();
                    break;
                case CWin32Msg.WM_UPDATE_OP_LIST_TIME:
                    mainEditor.invalidLine(wParam);
                    break;
                case CWin32Msg.WM_REPLACE_ALARM:
                    {
                        // wParam indexes the tag in modelMain.data, and lParam indexes the line
                        // within that tag.
                        ModelTagAndData tagData = ModelData.modelMain.data[wParam];
                        DataLine line = tagData.data.listLines[lParam];
                        FormFactory.s_CMsg.removeById(line.id, false);
                        mainEditor.reminderAltered(line, tagData.tag.id, tagData.tag.text, true);
                    }
                    break;
                case CWin32Msg.WM_UPDATE_EXPORT_DATA:
                    mainEditor.update();
                    ModelData.modelMain.saveFileAndServ();
                    break;
            }
        }
        #endregion

        #region 窗口
        // 本次按下鼠标后窗口没有被拖动时，按钮的点击才有效
        public bool canClick()
        {
            // A click also counts as invalid while the lock form is visible.
            return !m_bMoved && !(FormFactory.s_FormLock != null && FormFactory.s_FormLock.Visible);
        }

        public void panelTop_MouseDown(object sender, MouseEventArgs e)
        {
            m_bMoved = false;
            if (e.Button == MouseButtons.Left)
            {
                m_bMouseDown = true;
                m_ptMouseStart = Control.MousePosition;
                m_ptFormStart = this.Location;
            }
        }

        public void panelTop_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_bMouseDown && e.Button == MouseButtons.Left)
            {
                Point pt = Control.MousePosition;
                int dx = pt.X - m_ptMouseStart.X;
                int dy = pt.Y - m_ptMouseStart.Y;
                // The window starts moving only once the mouse has gone more than 3 pixels on
                // either axis. After that it follows for the rest of the drag. For example, a
                // press at (100,100) followed by a move to (102,104) gives dy 4, so the window
                // moves by (2,4).
                if (m_bMoved || Math.Abs(dx) > 3 || Math.Abs(dy) > 3)
                {
                    m_bMoved = true;
                    this.Location = new Point(m_ptFormStart.X + dx, m_ptFormStart.Y + dy);
                }
            }
        }

        public void panelTop_MouseUp(object sender, MouseEventArgs e)
        {
            m_bMouseDown = false;
        }

        public void panelCenter_MouseDown(object sender, MouseEventArgs e)
        {
            panelTop_MouseDown(sender, e);
        }

        public void panelCenter_MouseMove(object sender, MouseEventArgs e)
        {
            panelTop_MouseMove(sender, e);
        }

        public void panelCenter_MouseUp(object sender, MouseEventArgs e)
        {
            panelTop_MouseUp(sender, e);
        }

        // 鼠标所在的边
        private AnchorStyles getEdge(Point pt)
        {
            AnchorStyles edge = AnchorStyles.None;
            // Near a corner two flags combine. For example, a point at (2, Height-1) gives
            // Left|Bottom.
            if (pt.X < EDGE) edge |= AnchorStyles.Left;
            if (pt.X >= this.Width - EDGE) edge |= AnchorStyles.Right;
            if (pt.Y < EDGE) edge |= AnchorStyles.Top;
            if (pt.Y >= this.Height - EDGE) edge |= AnchorStyles.Bottom;
            return edge;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only the left button starts a resize. e.Location is in form coordinates, and this
            // handler fires only in the uncovered padding band.
            m_edgeSize = e.Button == MouseButtons.Left ? getEdge(e.Location) : AnchorStyles.None;
            if (m_edgeSize != AnchorStyles.None)
            {
                dragSize = true;
                m_ptMouseStart = Control.MousePosition;
                m_rtSizeStart = this.Bounds;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!dragSize)
            {
                AnchorStyles edge = getEdge(e.Location);
                bool bH = (edge & (AnchorStyles.Left | AnchorStyles.Right)) != 0;
                bool bV = (edge & (AnchorStyles.Top | AnchorStyles.Bottom)) != 0;
                // Top-left and bottom-right corners use the NW-SE cursor, the other corners use
                // NE-SW, and plain sides use WE or NS.
                if (bH && bV)
                    this.Cursor = (edge == (AnchorStyles.Left | AnchorStyles.Top) || edge == (AnchorStyles.Right | AnchorStyles.Bottom)) ? Cursors.SizeNWSE : Cursors.SizeNESW;
                else
                    this.Cursor = bH ? Cursors.SizeWE : (bV ? Cursors.SizeNS : Cursors.Default);
                return;
            }
            // Left and top drags keep the opposite edge fixed. For example, start X=100, W=400,
            // and dx=-50 give w=450 and X=500-450=50. With a 308 minimum, dx=+200 clamps w to 308,
            // giving X=192.
            Point pt = Control.MousePosition;
            int dx = pt.X - m_ptMouseStart.X;
            int dy = pt.Y - m_ptMouseStart.Y;
            Rectangle rt = m_rtSizeStart;
            Size sizeMin = this.MinimumSize;
            if ((m_edgeSize & AnchorStyles.Left) != 0)
            {
                int w = Math.Max(sizeMin.Width, rt.Width - dx);
                rt = new Rectangle(rt.Right - w, rt.Y, w, rt.Height);
            }
            if ((m_edgeSize & AnchorStyles.Right) != 0)
            {
                rt.Width = Math.Max(sizeMin.Width, rt.Width + dx);
            }
            if ((m_edgeSize & AnchorStyles.Top) != 0)
            {
                int h = Math.Max(sizeMin.Height, rt.Height - dy);
                rt = new Rectangle(rt.X, rt.Bottom - h, rt.Width, h);
            }
            if ((m_edgeSize & AnchorStyles.Bottom) != 0)
            {
                rt.Height = Math.Max(sizeMin.Height, rt.Height + dy);
            }
            // All edges are applied in one Bounds assignment.
            this.Bounds = rt;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            dragSize = false;
            m_edgeSize = AnchorStyles.None;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Control)
            {
                // The Ctrl state is a static flag in CCtrData that other code reads.
                CCtrData.s_KeyCtrDown = true;
                m_dtLastControlCmd = DateTime.Now;
            }
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // The flag clears on releasing Ctrl itself, or on any key released without Ctrl held.
            if (e.KeyCode == Keys.ControlKey || !e.Control)
            {
                CCtrData.s_KeyCtrDown = false;
            }
            base.OnKeyUp(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // 对话框关闭后主窗口重新激活
            m_bCanOutScreen = true;
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            // Clearing on deactivation stops the flag from sticking when Ctrl is released over
            // another window.
            CCtrData.s_KeyCtrDown = false;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            CWin32Msg.sendWaitMsg();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // desktopKeep forbids minimizing, so a minimize is undone at once. The null check
            // covers resizes that happen before settings are loaded.
            if (ModelData.setting != null && ModelData.setting.desktopKeep && this.WindowState == FormWindowState.Minimized)
            {
                this.WindowState = FormWindowState.Normal;
            }
        }

        /// <summary>
        /// 在“更多”下拉框以外按下鼠标时收起它（没有窗口管理器时它收不到 Deactivate）
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            const int WM_LBUTTONDOWN = 0x201;
            const int WM_RBUTTONDOWN = 0x204;
            // The dropdown hides only on a press outside it. Returning false lets the click still
            // reach its target.
            if ((m.Msg == WM_LBUTTONDOWN || m.Msg == WM_RBUTTONDOWN) && toolsCtr != null && toolsCtr.m_toolsSubControl.Visible
                && !toolsCtr.m_toolsSubControl.Bounds.Contains(Control.MousePosition))
            {
                toolsCtr.m_toolsSubControl.Hide();
            }
            return false;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // 按住 Ctrl 时编辑行里的网址显示为手形
            if ((Control.ModifierKeys & Keys.Control) != 0)
            {
                m_dtLastControlCmd = DateTime.Now;
            }
            // Edge hiding is re-evaluated on every tick.
            updateSide();
        }

        /// <summary>
        /// 贴边隐藏（bLockSide）：窗口靠在屏幕上、左、右边时，鼠标离开后缩进屏幕外只留一条边，
        /// 鼠标移到这条边上再出来。有面板、对话框或下拉框打开、正在拖动时不隐藏。
        /// </summary>
        private void updateSide()
        {
            if (!this.Visible)
            {
                return;
            }
            // Both the bounds and the mouse position are in screen coordinates.
            bool bMouseIn = this.Bounds.Contains(Control.MousePosition);
            if (m_bSideHidden)
            {
                // A hidden window comes back when the mouse enters it, when edge hiding is turned
                // off, or when a dialog blocks hiding.
                if (bMouseIn || !ModelData.appConf.bLockSide || !m_bCanOutScreen)
                {
                    showSide();
                }
                return;
            }
            // The window is not hidden while the mouse is inside it, while it is being dragged or
            // resized, or while a panel or the toolbar dropdown is open.
            if (!ModelData.appConf.bLockSide || !m_bCanOutScreen || bMouseIn || m_bMouseDown || dragSize
                || FormFactory.s_curShow != null || (toolsCtr != null && toolsCtr.m_toolsSubControl.Visible))
            {
                return;
            }
            // The top edge is checked before the left and right edges, so a window in a top corner
            // hides upward. For example, with Height 640 at screen top 0, Y becomes -636, leaving
            // an EDGE-wide strip visible.
            Rectangle rtScreen = Screen.FromPoint(this.Location).Bounds;
            Point pt = this.Location;
            if (this.Top <= rtScreen.Top)
                pt.Y = rtScreen.Top - this.Height + EDGE;
            else if (this.Left <= rtScreen.Left)
                pt.X = rtScreen.Left - this.Width + EDGE;
            else if (this.Right >= rtScreen.Right)
                pt.X = rtScreen.Right - EDGE;
            else
                return;
            // The current location is saved first, so showSide can restore it exactly.
            m_ptBeforeHide = this.Location;
            m_bSideHidden = true;
            this.Location = pt;
        }

        private void showSide()
        {
            if (m_bSideHidden)
            {
                m_bSideHidden = false;
                this.Location = m_ptBeforeHide;
            }
        }

        // 打开对话框时不能缩进屏幕外
        public void setCanOutScreen(bool bCan)
        {
            // Passing false also brings back a hidden window straight away.
            m_bCanOutScreen = bCan;
            if (!bCan)
            {
                showSide();
            }
        }

        // 有提醒时把窗口显示到最前面
        public void setWinGoTop()
        {
            showFromTray();
            // Setting TopMost briefly forces the window to the front, then the user's windowTop
            // setting is restored.
            this.TopMost = true;
            this.Activate();
            this.TopMost = ModelData.setting.windowTop;
        }
        #endregion

        #region 托盘
        public void setNotifyIconText()
        {
            string text = ModelData.appConf.isLogin() ? ModelData.appConf.lastLoginName : "本地用户（未登录）";
            text = "记事提醒 - " + text;
            // .NET Framework's NotifyIcon rejects tooltip text longer than 63 characters, so the
            // text is cut to that length.
            notifyIcon.Text = text.Length > 63 ? text.Substring(0, 63) : text;
        }

        private void notifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                showFromTray();
            }
        }

        // 从托盘恢复窗口
        public void showFromTray()
        {
            showSide();
            // With no settings loaded yet, the window shows in the taskbar.
            this.ShowInTaskbar = ModelData.setting == null || !ModelData.setting.desktopKeep;
            this.Show();
            // 重新显示后按钮的上下次序要重排（藏起的按钮叠在可见按钮下面）
            toolsCtr.forceResize();
            if (this.WindowState == FormWindowState.Minimized)
            {
                this.WindowState = FormWindowState.Normal;
            }
            this.Activate();
        }

        // 隐藏到托盘
        public void hideToTray()
        {
            this.ShowInTaskbar = false;
            this.Hide();
        }

        // 保存后退出
        public void exitApp()
        {
            // Moving focus off the editor before writing memory to the file lets it finish any
            // edit in progress.
            this.ActiveControl = null;
            if (ModelData.modelMain != null)
            {
                // modelMain is null when data was never loaded. The app config is saved in every
                // case.
                ModelData.modelMain.setMemToFile();
            }
            ModelData.appConf.save();
            // The tray icon is hidden before exit so it does not linger in the tray.
            notifyIcon.Visible = false;
            Application.Exit();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            notifyIcon.Visible = false;
            base.OnFormClosed(e);
        }
        #endregion
    }
}
