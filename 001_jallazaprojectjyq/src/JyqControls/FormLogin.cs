/*
 * Implements the login panel, which signs a user in with a saved account, a typed name and
 * password, or a third-party OAuth flow, and also offers a guest mode. Saved accounts live in
 * `ModelData.appConf.listInfoNoLogin`, kept with the most recent one first. `m_indexOfAutoLanding`
 * points at the entry whose stored access token should be refreshed instead of sending a password.
 * Every successful path ends in `login`, which fetches user info, rewrites the saved list, saves
 * both configs, restarts background work and hides the panel. Third-party login learns the result
 * two ways: a 10-second polling timer and a browser-dialog callback (`CInterWB`).
 */
namespace jallaza.project.jyq.JyqControls
{
    using KnightsWarriorAutoupdater;
    using jallaza.project.jyq;
    using jallaza.project.jyq.JyqControls.window;
    using jallaza.project.jyq.Models;
    using jallaza.project.jyq.Resources;
    using jallaza.project.jyq.Tools;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class FormLogin : CWinBase, IMsgCallBack
    {
        /// <summary>
        /// Overlay for choosing the third-party sign-in, created on first use and reused
        /// afterwards.
        /// </summary>
        private CThirdLoginSel m_cThirdLoginSel;
        private IContainer components;
        private CLabel buttonReg;
        private CLabel buttonLogin;
        private Label label4;
        private CInput tbPwd;
        private Label label3;
        private CInputList tbUserName;
        private Label label2;
        private Label label1;
        /// <summary>
        /// Index into `listInfoNoLogin` of the saved account currently filled into the form, or -1
        /// when the typed credentials match no remembered entry. `button1_Click` and `login` use it
        /// to choose between a token refresh and a password login.
        /// </summary>
        private int m_indexOfAutoLanding;
        private CheckBox checkBox1;
        private CLabel buttonForgetPwd;
        private CLabel buttonQQ;
        private CLabel buttonWx;
        private Label labelError;
        /// <summary>
        /// OAuth provider code: 1 and 2 select the two third-party buttons. It is set before the
        /// selection overlay opens and read by `thirdLogin`, `qqLogin`, `wxLogin` and the polling
        /// timer.
        /// </summary>
        private int m_oauthType;
        private CMyTextBox cMyTextBox1;
        private CLabel cLabelNotShowLogin;
        private Label label5;
        private CheckBox cbRemindPwd;
        /// <summary>
        /// Polling timer for third-party login status. It is created lazily by `initTimer` and
        /// stopped on each tick before the server is queried.
        /// </summary>
        private System.Windows.Forms.Timer m_timer;
        /// <summary>
        /// Temporary client id returned by the server for the current OAuth attempt. It is needed
        /// to poll that attempt's status.
        /// </summary>
        private string m_oauthTmpId;

        /// <summary>
        /// The event wiring here must come after `InitializeComponent`, because the handlers attach
        /// to controls it creates.
        /// </summary>
        public FormLogin()
        {
            this.m_indexOfAutoLanding = -1;
            this.m_oauthType = 1;
            this.Font = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            this.InitializeComponent();
            base.BackColor = Color.White;
            // Makes ticking auto-login also tick remember-password (see
            // `checkBox1_CheckedChanged`).
            this.checkBox1.CheckedChanged += new EventHandler(this.checkBox1_CheckedChanged);
            this.tbUserName.setTip("用户名/手机号/邮箱");
            this.tbUserName.BackgroundImage = Resource1.login_userName;
            this.tbUserName.eventTextChanged += new Action<string>(this.tbUserName_eventTextChanged);
            this.tbPwd.setTip("密码");
            this.tbPwd.BackgroundImage = Resource1.login_pwd;
            this.tbPwd.setPwd(true);
            this.tbPwd.eventTextChanged += new Action<string>(this.tbPwd_eventTextChanged);
            this.buttonLogin.setSelected(0, 12);
            this.buttonReg.setUrl(2);
            this.buttonForgetPwd.setUrl(2);
            this.buttonQQ.BackgroundImage = Resource1.login_qq;
            this.buttonQQ.setVertical();
            this.buttonWx.BackgroundImage = Resource1.login_wx;
            this.buttonWx.setVertical();
            this.cLabelNotShowLogin.BackgroundImage = Resource1.login_notLogin;
            this.cLabelNotShowLogin.setVertical();
            ToolTip toolTip = new ToolTip();
            toolTip.SetToolTip(this.cLabelNotShowLogin, "游客体验模式，内容只保存在本地！");
            ModelData.setting.setBackColor(this);
            // Hooks the base class's show event so the fields can be auto-filled from the last
            // login each time the panel appears.
            this.eventShow += new Action(this.ctr_eventShow);
            base.BackColor = FormSkin.s_colorFixed;
            this.m_bVCenter = true;
            this.tbUserName.eveSel += new Action<string>(this.tbUserName_eveSel);
            this.tbUserName.eveDel += new Action<string>(this.tbUserName_eveDel);
            // Scales every child from its designer pixel layout to the current screen scale. It
            // runs after all controls are configured so their images and sizes are scaled too.
            CWidgetScale.scaleWidget(this, false, 3);
            // Preloads the most recent saved account, if it is valid, into the fields.
            this.init(0);
        }

        /// <summary>
        /// Auto-login only fires when the first (most recent) saved entry is valid and has its
        /// auto-login flag set. The 300 ms one-shot timer defers the network login until the UI
        /// message loop is running, and the timer disposes itself after its single tick.
        /// </summary>
        public void startAutoLanding()
        {
            if ((ModelData.appConf.listInfoNoLogin.Count > 0) && (ModelData.appConf.listInfoNoLogin[0].isValid() && ModelData.appConf.listInfoNoLogin[0].bAutoLanding))
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 300;
                timer.Tick += (s, e1) =>
                {
                    timer.Stop();
                    this.autoLanding();
                    timer.Dispose();
                };
                timer.Start();
            }
        }

        /// <summary>
        /// Fired when a name is picked from the dropdown. It reloads checkboxes and the password
        /// state from the matching saved entry; unknown names are ignored.
        /// </summary>
        public void tbUserName_eveSel(string strData)
        {
            int index = ModelData.appConf.listInfoNoLogin.FindIndex(m => m.userName == strData);
            if (index >= 0)
            {
                this.init(index);
            }
        }

        /// <summary>
        /// Removes a saved account from the dropdown and persists the list immediately.
        /// </summary>
        public void tbUserName_eveDel(string strData)
        {
            int index = ModelData.appConf.listInfoNoLogin.FindIndex(m => m.userName == strData);
            if (index >= 0)
            {
                ModelData.appConf.listInfoNoLogin.RemoveAt(index);
                ModelData.appConf.save();
                // Keeps `m_indexOfAutoLanding` pointing at the same entry after removal. Example:
                // with index 2 selected, deleting entry 0 shifts it to 1; deleting the selected
                // entry itself clears it and the password box.
                if (this.m_indexOfAutoLanding == index)
                {
                    this.m_indexOfAutoLanding = -1;
                    this.tbPwd.Text = string.Empty;
                }
                else if (this.m_indexOfAutoLanding > index)
                {
                    this.m_indexOfAutoLanding--;
                }
                // Rebuilds the dropdown choices and then reloads entry 0, so the form shows the
                // newest remaining account.
                this.init(0);
            }
        }

        /// <summary>
        /// Fills the dropdown with every saved non-empty user name, then restores the entry at
        /// `index` if it is in range and valid. `m_indexOfAutoLanding` changes only when that entry
        /// remembers its password; otherwise it keeps its previous value.
        /// </summary>
        private void init(int index = 0)
        {
            List<string> choices = (from m in ModelData.appConf.listInfoNoLogin
                where string.IsNullOrEmpty(m.userName) == false
                select m).ToList().ConvertAll<string>(m => m.userName);
            this.tbUserName.setData(choices);
            // An out-of-range index, such as 0 on an empty list, leaves the fields as they are.
            if (((index >= 0) && (index < ModelData.appConf.listInfoNoLogin.Count())) && ModelData.appConf.listInfoNoLogin[index].isValid())
            {
                this.checkBox1.Checked = ModelData.appConf.listInfoNoLogin[index].bAutoLanding;
                this.cbRemindPwd.Checked = ModelData.appConf.listInfoNoLogin[index].bRemindPwd;
                this.tbUserName.Text = ModelData.appConf.listInfoNoLogin[index].userName;
                if (ModelData.appConf.listInfoNoLogin[index].bRemindPwd)
                {
                    // When the stored token is still usable, the box gets a fixed non-empty string
                    // instead of the real password, so focus logic treats it as filled. Login then
                    // refreshes the token instead of reading this text. An outdated token leaves
                    // the box empty so the user must type the password.
                    string strT = ((ModelData.appConf.listInfoNoLogin[index].bTokenOutdate == false) && !string.IsNullOrEmpty(ModelData.appConf.listInfoNoLogin[index].userName)) ? "12345678910" : string.Empty;
                    this.initTbPwdText(strT);
                    this.m_indexOfAutoLanding = index;
                }
            }
        }

        /// <summary>
        /// Assumes the list has an entry 0, which `startAutoLanding` checks before calling. It
        /// selects that entry and runs the same path as clicking the login button.
        /// </summary>
        public void autoLanding()
        {
            if (ModelData.appConf.listInfoNoLogin[0].bAutoLanding)
            {
                this.m_indexOfAutoLanding = 0;
                this.checkBox1.Checked = true;
                this.button1_Click(null, null);
            }
        }

        /// <summary>
        /// When shown, moves focus to the first empty field.
        /// </summary>
        public override void ctr_show()
        {
            this.setItemFocus();
        }

        /// <summary>
        /// Adds WS_EX_COMPOSITED (0x2000000) so Windows paints the form and all its children
        /// double-buffered, which reduces flicker while the custom controls redraw.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                createParams.ExStyle |= 0x2000000;
                return createParams;
            }
        }

        /// <summary>
        /// Sets the password text without raising `tbPwd_eventTextChanged`. Otherwise filling the
        /// box from a saved entry would immediately mark that entry's token outdated.
        /// </summary>
        private void initTbPwdText(string strT)
        {
            this.tbPwd.eventTextChanged -= new Action<string>(this.tbPwd_eventTextChanged);
            this.tbPwd.Text = strT;
            this.tbPwd.eventTextChanged += new Action<string>(this.tbPwd_eventTextChanged);
        }

        /// <summary>
        /// Any change the user makes to the password means the typed password should be used. It
        /// flags the selected entry's token outdated and saves, so the next login sends the
        /// password instead of refreshing.
        /// </summary>
        private void tbPwd_eventTextChanged(string strT)
        {
            if ((this.m_indexOfAutoLanding >= 0) && (ModelData.appConf.listInfoNoLogin[this.m_indexOfAutoLanding].bTokenOutdate == false))
            {
                ModelData.appConf.listInfoNoLogin[this.m_indexOfAutoLanding].bTokenOutdate = true;
                ModelData.appConf.save();
            }
        }

        /// <summary>
        /// Runs on every keystroke in the name box and syncs the password box and checkboxes with a
        /// saved entry whose name matches exactly.
        /// </summary>
        private void tbUserName_eventTextChanged(string strT)
        {
            int index = ModelData.appConf.listInfoNoLogin.FindIndex(m => m.userName == this.tbUserName.Text);
            if ((index >= 0) && (string.IsNullOrEmpty(ModelData.appConf.listInfoNoLogin[index].userName) == false))
            {
                CAppConf.CInfoNoLogin login = ModelData.appConf.listInfoNoLogin[index];
                // A matching entry that remembers its password gets the fixed text (when its token
                // is still valid) and its saved checkbox states.
                if (login.bRemindPwd)
                {
                    string strPwd = (login.bTokenOutdate == false) ? "12345678910" : string.Empty;
                    this.initTbPwdText(strPwd);
                    this.m_indexOfAutoLanding = index;
                    this.checkBox1.Checked = login.bAutoLanding;
                    this.cbRemindPwd.Checked = login.bRemindPwd;
                }
                else
                {
                    // A matching entry that does not remember its password starts the user with an
                    // empty password and no selected token.
                    this.m_indexOfAutoLanding = -1;
                    this.tbPwd.Text = string.Empty;
                }
            }
            else
            {
                // With no exact match, everything is reset, so a partly typed name never reuses
                // another account's token.
                this.m_indexOfAutoLanding = -1;
                this.tbPwd.Text = string.Empty;
                this.checkBox1.Checked = false;
                this.cbRemindPwd.Checked = false;
            }
        }

        /// <summary>
        /// Main login handler, also called by Enter and auto-login.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // Unsubscribes itself while the synchronous network calls run, so repeated clicks
            // cannot start a second login. It is re-attached at the end on every path.
            this.buttonLogin.Click -= new EventHandler(this.button1_Click);
            string msg = string.Empty;
            // Refuses to log in an account that is already logged in on this computer.
            if (CAppCopyData.isLoginCurComputer(this.tbUserName.Text, true))
            {
                msg = "此账号已经登录，不能重复登录！";
            } else {
                this.buttonLogin.Text = "登录中•••";
                string strName = this.tbUserName.Text;
                CRetData<CRetLogin> cJson = new CRetData<CRetLogin>();
                bool flag = true;
                // A typed password is sent when no saved entry is selected or its token is
                // outdated. Otherwise the stored token becomes the current access token and is
                // refreshed.
                if ((this.m_indexOfAutoLanding < 0) || ModelData.appConf.listInfoNoLogin[this.m_indexOfAutoLanding].bTokenOutdate)
                {
                    cJson = CServFun.login(strName, this.tbPwd.Text);
                } else {
                    ModelData.appConf.accessToken = ModelData.appConf.listInfoNoLogin[this.m_indexOfAutoLanding].accessTokenS;
                    cJson = CServFun.refreshAccessToken();
                    if (cJson.isLocalErr() == false)
                    {
                        // The server answered but rejected the refresh or returned no token. A
                        // purely local error (for example, no network) skips this branch and still
                        // reaches `login`, which reports it.
                        if ((cJson.isSucc() == false) || string.IsNullOrEmpty(cJson.data.accessToken))
                        {
                            CAppConf.CInfoNoLogin item = ModelData.appConf.listInfoNoLogin[this.m_indexOfAutoLanding];
                            item.bTokenOutdate = true;
                            // Marks the entry outdated and moves it to the front. It also drops
                            // any entries with empty names; an entry with an empty name of its own
                            // is not re-inserted.
                            ModelData.appConf.listInfoNoLogin.RemoveAt(this.m_indexOfAutoLanding);
                            ModelData.appConf.listInfoNoLogin.RemoveAll(m => string.IsNullOrEmpty(m.userName));
                            if (!string.IsNullOrEmpty(item.userName))
                            {
                                ModelData.appConf.listInfoNoLogin.Insert(0, item);
                            }
                            ModelData.appConf.save();
                            this.m_indexOfAutoLanding = -1;
                            this.tbPwd.Text = string.Empty;
                            flag = false;
                            msg = "密码已过期！";
                            this.tbPwd.Text = string.Empty;
                        }
                    }
                }
                // Skipped after an expired token, so only the expiry message is shown.
                if (flag)
                {
                    this.login(cJson, strName);
                }
                this.buttonLogin.Text = "登录";
            }
            // The message box is shown only after the handler is restored, so the button works
            // again once it is dismissed.
            this.buttonLogin.Click += new EventHandler(this.button1_Click);
            if (!string.IsNullOrEmpty(msg))
            {
                FormFactory.showMsg(this, msg);
            }
        }

        /// <summary>
        /// Completes a login from any path. `cJson` is the server's login or refresh result, and
        /// `userName` is empty for third-party logins. Exceptions are logged rather than
        /// propagated, and the button caption is reset either way.
        /// </summary>
        public void login(CRetData<CRetLogin> cJson, string userName = "")
        {
            try
            {
                // Stores the auto-login choice before the outcome is known, so failures record it
                // too.
                ModelData.appConf.bAutoLoginSel = this.checkBox1.Checked;
                if (cJson.isSucc())
                {
                    // Background upload and update work is stopped before the credentials change,
                    // and updates are restarted only after the new user's data is initialised.
                    CTreadUpLoad.stop();
                    CTreadUpdate.stop();
                    ModelData.appConf.userKey = cJson.data.userKey;
                    ModelData.appConf.accessToken = cJson.data.accessToken;
                    ModelData.appConf.bLogin = true;
                    ModelData.appConf.lastLoginName = userName;
                    // A login only counts once user info is also fetched. If that fetch fails, the
                    // app config is cleared.
                    CRetData<CRetUserInfo> retUserInfo = CServFun.getUserInfo();
                    if (retUserInfo.isSucc())
                    {
                        FormFactory.s_showLogin = false;
                        FormFactory.getMainForm().mainEditor.Enabled = true;
                        ModelData.userConf = CUserConf.readFromFile();
                        ModelData.userConf.bAutoLanding = this.checkBox1.Checked;
                        ModelData.userConf.cRetUserInfo = retUserInfo.data;
                        ModelData.userConf.dtLastLanding = DateTime.Now;
                        ModelData.userConf.appId = ModelData.s_appId;
                        CAppConf.CInfoNoLogin item = new CAppConf.CInfoNoLogin();
                        // Moves the account's saved entry to the front, or creates a new one.
                        // Third-party logins pass an empty name, so they share a single empty-name
                        // entry.
                        int index = ModelData.appConf.listInfoNoLogin.FindIndex(m => m.userName == userName);
                        if (index >= 0)
                        {
                            item = ModelData.appConf.listInfoNoLogin[index];
                            ModelData.appConf.listInfoNoLogin.RemoveAt(index);
                            // Runs only when an existing entry was found. For an empty name it
                            // removes any other empty-name entries so just the re-inserted one
                            // remains.
                            ModelData.appConf.listInfoNoLogin.RemoveAll(m => string.IsNullOrEmpty(m.userName));
                        }
                        // The entry is inserted before its fields are set; this works because it
                        // is the same object, and the form now points at it as entry 0.
                        this.m_indexOfAutoLanding = 0;
                        ModelData.appConf.listInfoNoLogin.Insert(0, item);
                        item.bTokenOutdate = false;
                        item.bRemindPwd = this.cbRemindPwd.Checked;
                        item.bAutoLanding = this.checkBox1.Checked;
                        item.userId = ModelData.userConf.cRetUserInfo.userId;
                        item.userName = userName;
                        // The access token is kept on disk only when the user asked to remember
                        // the password or to log in automatically; otherwise the stored token is
                        // blanked.
                        if (item.bRemindPwd || item.bAutoLanding)
                        {
                            item.accessTokenS = cJson.data.accessToken;
                        } else {
                            item.accessTokenS = string.Empty;
                        }
                        // Rebuilds the dropdown before saving, so the name list reflects the moved
                        // entry.
                        this.init(0);
                        ModelData.appConf.save();
                        ModelData.userConf.save();
                        FormFactory.getMainForm().setNotifyIconText();
                        FormIsUpDefault.checkIfUpdefault();
                        ModelData.initData();
                        CTreadUpdate.start();
                        FormFactory.updateInterface();
                        this.Hide();
                        FormFactory.getMainForm().toolsCtr.setUpDownloadOnce();
                        ModelData.appConf.bNotLoginClick = false;
                    }
                    else
                    {
                        // When the server demands a forced update, no user-info error is shown.
                        if (retUserInfo.forceUpdateVer() == false)
                        {
                            FormFactory.showMsg(this, "获取用户信息失败：" + retUserInfo.msg);
                        }
                        ModelData.appConf.clear();
                    }
                }
                else
                {
                    // For a server-side rejection while a saved entry was in use, that entry is
                    // marked outdated and moved to the front. `m_indexOfAutoLanding` follows it,
                    // or becomes -1 if the entry had no name.
                    if ((cJson.isLocalErr() == false) && (this.m_indexOfAutoLanding >= 0))
                    {
                        CAppConf.CInfoNoLogin item = ModelData.appConf.listInfoNoLogin[this.m_indexOfAutoLanding];
                        item.bTokenOutdate = true;
                        ModelData.appConf.listInfoNoLogin.RemoveAt(this.m_indexOfAutoLanding);
                        ModelData.appConf.listInfoNoLogin.RemoveAll(m => string.IsNullOrEmpty(m.userName));
                        if (!string.IsNullOrEmpty(item.userName))
                        {
                            ModelData.appConf.listInfoNoLogin.Insert(0, item);
                            this.m_indexOfAutoLanding = 0;
                        } else {
                            this.m_indexOfAutoLanding = -1;
                        }
                        this.tbPwd.Text = string.Empty;
                    }
                    // A forced-update answer launches the updater instead of showing an error, and
                    // leaves the config uncleared.
                    if (cJson.forceUpdateVer())
                    {
                        showForceUpdate();
                    }
                    else
                    {
                        string msg = cJson.msg;
                        // Local (connection) errors get a message with a help callback that opens
                        // a web page.
                        if (cJson.isLocalErr())
                        {
                            FormFactory.showMsg(this, msg, showSocketHelp, FormTips.eTipsIcon.INTERR);
                        }
                        else
                        {
                            FormFactory.showMsg(this, msg);
                        }
                        ModelData.appConf.clear();
                        ModelData.appConf.save();
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Error("login", exception.Message + "        " + exception.StackTrace);
            }
            this.buttonLogin.Text = "登录";
        }

        public void showSocketHelp()
        {
            Process.Start("https://www.memo-app.example/news-1584.html");
        }

        /// <summary>
        /// Builds the auto-updater and fetches its server config. The response is passed on only if
        /// it starts with an XML declaration, so an error page or a null response is ignored.
        /// </summary>
        public static void showForceUpdate()
        {
            AutoUpdater autoUpdater = new AutoUpdater(CWidgetScale.getPosUpdate(), CWidgetScale.getScreenScale(), true);
            string res = CHttp.HttpPostNoSecret(autoUpdater.config.ServerUrl, string.Empty, 15, "Get", 0);
            if ((res != null) && res.Trim().StartsWith("<?xml", StringComparison.Ordinal))
            {
                autoUpdater.Update(res);
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            Process.Start("https://web.memo-app.example/register");
        }

        private void button3_Click(object sender, EventArgs e)
        {
            Process.Start("https://web.memo-app.example/searchPwd/step1");
        }

        /// <summary>
        /// Selects provider 1 and shows the selection overlay; `thirdLogin` performs the actual
        /// login once the overlay confirms.
        /// </summary>
        private void buttonQQ_Click(object sender, EventArgs e)
        {
            this.m_oauthType = 1;
            showThirdLoginSel();
        }

        private void buttonWx_Click(object sender, EventArgs e)
        {
            this.m_oauthType = 2;
            showThirdLoginSel();
        }

        /// <summary>
        /// Recentres the overlay on every call, so it stays centred even if the panel was resized
        /// since it was created.
        /// </summary>
        private void showThirdLoginSel()
        {
            if (m_cThirdLoginSel == null)
            {
                m_cThirdLoginSel = new CThirdLoginSel();
                this.Controls.Add(m_cThirdLoginSel);
                m_cThirdLoginSel.BringToFront();
            }
            m_cThirdLoginSel.Location = new Point((this.Width - m_cThirdLoginSel.Width) / 2, (this.Height - m_cThirdLoginSel.Height) / 2);
            m_cThirdLoginSel.Show();
        }

        public void setAutoLogin(bool bAuto)
        {
            this.checkBox1.Checked = bAuto;
        }

        /// <summary>
        /// Hides the overlay and starts the flow for the selected provider; any other provider code
        /// does nothing.
        /// </summary>
        public void thirdLogin()
        {
            this.m_cThirdLoginSel.Hide();
            switch (this.m_oauthType)
            {
                case 1:
                    this.qqLogin();
                    break;

                case 2:
                    this.wxLogin();
                    break;
            }
        }

        /// <summary>
        /// Asks the server for a temporary client id, then opens the provider's page in a browser
        /// dialog with `CInterWB` as its callback. A forced-update answer returns silently, and an
        /// empty id shows a connection failure.
        /// </summary>
        public void qqLogin()
        {
            CRetData<string> cJson = CServFun.getServTmpId(this.m_oauthType);
            if (cJson.forceUpdateVer())
            {
                return;
            }
            if (cJson.isSucc())
            {
                this.m_oauthTmpId = cJson.data;
                if (!string.IsNullOrEmpty(this.m_oauthTmpId))
                {
                    FormLogin.CInterWB callBack = new FormLogin.CInterWB(this,this.m_oauthType, this.m_oauthTmpId);
                    // The polling timer is started before the dialog opens, so status is checked
                    // even if the dialog never reports back.
                    this.initTimer();
                    FormFactory.showWebBrowserDialog("https://web.memo-app.example/oauth/jump?oauthType=" + CServFun.getOauthName(this.m_oauthType) + "&from=pc&type=login&clientId=" + this.m_oauthTmpId, callBack);
                    return;
                }
                FormFactory.showMsg(this, "连接服务器失败！");
            } else {
                FormFactory.showMsg(this, cJson.msg);
            }
        }

        /// <summary>
        /// Same flow as `qqLogin`, but with the provider name fixed in the URL instead of taken
        /// from `CServFun.getOauthName`.
        /// </summary>
        private void wxLogin()
        {
            CRetData<string> cJson = CServFun.getServTmpId(this.m_oauthType);
            if (cJson.forceUpdateVer())
            {
                return;
            }
            if (cJson.isSucc())
            {
                this.m_oauthTmpId = cJson.data;
                if (!string.IsNullOrEmpty(this.m_oauthTmpId))
                {
                    FormLogin.CInterWB callBack = new FormLogin.CInterWB(this, this.m_oauthType, this.m_oauthTmpId);
                    this.initTimer();
                    FormFactory.showWebBrowserDialog("https://web.memo-app.example/oauth/jump?oauthType=wx&from=pc&type=login&clientId=" + this.m_oauthTmpId, callBack);
                }
                else
                {
                    FormFactory.showMsg(this, "连接服务器失败！");
                }
            }
            else
            {
                FormFactory.showMsg(this, cJson.msg);
            }
        }

        /// <summary>
        /// Guest mode: records when it was chosen, clears the user id and persists that before
        /// hiding.
        /// </summary>
        private void cLabelNotShowLogin_Click(object sender, EventArgs e)
        {
            ModelData.appConf.dtNotLoginClick = DateTime.Now;
            ModelData.appConf.bNotLoginClick = true;
            ModelData.appConf.userId = string.Empty;
            ModelData.appConf.save();
            this.Hide();
            // Reloads the application so it restarts in guest mode.
            ToolsControl.reloadApp();
        }

        /// <summary>
        /// Only when `ModelData.m_bLoginAutoFill` is set: fills in the last login name and, if
        /// there was one, the password decrypted from the user config.
        /// </summary>
        private void ctr_eventShow()
        {
            if (ModelData.m_bLoginAutoFill)
            {
                this.tbUserName.setText(ModelData.appConf.lastLoginName);
                if (!string.IsNullOrEmpty(ModelData.appConf.lastLoginName))
                {
                    this.tbPwd.setText(CSecret.pwdDecrypt(ModelData.userConf.strPwd));
                }
            }
        }

        /// <summary>
        /// Enter first moves focus to the first empty field and logs in only when both are filled.
        /// Returning false after Enter keeps the base class from processing the key further.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                if (!this.setItemFocus())
                {
                    this.button1_Click(null, null);
                }
                return false;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Returns true when it moved focus to an empty field, and false when both fields have
        /// text.
        /// </summary>
        private bool setItemFocus()
        {
            bool flag = true;
            if (string.IsNullOrEmpty(this.tbUserName.Text))
            {
                this.tbUserName.Focus();
            } else if (string.IsNullOrEmpty(this.tbPwd.Text))
            {
                this.tbPwd.Focus();
            } else {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Called after a message box is confirmed. If only the password is missing, focus returns
        /// to it.
        /// </summary>
        public void msgSureCallBack(string val)
        {
            if (!string.IsNullOrEmpty(this.tbUserName.Text) && string.IsNullOrEmpty(this.tbPwd.Text))
            {
                this.tbPwd.Focus();
            }
        }

        /// <summary>
        /// Creates the timer once (10 s interval, one handler) and then just restarts it, so
        /// repeated third-party attempts never stack extra handlers.
        /// </summary>
        private void initTimer()
        {
            if (m_timer == null)
            {
                m_timer = new System.Windows.Forms.Timer();
                m_timer.Interval = 10000;
                m_timer.Tick += new EventHandler(cbQueryThirdLogin);
            }
            m_timer.Start();
        }

        /// <summary>
        /// Each tick stops the timer first, so the blocking status query cannot overlap the next
        /// tick.
        /// </summary>
        private void cbQueryThirdLogin(object sender, EventArgs e)
        {
            m_timer.Stop();
            // Polling only happens while the panel is visible. If it is hidden, the timer stays
            // stopped until `initTimer` runs again.
            if (this.Visible)
            {
                CRetData<CRetThdLoginStatus> retThdLoingStatus = CServFun.getThirdLoginStatus(m_oauthType, m_oauthTmpId, true);
                if (retThdLoingStatus.isSucc() && retThdLoingStatus.data.isSucc())
                {
                    CRetData<CRetLogin> cJson = CServFun.loginThird(m_oauthType, retThdLoingStatus.data.openId);
                    this.login(cJson);
                } else
                {
                    // The login is not confirmed yet, so the timer is re-armed for another 10 s.
                    m_timer.Start();
                }
            }
        }

        /// <summary>
        /// Auto-login requires a stored token, which `login` keeps only when remember-password or
        /// auto-login is set, so checking auto-login also checks remember-password. Unchecking it
        /// leaves remember-password alone.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBox1.Checked)
            {
                this.cbRemindPwd.Checked = true;
            }
        }

        /// <summary>
        /// Draws a dashed separator (3 px dash, 2 px gap) across the panel at scaled y 250, just
        /// above the third-party buttons at designer y 270.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // Packed ARGB value for the separator colour.
            Color color = Color.FromArgb(-6448742);
            Pen pen = new Pen(color, 1f);
            pen.DashStyle = DashStyle.Custom;
            pen.DashPattern = new float[] { 3f, 2f };
            g.DrawLine(pen, CWidgetScale.getScale(38), CWidgetScale.getScale(250), CWidgetScale.getScale(272), CWidgetScale.getScale(250));
            pen.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out controls in unscaled designer pixels on a 300×320 panel; the constructor
        /// rescales them afterwards with `CWidgetScale`.
        /// </summary>
        private void InitializeComponent()
        {
            labelError = new Label();
            checkBox1 = new CheckBox();
            buttonWx = new CLabel();
            buttonForgetPwd = new CLabel();
            buttonQQ = new CLabel();
            buttonReg = new CLabel();
            buttonLogin = new CLabel();
            label4 = new Label();
            tbPwd = new CInput();
            label3 = new Label();
            tbUserName = new CInputList();
            label2 = new Label();
            label1 = new Label();
            cMyTextBox1 = new CMyTextBox();
            cLabelNotShowLogin = new CLabel();
            label5 = new Label();
            cbRemindPwd = new CheckBox();
            m_panelContainer.SuspendLayout();
            this.SuspendLayout();
            //
            // labelError
            //
            this.labelError.AutoSize = true;
            this.labelError.Location = new System.Drawing.Point(152, 140);
            this.labelError.Name = "labelError";
            this.labelError.Size = new System.Drawing.Size(0, 12);
            this.labelError.TabIndex = 17;
            //
            // checkBox1
            //
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(177, 140);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(72, 16);
            this.checkBox1.TabIndex = 16;
            this.checkBox1.Text = "自动登录";
            this.checkBox1.UseVisualStyleBackColor = true;
            //
            // buttonWx
            //
            this.buttonWx.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonWx.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonWx.Location = new System.Drawing.Point(120, 270);
            this.buttonWx.Name = "buttonWx";
            this.buttonWx.Size = new System.Drawing.Size(75, 23);
            this.buttonWx.TabIndex = 14;
            this.buttonWx.Text = "微信登录";
            this.buttonWx.Click += new System.EventHandler(this.buttonWx_Click);
            //
            // buttonForgetPwd
            //
            this.buttonForgetPwd.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonForgetPwd.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonForgetPwd.Location = new System.Drawing.Point(204, 201);
            this.buttonForgetPwd.Name = "buttonForgetPwd";
            this.buttonForgetPwd.Size = new System.Drawing.Size(75, 23);
            this.buttonForgetPwd.TabIndex = 14;
            this.buttonForgetPwd.Text = "忘记密码";
            this.buttonForgetPwd.Click += new System.EventHandler(this.button3_Click);
            //
            // buttonQQ
            //
            this.buttonQQ.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonQQ.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonQQ.Location = new System.Drawing.Point(55, 270);
            this.buttonQQ.Name = "buttonQQ";
            this.buttonQQ.Size = new System.Drawing.Size(79, 23);
            this.buttonQQ.TabIndex = 14;
            this.buttonQQ.Text = "QQ登录";
            this.buttonQQ.Click += new System.EventHandler(this.buttonQQ_Click);
            //
            // buttonReg
            //
            this.buttonReg.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonReg.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonReg.Location = new System.Drawing.Point(35, 201);
            this.buttonReg.Name = "buttonReg";
            this.buttonReg.Size = new System.Drawing.Size(75, 23);
            this.buttonReg.TabIndex = 14;
            this.buttonReg.Text = "注册账号";
            this.buttonReg.Click += new System.EventHandler(this.button2_Click);
            //
            // buttonLogin
            //
            this.buttonLogin.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonLogin.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonLogin.Font = new System.Drawing.Font("宋体", 15f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, (byte)134);
            this.buttonLogin.Location = new System.Drawing.Point(39, 162);
            this.buttonLogin.Name = "buttonLogin";
            this.buttonLogin.Size = new System.Drawing.Size(237, 32);
            this.buttonLogin.TabIndex = 15;
            this.buttonLogin.Text = "登录";
            this.buttonLogin.Click += new System.EventHandler(this.button1_Click);
            //
            // label4
            //
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(177, 131);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(0, 12);
            this.label4.TabIndex = 12;
            //
            // tbPwd
            //
            this.tbPwd.Location = new System.Drawing.Point(39, 96);
            this.tbPwd.Multiline = false;
            this.tbPwd.Name = "tbPwd";
            this.tbPwd.Size = new System.Drawing.Size(237, 28);
            this.tbPwd.TabIndex = 11;
            //
            // label3
            //
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(33, 94);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(0, 12);
            this.label3.TabIndex = 10;
            //
            // tbUserName
            //
            this.tbUserName.Location = new System.Drawing.Point(39, 54);
            this.tbUserName.Multiline = false;
            this.tbUserName.Name = "tbUserName";
            this.tbUserName.Size = new System.Drawing.Size(237, 28);
            this.tbUserName.TabIndex = 9;
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(33, 59);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(0, 12);
            this.label2.TabIndex = 7;
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial Narrow", 17f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, (byte)134);
            this.label1.Location = new System.Drawing.Point(90, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(134, 17);
            this.label1.TabIndex = 8;
            this.label1.Text = "登录敬业签会员";
            //
            // cMyTextBox1
            //
            this.cMyTextBox1.ImeMode = System.Windows.Forms.ImeMode.On;
            this.cMyTextBox1.Location = new System.Drawing.Point(0, 0);
            this.cMyTextBox1.Name = "cMyTextBox1";
            this.cMyTextBox1.Size = new System.Drawing.Size(150, 106);
            this.cMyTextBox1.TabIndex = 18;
            this.cMyTextBox1.Visible = false;
            //
            // cLabelNotShowLogin
            //
            this.cLabelNotShowLogin.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cLabelNotShowLogin.DialogResult = System.Windows.Forms.DialogResult.None;
            this.cLabelNotShowLogin.Location = new System.Drawing.Point(185, 270);
            this.cLabelNotShowLogin.Name = "cLabelNotShowLogin";
            this.cLabelNotShowLogin.Size = new System.Drawing.Size(75, 23);
            this.cLabelNotShowLogin.TabIndex = 14;
            this.cLabelNotShowLogin.Text = "免登录";
            this.cLabelNotShowLogin.Click += new System.EventHandler(this.cLabelNotShowLogin_Click);
            //
            // label5
            //
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(31, 131);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(0, 12);
            this.label5.TabIndex = 12;
            //
            // cbRemindPwd
            //
            this.cbRemindPwd.AutoSize = true;
            this.cbRemindPwd.Location = new System.Drawing.Point(39, 140);
            this.cbRemindPwd.Name = "cbRemindPwd";
            this.cbRemindPwd.Size = new System.Drawing.Size(72, 16);
            this.cbRemindPwd.TabIndex = 16;
            this.cbRemindPwd.Text = "记住密码";
            this.cbRemindPwd.UseVisualStyleBackColor = true;
            //
            // FormLogin
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.cMyTextBox1);
            this.Controls.Add(this.labelError);
            this.Controls.Add(this.cbRemindPwd);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.buttonWx);
            this.Controls.Add(this.buttonForgetPwd);
            this.Controls.Add(this.buttonQQ);
            this.Controls.Add(this.cLabelNotShowLogin);
            this.Controls.Add(this.buttonReg);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.buttonLogin);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.tbPwd);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.tbUserName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Margin = new Padding(0);
            this.Name = "FormLogin";
            this.Size = new Size(300, 320);
            m_panelContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// COM-visible, so the web-browser dialog can call it back when the OAuth page finishes. It
        /// captures the provider and temporary id of the attempt that opened the dialog.
        /// </summary>
        [ComVisible(true)]
        public class CInterWB : JyqControls.IWebCallback
        {
            private FormLogin m_form;
            private int m_oauthType;
            private string m_oauthTmpId;

            public CInterWB(FormLogin form, int oauthType, string oauthTmpId)
            {
                this.m_form = form;
                this.m_oauthType = oauthType;
                this.m_oauthTmpId = oauthTmpId;
            }

            /// <summary>
            /// Checks the login status once when the browser dialog finishes. If the status is not
            /// yet successful it does nothing and leaves the dialog open, and the form's polling
            /// timer keeps trying.
            /// </summary>
            public void doFinish()
            {
                CRetData<CRetThdLoginStatus> retThdLoingStatus = CServFun.getThirdLoginStatus(this.m_oauthType, this.m_oauthTmpId, true);
                if (retThdLoingStatus.isSucc() && retThdLoingStatus.data.isSucc())
                {
                    // The dialog is closed before logging in, so `login` can hide the panel and
                    // update the main form without the dialog still in front.
                    FormFactory.s_WebBrowserDialog.Hide();
                    FormFactory.s_WebBrowserDialog.Close();
                    CRetData<CRetLogin> cJson = CServFun.loginThird(this.m_oauthType, retThdLoingStatus.data.openId);
                    this.m_form.login(cJson, "");
                }
            }
        }
    }
}
