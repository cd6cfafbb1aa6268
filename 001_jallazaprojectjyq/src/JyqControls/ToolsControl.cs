/*
 * Builds the main window's top toolbar: a logo on the left and a right-aligned panel1 of
 * fixed-width icon buttons. When the width leaves too few slots, Ctr_Resize moves the four
 * optional items into a "More" dropdown. Every child's mouse events go to the main form's
 * top-panel handlers. Button clicks open or toggle forms held in FormFactory, or act on ModelData,
 * usually only when the main form's canClick() allows it. After construction, init() sets which
 * handlers the lock and force-sync items get, and forceResize() or a Resize event lays out the
 * buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Resources;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.JyqControls
{
	public class ToolsControl : UserControl
	{
		public LogoControl logoControl;	// logo

		/// <summary>
		/// Ordered layout list: entries before the last nRemoveCount (see Ctr_Resize) are placed
		/// left to right in panel1, and the whole list is recoloured by altItemColor and
		/// resetItemBgImg.
		/// </summary>
		private List<CToolBarItem> m_listButtons;
		/// <summary>
		/// Optional items in the order skin, setting, force-sync, help; the last ones in this order
		/// are the first to move into the dropdown.
		/// </summary>
		public List<CToolBarItem> m_listToolItemCanHide = new List<CToolBarItem>();
		private List<ToolTip> m_listToolTip = new List<ToolTip>();
		/// <summary>
		/// Number of dropdown rows chosen by the last layout; -1 makes the next Ctr_Resize rebuild
		/// the layout.
		/// </summary>
		private int m_nHideIcon = -1;
		/// <summary>
		/// Holds only the lock button's tooltip, which init() sets; the other tooltips live in
		/// m_listToolTip.
		/// </summary>
		private ToolTip m_toolTip;
		public CFormMenuDown<ToolsSubControl> m_toolsSubControl;

		private CToolBarItem m_toolItemMore;		// 其他
		public CToolBarItem buttonSyncForce;	// 强制更新
		public CToolBarItem buttonHelp;		// 帮助
		public CToolBarItem m_toolItemClose;		// 关闭

		public ToolsControl()
		{
			// Subscribed before InitializeComponent so panel1, and later logoControl, get mouse
			// forwarding when added; items added to panel1 raise panel1's event, not this one, so
			// they are wired by hand below.
			this.ControlAdded += new ControlEventHandler(Ctr_OnControlAdded);
			InitializeComponent();
			this.buttonSkin.Click += new EventHandler(buttonSkin_Click);
			buttonSetting.Click += new EventHandler(buttonSetting_Click);

			// 强制更新
			buttonSyncForce = new CToolBarItem() { Size = new Size(32, MainForm.toolsHeight), BackgroundImage = Resource1.tools_more };
			buttonSyncForce.Click += new EventHandler(buttonSyncForce_Click);
			this.panel1.Controls.Add(buttonSyncForce);
			AddCtrDelgate(buttonSyncForce);

			// 帮助
			buttonHelp = new CToolBarItem() { Size = new Size(32, MainForm.toolsHeight), BackgroundImage = Resource1.tools_more };
			buttonHelp.Click += new EventHandler(buttonHelp_Click);
			this.panel1.Controls.Add(buttonHelp);

			// Skin, setting, help and force-sync are not in the first layout loop's list, so their
			// mouse forwarding is attached here.
			AddCtrDelgate(buttonSkin);
			AddCtrDelgate(buttonSetting);
			AddCtrDelgate(buttonHelp);

			// logo
			logoControl = new LogoControl();
			logoControl.Location = new Point(4, 5);
			logoControl.BackColor = Color.White;
			logoControl.Click += new EventHandler(logo_Click);
			base.Controls.Add(logoControl);

			// 更多
			m_toolsSubControl = new CFormMenuDown<ToolsSubControl>(0);
			// listCtr of the dropdown is read at the end of this constructor, after this call.
			m_toolsSubControl.ctrChild().initComponent();
			m_toolItemMore = new CToolBarItem() { Size = new Size(32, MainForm.toolsHeight), BackgroundImage = Resource1.tools_more };
			m_toolItemMore.Click += new EventHandler(toolItemMore_Click);
			panel1.Controls.Add(m_toolItemMore);

			// 关闭
			m_toolItemClose = new CToolBarItem() { Size = new Size(32, MainForm.toolsHeight), BackgroundImage = Resource1.tools_close };
			m_toolItemClose.Click += new EventHandler(toolItemClose_Click);
			panel1.Controls.Add(m_toolItemClose);

			// 设置图片
			setConn();
			buttonLock.BackgroundImage = Resource1.tools_unlock;
			buttonLogin.BackgroundImage = Resource1.tools_login;
			buttonSearch.BackgroundImage = Resource1.tools_search;
			buttonSetting.BackgroundImage = Resource1.tools_setting;

			buttonSyncForce.BackgroundImage = Resource1.tools_synicForce;
			buttonHelp.BackgroundImage = Resource1.tools_help;
			this.buttonSkin.BackgroundImage = Resource1.tools_skin;
			// Same choice as updateToggle: the closed icon shows while the side bar is locked.
			buttonToggle.BackgroundImage = ModelData.appConf.bLockSide ? Resource1.tools_toggle_close : Resource1.tools_toggle;

			// Only these seven are placed by the loop below; the optional items are placed later
			// by Ctr_Resize.
			m_listButtons = new List<CToolBarItem>() { m_toolItemMore, buttonLogin, buttonCloud, buttonSearch, buttonToggle, buttonLock, m_toolItemClose};

			// 设置按钮的消息处理
			int nButtonX = 0;
			foreach (CToolBarItem button in m_listButtons)
			{
				button.BackgroundImageLayout = ImageLayout.Center;
				button.Height = MainForm.toolsHeight;
				button.Width = 32;
				button.Location = new Point(nButtonX, 0);
				nButtonX += 32;
				button.BringToFront();

				button.MouseDown += new MouseEventHandler(Ctr_MouseDown);
				button.MouseLeave += new EventHandler(Ctr_MouseLeave);
				button.MouseMove += new MouseEventHandler(Ctr_MouseMove);
				button.MouseUp += new MouseEventHandler(Ctr_MouseUp);
			}

			// 设置提示文字
			this.Load += new EventHandler(Ctr_Load);
			this.Resize += new EventHandler(Ctr_Resize);

			this.panel1.BackColor = Color.Transparent;
			this.BackColor = Color.Transparent;

			// Pairs by index with listToolTips, so both lists must keep the same order and length;
			// buttonLock is left out because init() gives it a tooltip.
			List<Control> listControl = new List<Control>() { logoControl, m_toolItemMore, buttonLogin, buttonCloud, buttonSearch, buttonToggle, m_toolItemClose, this.buttonSkin, buttonSetting, buttonHelp, buttonSyncForce };
			List<string> listToolTips = new List<string>() { "提醒事项管理", "更多功能", "会员管理", "同步状态", "搜索", "边栏隐藏", "最小化&退出", "皮肤", "软件设置", "软件教程", "强制更新" };
			m_toolTip = new ToolTip();
			for (int i = 0; i < listToolTips.Count(); ++i)
			{
				m_listToolTip.Add(new ToolTip());
				m_listToolTip[i].SetToolTip(listControl[i], listToolTips[i]);
			}

			this.m_listToolItemCanHide.Add(buttonSkin);
			this.m_listToolItemCanHide.Add(buttonSetting);
			this.m_listToolItemCanHide.Add(buttonSyncForce);
			this.m_listToolItemCanHide.Add(buttonHelp);

			// Final order: seven fixed items, then the four optional ones, then the dropdown's
			// items as a tail.
			this.m_listButtons.AddRange(m_listToolItemCanHide);
			this.m_listButtons.AddRange(m_toolsSubControl.ctrChild().listCtr);
		}

		public void altItemColor(Color color)
		{
			foreach(CToolBarItem item in m_listButtons)
			{
				item.altIconColor(color);
			}
		}
		public void resetItemBgImg()
		{
			foreach(CToolBarItem item in m_listButtons)
			{
				item.resetIcon();
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// WS_EX_COMPOSITED: Windows paints this control and its children in one
				// double-buffered pass, which cuts flicker while buttons are moved.
				cp.ExStyle |= 0x02000000;
				return cp;
			}
		}

		private void Ctr_Load(object sender, EventArgs e)
		{
		}

		public void forceResize()
		{
			// Resetting the cached count makes Ctr_Resize relayout even if the width maps to the
			// same count.
			m_nHideIcon = -1;
			Ctr_Resize(null, null);
		}

		private void Ctr_Resize(object sender, EventArgs e)
		{
			// Ten slots fit everything: six fixed items plus four optional ones. With scale 1 and
			// width 460, nCnt = 384/32 = 12, which is clamped to 10 with nothing hidden. With
			// width 400, nCnt = 10 and the result is 0+1 = 1, because the More button then takes a
			// slot. With width 300, nCnt = 7 and the result is 3+1 = 4 hidden.
			int nBtnCnt = 10;
			int nCnt = (this.Width - CWidgetScale.getScale(76)) / CWidgetScale.getScale(32);
			int nNextHideIcon = nBtnCnt - nCnt;
			if (nNextHideIcon < 0)
			{
				nCnt = nBtnCnt;
				nNextHideIcon = 0;
			}
			else
			{
				nNextHideIcon += 1;
			}
			if(nNextHideIcon != m_nHideIcon)
			{
				// More is taken out first so the index offsets below count only the other entries.
				if (m_listButtons[0] == m_toolItemMore)
				{
					m_listButtons.RemoveAt(0);
				}
				// The last nRemoveCount entries are a tail kept out of the row; optional items are
				// removed from the fixed offset nRemoveCount+2 from the end for as long as one
				// sits there.
				int nRemoveCount = ToolsSubControl.listData.Count * 2;
				while (m_listToolItemCanHide.Contains(m_listButtons[m_listButtons.Count() - nRemoveCount - 2]))
				{
					m_listButtons.RemoveAt(m_listButtons.Count() - nRemoveCount - 2);
				}

				panel1.Width = CWidgetScale.getScale(32) * nCnt;
				if (nNextHideIcon > 0)
				{
					m_listButtons.Insert(0, m_toolItemMore);
				}
				// Reinserts the first (4 - hidden) optional items in order. With 1 hidden, skin,
				// setting and force-sync return to the row and help stays in the dropdown. With 4
				// or more hidden, none return.
				for (int i = 0; i < m_listToolItemCanHide.Count() - nNextHideIcon; ++i)
				{
					m_listButtons.Insert(m_listButtons.Count() - nRemoveCount - 1, m_listToolItemCanHide[i]);
				}

				// Shifts the dropdown items up so only the last nNextHideIcon of them sit at or
				// below y = 0. For example, with 4 entries and 1 hidden, the offsets are -3h, -2h,
				// -h and 0.
				for (int i = 0; i < m_toolsSubControl.ctrChild().listCtr.Count(); ++i)
				{
					CToolBarItem button = m_toolsSubControl.ctrChild().listCtr[i];
					button.Location = new Point(button.Location.X, m_toolsSubControl.ctrChild().listCtr[0].Height * (i + (nNextHideIcon - m_toolsSubControl.ctrChild().listCtr.Count())));
				}

				// 加载按钮
				int nButtonX = 0;
				// Lays out every entry except the tail, left to right in 32-pixel scaled slots,
				// with More first when it is present.
				for (int i = 0; i < m_listButtons.Count() - nRemoveCount; ++i)
				{
					CToolBarItem button = m_listButtons[i];
					button.Height = MainForm.toolsHeight;
					int nWidth = CWidgetScale.getScale(32);
					button.Width = nWidth;
					button.Location = new Point(nButtonX, 0);
					nButtonX += nWidth;
					button.BringToFront();
				}
			}

			m_nHideIcon = nNextHideIcon;

			// Runs on every resize, even without a relayout, so panel1 stays flush with the right
			// edge.
			panel1.Location = new Point(this.Width - panel1.Width, panel1.Location.Y);


		}

		private void Ctr_OnControlAdded(object sender, ControlEventArgs e)
		{
			AddCtrDelgate(e.Control);
		}

		private void AddCtrDelgate(Control control)
		{
			control.MouseDown += new MouseEventHandler(Ctr_MouseDown);
			control.MouseLeave += new EventHandler(Ctr_MouseLeave);
			control.MouseMove += new MouseEventHandler(Ctr_MouseMove);
			control.MouseUp += new MouseEventHandler(Ctr_MouseUp);
		}

		private void removeCtrDelgate(Control control)
		{
			control.MouseDown -= new MouseEventHandler(Ctr_MouseDown);
			control.MouseLeave -= new EventHandler(Ctr_MouseLeave);
			control.MouseMove -= new MouseEventHandler(Ctr_MouseMove);
			control.MouseUp -= new MouseEventHandler(Ctr_MouseUp);
		}

		/// <summary>
		/// Any mouse press on the toolbar also goes to the main form's top-panel handler, and a
		/// left press clears the editor's multi-selection.
		/// </summary>
		private void Ctr_MouseDown(object sender, MouseEventArgs e)
		{
			FormFactory.getMainForm().panelTop_MouseDown(sender, e);
			if (e.Button == MouseButtons.Left)
			{
				FormFactory.getMainForm().mainEditor.clearMulSel();
			}
		}

		private void Ctr_MouseLeave(object sender, EventArgs e)
		{
			// Raises this control's own MouseLeave so listeners on ToolsControl see the pointer
			// leave through any child.
			this.OnMouseLeave(e);
		}

		private void Ctr_MouseMove(object sender, MouseEventArgs e)
		{
			FormFactory.getMainForm().panelTop_MouseMove(sender, e);
		}

		private void Ctr_MouseUp(object sender, MouseEventArgs e)
		{
			FormFactory.getMainForm().panelTop_MouseUp(sender, e);
		}

		/// <summary>
		/// If not logged in, it toggles the login form, and hiding it also runs reloadApp. If
		/// logged in, it toggles the user-info form.
		/// </summary>
		private void buttonLogin_Click(object sender, EventArgs e)
		{
			if (FormFactory.getMainForm().canClick())
			{
				if (!ModelData.appConf.isLogin())
				{

					if (FormFactory.s_FormLogin == null || !FormFactory.s_FormLogin.Visible)
					{
						FormFactory.showForm<FormLogin>(ref FormFactory.s_FormLogin);
					}
					else
					{
						FormFactory.s_FormLogin.Hide();
						ToolsControl.reloadApp();
					}
				}
				else if (FormFactory.s_FormUserinfo == null || !FormFactory.s_FormUserinfo.Visible)
				{
					FormFactory.showForm<FormUserinfo>(ref FormFactory.s_FormUserinfo);
				}
				else
				{
					FormFactory.hideCurForm();
				}
			}
		}

		/// <summary>
		/// Neither local nor logged in: clears the stored login name, id and key, saves them, and
		/// rebuilds the data and interface. Otherwise it rebuilds only when s_showLogin is set.
		/// </summary>
		public static void reloadApp()
		{
			// 重置登录状态
			// 没有本地登录且没有登录
			if (!ModelData.appConf.isLocalUser() &&
				!ModelData.appConf.isLogin())
			{
				ModelData.appConf.lastLoginName = string.Empty;
				ModelData.appConf.userId = string.Empty;
				ModelData.appConf.userKey = string.Empty;
				ModelData.appConf.save();
				FormFactory.s_showLogin = false;
				ModelData.initData();
				FormFactory.updateInterface();
			}
			else
			{
				// 修改为停留在主页
				if (FormFactory.s_showLogin)
				{
					FormFactory.s_showLogin = false;
					ModelData.initData();
					FormFactory.updateInterface();
				}
			}
		}

		private void buttonToggle_Click(object sender, EventArgs e)
		{
			if (FormFactory.getMainForm().canClick())
			{
				ModelData.appConf.bLockSide = !ModelData.appConf.bLockSide;
				updateToggle();

				if (FormFactory.s_curShow != null)
				{
					FormFactory.s_curShow.Show();
				}
			}
			// Saves even when canClick() refused the click, in which case nothing has changed.
			ModelData.appConf.save();
		}

		public void updateToggle()
		{
			buttonToggle.BackgroundImage = ModelData.appConf.bLockSide ? Resource1.tools_toggle_close : Resource1.tools_toggle;
		}

		private void buttonSearch_Click(object sender, EventArgs e)
		{
			if (FormFactory.getMainForm().canClick())
			{
				FormFactory.showForm<FormSearch>(ref FormFactory.s_FormSearch);
			}
		}

		public static void buttonSkin_Click(object sender, EventArgs e)
		{
			if (FormFactory.getMainForm().canClick())
			{
				if (FormFactory.s_FormSkin == null || !FormFactory.s_FormSkin.Visible)
				{
					FormFactory.showForm<FormSkin>(ref FormFactory.s_FormSkin);
				}
				else
				{
					FormFactory.hideCurForm();
				}
			}
		}
		public static void buttonHelp_Click(object sender, EventArgs e)
		{
			if (FormFactory.getMainForm().canClick())
			{
				jallaza.project.jyq.Bussiness.CUtils.showHelp();
			}
		}
		/// <summary>
		/// First shows an empty model with one selected tag "默认" while the editor is disabled and
		/// the update thread is stopped. It then loads server data into a fresh model, merges it,
		/// writes it, shows the selected tag and restarts the thread.
		/// </summary>
		public static void buttonSyncForce_Click(object sender, EventArgs e)
		{
			if (FormFactory.getMainForm().canClick())
			{
				CTreadUpdate.stop();

				if (FormFactory.s_CMsg != null)
				{
					FormFactory.s_CMsg.clear();
				}

				// 文件切换太慢需要卡顿
				FormFactory.getMainForm().mainEditor.Enabled = false;
				// 清空
				ModelMain modelMain = new ModelMain();
				modelMain.data.Add(new ModelTagAndData() { tag = new ModelTag() { text = "默认", select = true }, data = new DataMainEditor() });
				ModelData.modelMain = modelMain;
				FormFactory.getMainForm().tagsControl.setData(modelMain.getTags());
				FormFactory.getMainForm().mainEditor.setData(modelMain.data[0].data);
				FormFactory.getMainForm().mainEditor.Invalidate();
				FormFactory.getMainForm().tagsControl.Invalidate();


				// 更新
				modelMain = new ModelMain();
				CRetMain retData = modelMain.getDataFromServ(1);
				// The new model is published before the merge, so ModelData readers see it while
				// it fills.
				ModelData.modelMain = modelMain;
				modelMain.combinServ(retData);
				modelMain.setDataToFile(7);
				int tagIndex = modelMain.data.FindIndex(m => m.tag.select == true);
				// If no tag is selected after the merge, the first one is selected and saved; if
				// there are no tags, the editor keeps the placeholder data.
				if (tagIndex == -1)
				{
					tagIndex = 0;
					if (ModelData.modelMain.data.Count() > 0)
					{
						modelMain.data[0].tag.select = true;
						modelMain.setMemToFile();
					}
				}
				if (ModelData.modelMain.data.Count() > 0)
				{
					FormFactory.getMainForm().mainEditor.setData(ModelData.modelMain.data[tagIndex].data);
				}
				FormFactory.getMainForm().tagsControl.setData(ModelData.getTags());

				CTreadUpdate.start();
				FormFactory.getMainForm().mainEditor.Enabled = true;
				FormFactory.getMainForm().mainEditor.Invalidate();
				FormFactory.getMainForm().tagsControl.Invalidate();
			}
		}
		private void buttonCloud_Click(object sender, EventArgs e)
		{
			if (FormFactory.getMainForm().canClick())
			{
				setUpDownloadOnce();
			}
		}

		/// <summary>
		/// With no lock password set, the click falls through to buttonLogin_Click, unless the
		/// user-info form is already showing. Otherwise it switches to the lock icon and shows
		/// FormLock; setUnlock puts the open icon back.
		/// </summary>
		private void buttonLock_Click(object sender, EventArgs e)
		{
			if (FormFactory.getMainForm().canClick())
			{
				if (ModelData.userConf.cRetUserInfo.lockScreenPassword == string.Empty ||
					ModelData.userConf.cRetUserInfo.lockScreenPassword == null)
				{
					if (FormFactory.s_FormUserinfo == null || !FormFactory.s_FormUserinfo.Visible)
					{
						this.buttonLogin_Click(sender, e);
					}
				}
				else
				{
					buttonLock.BackgroundImage = Resource1.Tools_lock;
					FormFactory.showForm<FormLock>(ref FormFactory.s_FormLock);
				}
			}
		}

		public static void buttonSetting_Click(object sender, EventArgs e)
		{
			if (FormFactory.getMainForm().canClick())
			{
				FormFactory.showForm<FormSetting>(ref FormFactory.s_FormSetting);
			}
		}

		public void setUnlock()
		{
			buttonLock.BackgroundImage = Resource1.tools_unlock;
		}
		/// <summary>
		/// Toggles the message window if one exists; otherwise it does nothing.
		/// </summary>
		private void logo_Click(object sender, EventArgs e)
		{
			if (FormFactory.getMainForm().canClick())
			{
				if (FormFactory.s_CMsg != null)
				{
					if (FormFactory.s_CMsg.Visible)
					{
						FormFactory.s_CMsg.Hide();
					}
					else
					{
						FormFactory.s_CMsg.Show();
					}
				}
			}
		}

		/// <summary>
		/// The not-connected icon is assigned only when the current image differs from it.
		/// </summary>
		public void updateCloudState()
		{
			if (ModelData.appConf.isConnServ())
			{
				this.setConn();
			}
			else
			{
				if (!buttonCloud.BackgroundImage.Equals(Resource1.tools_cloud_notConn))
				{
					buttonCloud.BackgroundImage = Resource1.tools_cloud_notConn;
				}
			}
		}

		/// <summary>
		/// Must run before the lock button reacts at all, since it alone attaches buttonLock_Click.
		/// Removing a handler before adding it keeps one subscription however often init() runs.
		/// Local users instead lose the lock and force-sync handlers, including on dropdown item 2,
		/// and see them disabled.
		/// </summary>
		public void init()
		{
			updateCloudState();

			if (ModelData.appConf.isLocalUser())
			{
				buttonLock.Click -= new EventHandler(buttonLock_Click);
				m_toolTip.SetToolTip(buttonLock, "锁屏：登录后开放");
				buttonLock.setDisableStyle(true);
				buttonSyncForce.Click -= new EventHandler(buttonSyncForce_Click);
				buttonSyncForce.setDisableStyle(true);
				{
					m_toolsSubControl.ctrChild().listCtr[2].setDisableStyle(true);
					CToolBarItem item = m_toolsSubControl.ctrChild().listCtr[2];
					item.Click -= new EventHandler(buttonSyncForce_Click);
					item.setDisableStyle(true);
				}
			}
			else
			{
				buttonLock.Click -= new EventHandler(buttonLock_Click);
				buttonLock.Click += new EventHandler(buttonLock_Click);
				// Clears only m_toolTip's entries; the tooltips in m_listToolTip stay.
				m_toolTip.RemoveAll();
				m_toolTip.SetToolTip(this.buttonLock, "锁屏");
				buttonLock.setDisableStyle(false);
				buttonSyncForce.Click -= new EventHandler(buttonSyncForce_Click);
				buttonSyncForce.Click += new EventHandler(buttonSyncForce_Click);
				buttonSyncForce.setDisableStyle(false);
				{
					CToolBarItem item = m_toolsSubControl.ctrChild().listCtr[2];
					item.Click -= new EventHandler(buttonSyncForce_Click);
					item.Click += new EventHandler(buttonSyncForce_Click);
					item.setDisableStyle(false);
				}
			}
		}

		private void toolItemMore_Click(object sender, EventArgs e)
		{
			// The dropdown is made exactly one row per hidden item, matching the offsets set in
			// Ctr_Resize, and is opened in screen coordinates just below the More button.
			m_toolsSubControl.ctrChild().Height = m_nHideIcon * m_toolsSubControl.ctrChild().listCtr[0].Height;
			m_toolsSubControl.Invalidate();
			m_toolsSubControl.Location = m_toolItemMore.PointToScreen(new Point(0, m_toolItemMore.Height));
			m_toolsSubControl.Show();
		}

		private void toolsSubControl_VisibleChanged(object sender, EventArgs e)
		{
			if (m_toolsSubControl.Visible == false)
			{
				FormFactory.getMainForm().Focus();
			}
		}

		private void toolItemClose_Click(object sender, EventArgs e)
		{
			if (FormFactory.getMainForm().canClick())
			{
				// 直接退出
				if (ModelData.appConf.bCloseButtonMin)
				{
					// With the close-to-minimise setting on, the window is hidden and removed from
					// the taskbar instead of closing.
					FormFactory.getMainForm().ShowInTaskbar = false;
					FormFactory.getMainForm().Hide();
				}
				else
				{
					// Shows a borderless modal choice dialog placed 15 pixels below the editor's
					// top-left corner and centred on panelCenter's width, plus 8 pixels; Close is
					// called once the modal call returns.
					FormSelClose formSelClose = new FormSelClose();
					formSelClose.Location = FormFactory.getMainForm().mainEditor.PointToScreen(System.Drawing.Point.Empty) +
						new Size((FormFactory.getMainForm().panelCenter.Width - formSelClose.Width) / 2 + 8, 15);
					formSelClose.StartPosition = FormStartPosition.Manual;
					formSelClose.FormBorderStyle = FormBorderStyle.None;
					formSelClose.ShowDialog(FormFactory.getMainForm());
					formSelClose.Close();
				}
			}
		}


		// 开始动画
		public void setUpload()
		{
			// The animation calls here and below are skipped for local users, so the cloud icon
			// stays as it is.
			if (!ModelData.appConf.isLocalUser())
				buttonCloud.setAnimation(Resource1.tools_cloud_upload1, -5, 8, true);
		}
		public void setDownload()
		{
			if (!ModelData.appConf.isLocalUser())
				buttonCloud.setAnimation(Resource1.tools_cloud_download1, -5, 12, false);
		}

		public void setUpDownload()
		{
			if (!ModelData.appConf.isLocalUser())
				buttonCloud.setUpDownLoad();
		}
		/// <summary>
		/// Shows the up/down animation, starts ModelData.modelMain.update(), then sets the cloud
		/// icon from the connection state.
		/// </summary>
		public void setUpDownloadOnce()
		{
			if (!ModelData.appConf.isLocalUser())
			{
				this.setUpDownload();
				ModelData.modelMain.update();
				updateCloudState();
			}
		}

		/// <summary>
		/// Local users never get the connected icon; it is assigned only when the current image
		/// differs from it.
		/// </summary>
		public void setConn()
		{
			if (!ModelData.appConf.isLocalUser() && !buttonCloud.BackgroundImage.Equals(Resource1.tools_cloud))
				buttonCloud.BackgroundImage = Resource1.tools_cloud;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the seven panel1 items and sets their first sizes and positions. For items in
		/// m_listButtons, the constructor loop and Ctr_Resize overwrite these. Lock, skin and
		/// setting get no Click handler here.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonLogin = new jallaza.project.jyq.JyqControls.CToolBarItem();
			this.buttonCloud = new jallaza.project.jyq.JyqControls.CToolBarItem();
			this.buttonSkin = new jallaza.project.jyq.JyqControls.CToolBarItem();
			this.buttonSearch = new jallaza.project.jyq.JyqControls.CToolBarItem();
			this.buttonToggle = new jallaza.project.jyq.JyqControls.CToolBarItem();
			this.buttonLock = new jallaza.project.jyq.JyqControls.CToolBarItem();
			this.buttonSetting = new jallaza.project.jyq.JyqControls.CToolBarItem();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			this.buttonLogin.Cursor = System.Windows.Forms.Cursors.Hand;
			this.buttonLogin.Location = new System.Drawing.Point(7, 7);
			this.buttonLogin.Name = "buttonLogin";
			this.buttonLogin.Size = new System.Drawing.Size(20, 22);
			this.buttonLogin.TabIndex = 0;
			this.buttonLogin.Click += new System.EventHandler(this.buttonLogin_Click);
			this.buttonCloud.Cursor = System.Windows.Forms.Cursors.Hand;
			this.buttonCloud.Location = new System.Drawing.Point(35, 7);
			this.buttonCloud.Name = "buttonCloud";
			this.buttonCloud.Size = new System.Drawing.Size(20, 22);
			this.buttonCloud.TabIndex = 0;
			this.buttonCloud.Click += new System.EventHandler(this.buttonCloud_Click);
			this.buttonSkin.Cursor = System.Windows.Forms.Cursors.Hand;
			this.buttonSkin.Location = new System.Drawing.Point(63, 7);
			this.buttonSkin.Name = "buttonSkin";
			this.buttonSkin.Size = new System.Drawing.Size(20, 22);
			this.buttonSkin.TabIndex = 0;
			this.buttonSearch.Cursor = System.Windows.Forms.Cursors.Hand;
			this.buttonSearch.Location = new System.Drawing.Point(91, 7);
			this.buttonSearch.Name = "buttonSearch";
			this.buttonSearch.Size = new System.Drawing.Size(20, 22);
			this.buttonSearch.TabIndex = 0;
			this.buttonSearch.Click += new System.EventHandler(this.buttonSearch_Click);
			this.buttonToggle.Cursor = System.Windows.Forms.Cursors.Hand;
			this.buttonToggle.Location = new System.Drawing.Point(119, 7);
			this.buttonToggle.Name = "buttonToggle";
			this.buttonToggle.Size = new System.Drawing.Size(30, 22);
			this.buttonToggle.TabIndex = 0;
			this.buttonToggle.Click += new System.EventHandler(this.buttonToggle_Click);
			this.buttonLock.Cursor = System.Windows.Forms.Cursors.Hand;
			this.buttonLock.Location = new System.Drawing.Point(157, 7);
			this.buttonLock.Name = "buttonLock";
			this.buttonLock.Size = new System.Drawing.Size(20, 22);
			this.buttonLock.TabIndex = 0;
			this.buttonSetting.Cursor = System.Windows.Forms.Cursors.Hand;
			this.buttonSetting.Location = new System.Drawing.Point(185, 7);
			this.buttonSetting.Name = "buttonSetting";
			this.buttonSetting.Size = new System.Drawing.Size(20, 22);
			this.buttonSetting.TabIndex = 0;
			this.panel1.Controls.Add(this.buttonLock);
			this.panel1.Controls.Add(this.buttonLogin);
			this.panel1.Controls.Add(this.buttonToggle);
			this.panel1.Controls.Add(this.buttonSetting);
			this.panel1.Controls.Add(this.buttonSearch);
			this.panel1.Controls.Add(this.buttonCloud);
			this.panel1.Controls.Add(this.buttonSkin);
			this.panel1.Location = new System.Drawing.Point(88, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(212, 42);
			this.panel1.TabIndex = 1;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.panel1);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "ToolsControl";
			this.Size = new System.Drawing.Size(300, 42);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private System.ComponentModel.IContainer components = null;
		private CToolBarItem buttonLogin;
		private CToolBarItem buttonCloud;
		private CToolBarItem buttonSkin;
		private CToolBarItem buttonSearch;
		private CToolBarItem buttonToggle;
		private CToolBarItem buttonLock;
		private CToolBarItem buttonSetting;
		public System.Windows.Forms.Panel panel1;
	}
}
