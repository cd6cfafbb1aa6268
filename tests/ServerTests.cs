/*
 * ServerFixture runs SyncServer.Server in process on a loopback port, with one account, alice. It
 * points the client at that server with a data folder of its own under XDG_CONFIG_HOME and new
 * appConf and userConf objects. Dispose puts back the values captured when the fixture was built.
 * ServerTests creates a TestApp and then a fixture for each test and disposes them in reverse
 * order. The tests cover login and token refresh, the 411 code when the account logs in elsewhere,
 * and saved accounts and guest mode across a restart. They also cover the check for a copy already
 * logged in, the choice of encryption key, and the reading of server replies.
 */
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace jallaza.project.jyq.Tests
{
    /// <summary>
    /// Starts the stand-in server in-process on a free loopback port, with an empty data folder for
    /// the client (XDG_CONFIG_HOME) and a fresh client state pointed at the server.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public SyncServer.Server server;
        public string dir;
        /// <summary>
        /// These fields capture the environment and global state as the fixture is created, before
        /// the constructor changes them, so Dispose can restore them.
        /// </summary>
        string m_configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        string m_server = CHttp.s_Server;
        CAppConf m_appConf = ModelData.appConf;
        CUserConf m_userConf = ModelData.userConf;

        public ServerFixture()
        {
            dir = Path.Combine(Path.GetTempPath(), "jyq-server-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "config"));
            // Port 0 lets the system choose a free port; the listener is stopped only to release
            // that port for the server.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            server = new SyncServer.Server(port, Path.Combine(dir, "server.json"));
            server.data.addAccount("alice", "secret1");
            server.start();
            // Clients then send every request to the local server on that port.
            CHttp.s_Server = "http://127.0.0.1:" + port + "/";
            ModelData.appConf = new CAppConf();
            ModelData.userConf = new CUserConf();
        }

        /// <summary>Logs in as FormLogin.login does with the reply.</summary>
        public CRetData<CRetLogin> login(string name = "alice", string pwd = "secret1")
        {
            // Only a successful reply is copied into appConf; a failure leaves the client logged
            // out.
            CRetData<CRetLogin> ret = CServFun.login(name, pwd);
            if (ret.isSucc())
            {
                ModelData.appConf.userKey = ret.data.userKey;
                ModelData.appConf.accessToken = ret.data.accessToken;
                ModelData.appConf.bLogin = true;
            }
            return ret;
        }

        public void Dispose()
        {
            server.stop();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_configHome);
            CHttp.s_Server = m_server;
            ModelData.appConf = m_appConf;
            ModelData.userConf = m_userConf;
            // Errors while deleting the temp folder are ignored, so cleanup never fails a test.
            try { Directory.Delete(dir, true); } catch (Exception) { }
        }
    }

    public class ServerTests : IDisposable
    {
        TestApp m_app = new TestApp();
        /// <summary>
        /// Field initialisers run in order, so the TestApp exists before the fixture changes global
        /// state, and Dispose releases them the other way round.
        /// </summary>
        ServerFixture m_fx = new ServerFixture();

        public void Dispose()
        {
            m_fx.Dispose();
            m_app.Dispose();
        }

        [Fact]
        public void LoginShowsTheServersMessageOrGivesTokenKeyAndUserInfo()
        {
            // A wrong password is a server error, not a local one, and its message comes from the
            // server.
            CRetData<CRetLogin> wrong = CServFun.login("alice", "nope");
            Assert.False(wrong.isSucc());
            Assert.False(wrong.isLocalErr());
            Assert.Equal("用户名或密码错误", wrong.msg);

            CRetData<CRetLogin> ok = m_fx.login();
            Assert.True(ok.isSucc());
            Assert.Equal(m_fx.server.data.accounts["alice"].userKey, ok.data.userKey);
            Assert.True(ModelData.appConf.isConnServ());
            CRetData<CRetUserInfo> info = CServFun.getUserInfo();
            Assert.True(info.isSucc());
            Assert.Equal(m_fx.server.data.accounts["alice"].userId, info.data.userId);
        }

        [Fact]
        public void StoredTokenRefreshesUntilAnotherLoginReplacesIt()
        {
            string stored = m_fx.login().data.accessToken;
            ModelData.appConf.accessToken = stored;
            CRetData<CRetLogin> refreshed = CServFun.refreshAccessToken();
            Assert.True(refreshed.isSucc());
            Assert.False(string.IsNullOrEmpty(refreshed.data.accessToken));

            ModelData.appConf.accessToken = refreshed.data.accessToken;
            // A second login replaces the token, so refreshing the earlier one fails with a reply
            // from the server.
            CServFun.login("alice", "secret1");
            CRetData<CRetLogin> outdated = CServFun.refreshAccessToken();
            Assert.False(outdated.isSucc());
            Assert.False(outdated.isLocalErr());
        }

        [Fact]
        public void SavedAccountsAndGuestModeSurviveARestart()
        {
            CAppConf conf = new CAppConf();
            conf.listInfoNoLogin.Add(new CAppConf.CInfoNoLogin { userName = "alice", accessTokenS = "t1", bAutoLanding = true, bRemindPwd = true });
            conf.bNotLoginClick = true;
            conf.accessToken = "session";
            conf.bLogin = true;
            // Guest mode, the saved account, and a session token are saved together.
            conf.save();

            CAppConf read = CAppConf.readFromFile();
            Assert.True(read.listInfoNoLogin[0].isValid() && read.listInfoNoLogin[0].bAutoLanding);
            Assert.Equal("t1", read.listInfoNoLogin[0].accessTokenS);
            // Read back, the session is not logged in but guest mode is, and the user key is the
            // local user's key.
            Assert.False(read.isLogin());
            Assert.True(read.isLocalUser());
            Assert.Equal(CAppConf.LOCAL_USER_KEY, read.userKey);
        }

        [Fact]
        public void AnAccountHeldByAnotherRunningCopyCannotLogInAgain()
        {
            Assert.False(CAppCopyData.isLoginCurComputer("alice", true));
            // A second check for alice from this process still returns false.
            Assert.False(CAppCopyData.isLoginCurComputer("alice", true));
            using (Process other = Process.Start(new ProcessStartInfo("sleep", "30") { UseShellExecute = false }))
            {
                // The login folder holds one file per account, named by Md532 of the account name,
                // with the id of the process that holds it.
                string file = Path.Combine(CAppConf.getPath(), "login", Bussiness.CEncryptUtil.Md532("bob"));
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                System.Threading.Thread.Sleep(50);
                File.WriteAllText(file, other.Id.ToString());
                // The account is held while that process runs, and free once it has exited.
                Assert.True(CAppCopyData.isLoginCurComputer("bob", true));
                other.Kill();
                other.WaitForExit();
                Assert.False(CAppCopyData.isLoginCurComputer("bob", true));
            }
        }

        [Fact]
        public void ALoginOfTheSameKindElsewhereGives411()
        {
            m_fx.login();
            string mine = ModelData.appConf.accessToken;
            // The second login runs without this client's token, as another client would.
            ModelData.appConf.accessToken = string.Empty;
            CServFun.login("alice", "secret1");
            ModelData.appConf.accessToken = mine;
            Assert.Equal(411, CServFun.getUserInfo().code);
        }

        [Fact]
        public void After411TheLoginPanelLogsInAgainWithThePasswordTypedInIt()
        {
            MainForm form = m_app.start();
            FormLogin login = FormFactory.s_FormLogin;
            ReminderFixture.field<CInput>(login, "tbUserName").Text = "alice";
            ReminderFixture.field<CInput>(login, "tbPwd").Text = "secret1";
            ReminderFixture.call(login, "button1_Click", null, EventArgs.Empty);
            Assert.True(ModelData.appConf.bLogin);
            string mine = ModelData.appConf.accessToken;
            ModelData.appConf.accessToken = string.Empty;
            CServFun.login("alice", "secret1");
            ModelData.appConf.accessToken = mine;
            // After the message onMainMsg receives here, the client is logged out.
            form.onMainMsg(1299, 0, 0);
            Assert.False(ModelData.appConf.bLogin);
            // Only the password is typed again; the user name kept in the panel is used.
            ReminderFixture.field<CInput>(FormFactory.s_FormLogin, "tbPwd").Text = "secret1";
            ReminderFixture.call(FormFactory.s_FormLogin, "button1_Click", null, EventArgs.Empty);
            Assert.True(ModelData.appConf.bLogin);
        }

        [Fact]
        public void DeletingTheSavedAccountShownInTheLoginPanelLetsTheTypedPasswordLogIn()
        {
            CAppConf conf = new CAppConf();
            conf.listInfoNoLogin.Add(new CAppConf.CInfoNoLogin { userName = "alice", accessTokenS = "t1", bRemindPwd = true });
            m_app.start(conf);
            FormLogin login = FormFactory.s_FormLogin;
            // The saved account is removed through the panel's delete handler before the password
            // is typed.
            login.tbUserName_eveDel("alice");
            ReminderFixture.field<CInput>(login, "tbPwd").Text = "secret1";
            ReminderFixture.call(login, "button1_Click", null, EventArgs.Empty);
            Assert.True(ModelData.appConf.bLogin);
        }

        [Fact]
        public void AGetWithAQueryToAnApplicationKeyEndpointIsReadWithTheApplicationKey()
        {
            m_fx.login();
            // The GET goes to "sys/notice" with the query "from=pc" and must decode as a
            // successful reply.
            Assert.True(CRetData<object>.getData(CHttp.HttpGetToServer("sys/notice", "from=pc")).isSucc());
        }

        [Fact]
        public void AnUnreachableServerIsALocalErrorAndMarksTheConnectionDown()
        {
            m_fx.login();
            Assert.True(ModelData.appConf.isConnServ());
            // With the server stopped, a login is a local error and the client marks the
            // connection down.
            m_fx.server.stop();
            CRetData<CRetLogin> ret = CServFun.login("alice", "secret1");
            Assert.True(ret.isLocalErr());
            Assert.False(ModelData.appConf.isConnServ());
        }

        [Fact]
        public void EncryptPicksTheApplicationKeyForItsListAndTheUserKeyOtherwise()
        {
            string app = string.Empty, user = string.Empty, none = string.Empty;
            ModelData.appConf.userKey = "0123456789abcdef";
            // "user/login" is encrypted with the transformed application key.
            CHttp.encrypt("user/login", ref app);
            // "note/sync" with a query uses the transformed user key, which is 32 characters long.
            CHttp.encrypt("note/sync?version=1", ref user);
            Assert.Equal(SyncServer.Server.transformKey(CSecret.AesKey), app);
            Assert.Equal(SyncServer.Server.transformKey("0123456789abcdef"), user);
            Assert.Equal(32, user.Length);
            ModelData.appConf.userKey = string.Empty;
            // With no user key, "note/sync" falls back to the application key.
            CHttp.encrypt("note/sync", ref none);
            Assert.Equal(app, none);
        }

        [Fact]
        public void TheEnvelopeIsReadPlainOrDecryptedAndAnythingElseIsALocalError()
        {
            string key = SyncServer.Server.transformKey("k-of-the-user");
            string json = "{\"code\":200,\"msg\":\"ok\",\"data\":{\"accessToken\":\"a\",\"userKey\":\"u\"}}";
            // The list holds the reply body, then the key to read it with.
            CRetData<CRetLogin> enc = CRetData<CRetLogin>.getData(new List<string> { SyncServer.Server.Encrypt(json, key), key });
            Assert.True(enc.isSucc());
            Assert.Equal("u", enc.data.userKey);
            // An unencrypted body is read as it is, so its code 411 comes through.
            Assert.Equal(411, CRetData<object>.getData(new List<string> { "{\"code\":411}", key }).code);
            // A body encrypted with another key, or an empty body, is a local error, not a server
            // reply.
            Assert.True(CRetData<object>.getData(new List<string> { SyncServer.Server.Encrypt(json, key), "wrong" }).isLocalErr());
            Assert.True(CRetData<object>.getData(new List<string> { string.Empty, key }).isLocalErr());
        }
    }
}
