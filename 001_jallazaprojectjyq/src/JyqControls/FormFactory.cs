/*
 * A static registry holds the main window and one field per panel. It shows panels over the main
 * window's center panel one at a time and opens tip boxes and the third-party login browser
 * window. The constructor must run with the main window before any member that uses s_mainForm.
 * showForm creates a panel on first use or after disposal, hides the previous one, places it, runs
 * the CWinBase show hooks, and then keeps the lock and login panels on top. s_curShow tracks the
 * shown panel, and a VisibleChanged handler clears it when that panel hides itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using jallaza.project.jyq.JyqControls.window;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 窗口登记处：主窗体、各个面板（显示在编辑区上面，同时只显示一个）和提示框
    /// </summary>
    public class FormFactory
    {
        private static FormFactory s_formFactory;
        private static MainForm s_mainForm;

        public static CMsg s_CMsg;
        public static CFormDialog<FormAddTimer> s_FormAddTimer;
        public static FormLock s_FormLock;
        public static FormLogDateLine s_FormLogDateLine;
        public static FormLogin s_FormLogin;
        public static FormSetting s_FormSetting;
        public static FormSkin s_FormSkin;
        public static FormUserinfo s_FormUserinfo;
        public static FormSearch s_FormSearch;
        public static FormTagColors s_FormTagColors;
        public static Form s_WebBrowserDialog;
        // 当前显示的面板
        public static Control s_curShow;
        // 显示登录面板（没有登录也没有选择免登录）
        public static bool s_showLogin = false;

        public FormFactory(MainForm mainForm)
        {
            s_formFactory = this;
            s_mainForm = mainForm;
        }

        public static FormFactory getFormFactory()
        {
            return s_formFactory;
        }

        public static MainForm getMainForm()
        {
            return s_mainForm;
        }

        /// <summary>
        /// 在编辑区上面显示面板（没有时创建），隐藏之前显示的面板
        /// </summary>
        public static void showForm<T>(ref T form) where T : Control, new()
        {
            // The ref lets the caller's static field, such as s_FormSkin, receive the new
            // instance, and a disposed panel is replaced the same way. The handler is attached
            // only at creation, so each instance gets it once.
            if (form == null || form.IsDisposed)
            {
                form = new T();
                form.VisibleChanged += form_VisibleChanged;
            }
            // The previous panel is hidden unless it is this one or the lock panel, so the lock
            // panel stays visible and is brought back to front below.
            if (s_curShow != null && s_curShow != form && s_curShow.Visible && s_curShow != s_FormLock)
            {
                s_curShow.Hide();
            }
            Control parent = s_mainForm.panelCenter;
            // The panel is added only when it is not already a child of the center panel.
            if (form.Parent != parent)
            {
                parent.Controls.Add(form);
            }
            // Must be set before placeCurForm, which positions whatever s_curShow holds.
            s_curShow = form;
            placeCurForm();
            form.Show();
            form.BringToFront();
            CWinBase winBase = form as CWinBase;
            if (winBase != null)
            {
                // onShow runs after Show and BringToFront, so subclasses can set focus on a
                // control that is already visible.
                winBase.onShow();
            }
            // 锁屏和登录面板总在最上面
            if (s_FormLogin != null && s_FormLogin.Visible && s_FormLogin != (Control)form)
            {
                s_FormLogin.BringToFront();
            }
            if (s_FormLock != null && s_FormLock.Visible && s_FormLock != (Control)form)
            {
                s_FormLock.BringToFront();
            }
        }

        private static void form_VisibleChanged(object sender, EventArgs e)
        {
            Control form = (Control)sender;
            // Only the current panel clears s_curShow; hiding an older panel leaves it unchanged.
            if (!form.Visible && s_curShow == form)
            {
                s_curShow = null;
                s_mainForm.setCanOutScreen(true);
            }
        }

        /// <summary>
        /// 面板水平居中；m_bVCenter 的面板垂直居中，其余靠上。编辑区大小改变时再调用
        /// </summary>
        public static void placeCurForm()
        {
            if (s_curShow == null || s_curShow.Parent == null)
            {
                return;
            }
            Control parent = s_curShow.Parent;
            CWinBase winBase = s_curShow as CWinBase;
            // With a parent of 800x600 and a 300x400 panel with m_bVCenter, the location is
            // (250,100); a panel larger than the parent is pinned at 0 instead of a negative
            // offset.
            int y = (winBase != null && winBase.m_bVCenter) ? Math.Max(0, (parent.Height - s_curShow.Height) / 2) : 0;
            s_curShow.Location = new Point(Math.Max(0, (parent.Width - s_curShow.Width) / 2), y);
        }

        /// <summary>
        /// 隐藏当前面板；锁屏面板和必须登录时的登录面板不隐藏
        /// </summary>
        public static void hideCurForm()
        {
            // Nothing is hidden when there is no current panel, when the lock panel is current, or
            // when login is required and the login panel is current.
            if (s_curShow == null || s_curShow == s_FormLock || (s_showLogin && s_curShow == s_FormLogin))
            {
                return;
            }
            s_curShow.Hide();
            s_curShow = null;
        }

        public static void showMsg(Control parent, string msg, Action callBack = null, int type = 0, bool bModal = true)
        {
            // The int type is cast straight to the icon enum, and bModal chooses modal display;
            // the enum overload below always shows modally.
            new FormTips(parent, msg, callBack, (FormTips.eTipsIcon)type).showIn(bModal);
        }
        public static void showMsg(Control parent, string msg, Action callBack, FormTips.eTipsIcon icon)
        {
            new FormTips(parent, msg, callBack, icon).showIn(true);
        }

        public static void showWebBrowserDialog(string url, IWebCallback callback)
        {
            // 服务器指向本机时（JYQ_SERVER），网页也由它提供
            Uri server = new Uri(Tools.CHttp.s_Server);
            if (server.IsLoopback)
            {
                // Scheme, host and port come from the server address, and only the path and query
                // come from the given url.
                url = new Uri(server, new Uri(url).PathAndQuery).ToString();
            }
            Form dlg = new Form();
            dlg.Text = "第三方登录";
            dlg.StartPosition = FormStartPosition.CenterScreen;
            dlg.ShowInTaskbar = false;
            dlg.ClientSize = new Size(CWidgetScale.getScale(520), CWidgetScale.getScale(420));
            // 网页控件不能显示页面时，可在系统浏览器中授权，再点“已完成授权”
            Panel bottom = new Panel();
            bottom.Dock = DockStyle.Bottom;
            bottom.Height = CWidgetScale.getScale(56);
            LinkLabel link = new LinkLabel();
            link.Text = "在浏览器中打开授权页面：" + url;
            link.UseMnemonic = false;
            link.Bounds = new Rectangle(CWidgetScale.getScale(10), CWidgetScale.getScale(6), dlg.ClientSize.Width - CWidgetScale.getScale(130), CWidgetScale.getScale(46));
            // Opens the url with the system's default handler.
            link.LinkClicked += (s, e) => System.Diagnostics.Process.Start(url);
            Button done = new Button();
            done.Text = "已完成授权";
            done.Size = new Size(CWidgetScale.getScale(100), CWidgetScale.getScale(28));
            done.Location = new Point(dlg.ClientSize.Width - done.Width - CWidgetScale.getScale(10), CWidgetScale.getScale(14));
            // Lets the user signal completion by hand, which hands control to the callback's
            // doFinish.
            done.Click += (s, e) => callback.doFinish();
            bottom.Controls.Add(link);
            bottom.Controls.Add(done);
            dlg.Controls.Add(bottom);
            // Any exception from creating or navigating the browser is only logged, and the dialog
            // still opens with the link and the button.
            try
            {
                WebBrowser wb = new WebBrowser();
                wb.Dock = DockStyle.Fill;
                wb.ScriptErrorsSuppressed = true;
                // Page script can reach the callback through window.external.
                wb.ObjectForScripting = callback;
                dlg.Controls.Add(wb);
                // Docking lays out controls from the back of the z-order, so bringing the browser
                // to the front lets it fill what the bottom bar leaves.
                wb.BringToFront();
                wb.Navigate(url);
            }
            catch (Exception e)
            {
                Tools.Log.Debug("showWebBrowserDialog", e.Message);
            }
            // 登录面板隐藏（轮询登录成功）时关闭
            if (s_FormLogin != null)
            {
                // Captured in a local so the handler and its removal refer to the same login panel
                // even if the static field changes later.
                FormLogin formLogin = s_FormLogin;
                EventHandler onHide = (s, e) => { if (!formLogin.Visible && !dlg.IsDisposed) dlg.Close(); };
                formLogin.VisibleChanged += onHide;
                // Unsubscribed when the dialog closes, so the login panel keeps no handler for a
                // closed dialog.
                dlg.FormClosed += (s, e) => formLogin.VisibleChanged -= onHide;
            }
            // Each call replaces the dialog stored in the static field.
            s_WebBrowserDialog = dlg;
            dlg.Show(s_mainForm);
        }

        /// <summary>
        /// 登录、免登录或重新加载数据后刷新整个窗口
        /// </summary>
        public static void updateInterface()
        {
            if (s_mainForm != null)
            {
                // Does nothing until the constructor has set the main window.
                s_mainForm.updateInterface();
            }
        }
    }
}
