/*
 * Checks client calls to the test server for third-party login, forced update and the system
 * notice. Third-party login runs as the client would drive it: a temporary id, a status poll, the
 * sign-in page's confirm form posted with a WebClient, another poll, then login with the returned
 * openId. The update and notice tests set server data first and then check which windows are open.
 */
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.JyqControls.window;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace jallaza.project.jyq.Tests
{
    public class ThirdPartyTests : IDisposable
    {
        TestApp m_app = new TestApp();
        ServerFixture m_fx = new ServerFixture();

        public void Dispose()
        {
            // The update test sets JYQ_SERVER, and clearing it here keeps it out of later tests.
            Environment.SetEnvironmentVariable("JYQ_SERVER", null);
            m_fx.Dispose();
            m_app.Dispose();
        }

        static string allText(Control c)
        {
            // Collects the text of a control and of all its children recursively, so text nested
            // anywhere in a window can be searched.
            return c.Text + string.Concat(c.Controls.Cast<Control>().Select(allText));
        }

        [Fact]
        public void ThirdPartyLoginCompletesAfterTheSignInPagesConfirmStep()
        {
            CRetData<string> tmp = CServFun.getServTmpId(2);
            Assert.True(tmp.isSucc());
            // Before the confirm step, the poll reports the login as not done.
            Assert.False(CServFun.getThirdLoginStatus(2, tmp.data, true).data.isSucc());

            using (WebClient wc = new WebClient())
            {
                wc.Encoding = Encoding.UTF8;
                // Posts the confirm form as the sign-in page would, with the temporary id as
                // clientId, and the reply page contains doFinish.
                byte[] page = wc.UploadValues(CHttp.s_Server + "oauth/confirm", new NameValueCollection { { "clientId", tmp.data }, { "userName", "alice" }, { "pwd", "secret1" } });
                Assert.Contains("doFinish", Encoding.UTF8.GetString(page));
            }
            CRetData<CRetThdLoginStatus> status = CServFun.getThirdLoginStatus(2, tmp.data, true);
            Assert.True(status.isSucc() && status.data.isSucc());
            CRetData<CRetLogin> login = CServFun.loginThird(2, status.data.openId);
            Assert.True(login.isSucc());
            Assert.Equal(m_fx.server.data.accounts["alice"].userKey, login.data.userKey);
        }

        [Fact]
        public void AnOldClientIsForcedToUpdateAndTheUpdaterShowsTheList()
        {
            // A minimum client version above the running one makes login demand an update.
            // JYQ_SERVER then points the updater at the test server.
            m_fx.server.data.minClientVersion = "999.0";
            m_fx.server.data.updateFiles.Add(new SyncServer.UpdateFile { path = "jallaza.project.jyq.exe", lastver = "999.0.0.1", size = 1024 });
            Assert.True(CServFun.login("alice", "secret1").forceUpdateVer());

            Environment.SetEnvironmentVariable("JYQ_SERVER", CHttp.s_Server);
            FormLogin.showForceUpdate();
            Assert.Single(Application.OpenForms.Cast<Form>(), f => f.Name == "AutoUpdater");
        }

        [Fact]
        public void TheSystemNoticeIsShownOnce()
        {
            m_fx.server.data.notice = new SyncServer.Notice { id = "n1", content = "今晚停机维护" };
            CServFun.getSysNotice();
            Assert.Contains("今晚停机维护", allText(Application.OpenForms.OfType<FormTips>().Single()));
            // The shown notice's id is saved in the app config, so a second fetch opens no window.
            Assert.Equal("n1", CAppConf.readFromFile().noticeId);
            Application.OpenForms.OfType<FormTips>().Single().Close();

            CServFun.getSysNotice();
            Assert.Empty(Application.OpenForms.OfType<FormTips>());
        }
    }
}
