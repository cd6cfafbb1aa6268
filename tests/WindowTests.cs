/*
 * Drives the real main window, tool bar and tray icon through xUnit facts and checks what they
 * show on screen. xUnit builds a new class instance, and so a new TestApp, for each fact, then
 * disposes it. Private event handlers are called through reflection. Timer-driven and
 * posted-message behaviour is observed by pumping the Windows message loop for set spans. The
 * facts set and read shared static state such as FormFactory and ModelData directly, so each fact
 * sets up the flags it depends on.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Resources;
using jallaza.project.jyq.Tools;
using Xunit;

namespace jallaza.project.jyq.Tests
{
    /// <summary>
    /// The start (as Program.Main does it, without the message loop), the tool bar and the window
    /// behaviour.
    /// </summary>
    public class WindowTests : IDisposable
    {
        /// <summary>
        /// One app fixture per fact; Dispose releases it after the fact ends, including one that
        /// failed.
        /// </summary>
        TestApp m_app = new TestApp();

        public void Dispose()
        {
            m_app.Dispose();
        }

        // Program.Main without Application.Run
        MainForm start()
        {
            return m_app.start();
        }

        static void call(object target, string method)
        {
            // Only private instance methods are found, and the handler must take a sender and
            // EventArgs because two arguments are passed. A wrong name makes GetMethod return
            // null, and the call then throws.
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(target, new object[] { null, EventArgs.Empty });
        }

        static void pump(int ms)
        {
            // Runs for at least ms milliseconds. Each pass lets DoEvents dispatch pending
            // messages, so WinForms timers and posted messages get handled; pump(30), for example,
            // makes about three passes.
            DateTime dtEnd = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < dtEnd)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        static CToolBarItem cloud(ToolsControl tools)
        {
            // The control collection is looked up by control name; a missing name gives null
            // rather than throwing.
            return (CToolBarItem)tools.panel1.Controls["buttonCloud"];
        }

        [Fact]
        public void FirstStartShowsTheLoginPanelAndAfterGuestModeTheNextStartOpensTheEditor()
        {
            MainForm form = start();
            Assert.True(FormFactory.s_showLogin);
            Assert.Same(FormFactory.s_FormLogin, FormFactory.s_curShow);
            Assert.False(form.mainEditor.Enabled);
            // On a first start the model holds exactly one entry.
            Assert.Single(ModelData.modelMain.data);

            // 免登录
            call(FormFactory.s_FormLogin, "cLabelNotShowLogin_Click");
            Assert.False(FormFactory.s_showLogin);
            Assert.True(form.mainEditor.Enabled);
            // Hides the first form's tray icon before the second start creates another form.
            form.notifyIcon.Visible = false;

            form = start();
            Assert.False(FormFactory.s_showLogin);
            Assert.Null(FormFactory.s_curShow);
            Assert.True(form.mainEditor.Enabled);
            // The second start binds the editor to the first model entry's data object itself.
            Assert.Same(ModelData.modelMain.data[0].data, form.mainEditor.data);
        }

        [Fact]
        public void NarrowingTheToolBarMovesButtonsIntoTheMoreDropDown()
        {
            ModelData.appConf = new CAppConf();
            ToolsControl tools = new ToolsControl();
            // width -> buttons in the drop-down, width of the visible strip
            int[,] cases = { { 428, 0, 320 }, { 396, 1, 320 }, { 364, 2, 288 }, { 332, 3, 256 }, { 300, 4, 224 } };
            for (int i = 0; i < cases.GetLength(0); i++)
            {
                tools.Width = cases[i, 0];
                // Drop-down entries with a non-negative Top are the ones laid out. From 428 px,
                // each 32 px cut moves one more button into the drop-down; the strip stays at 320
                // px until 364, then shrinks by 32 px per step.
                int rows = tools.m_toolsSubControl.ctrChild().listCtr.Count(m => m.Top >= 0);
                Assert.Equal(cases[i, 1], rows);
                Assert.Equal(cases[i, 2], tools.panel1.Width);
            }
            // the drop-down's third entry is the forced re-download
            Assert.Same(Resource1.tools_synicForce, tools.m_toolsSubControl.ctrChild().listCtr[2].BackgroundImage);
        }

        [Fact]
        public void CloudButtonOfALoggedInUserShowsConnectionAndFinishesItsAnimation()
        {
            ModelData.appConf = new CAppConf() { bLogin = true };
            // The connection state is set before construction, so the new tool bar starts with the
            // connected cloud icon.
            ModelData.appConf.setConn(true);
            ToolsControl tools = new ToolsControl();
            Assert.Same(Resource1.tools_cloud, cloud(tools).BackgroundImage);

            ModelData.appConf.setConn(false);
            tools.updateCloudState();
            Assert.Same(Resource1.tools_cloud_notConn, cloud(tools).BackgroundImage);

            ModelData.appConf.setConn(true);
            // The upload shows the first arrow frame, and updateCloudState then starts the
            // animation, which ends on the plain cloud.
            tools.setUpload();
            Assert.Same(Resource1.tools_cloud_upload1, cloud(tools).BackgroundImage);
            tools.updateCloudState();
            // 30 ticks of the 30 ms animation timer, slower when the machine is busy
            DateTime dtEnd = DateTime.Now.AddSeconds(5);
            // Images are compared by reference, and the five-second cap ends the wait if the
            // animation never finishes.
            while (cloud(tools).BackgroundImage != Resource1.tools_cloud && DateTime.Now < dtEnd)
            {
                pump(30);
            }
            Assert.Same(Resource1.tools_cloud, cloud(tools).BackgroundImage);
        }

        [Fact]
        public void TheUploadArrowMovedOverTheCloudLeavesItsFirstColumn()
        {
            Bitmap imgCloud = new Bitmap(20, 20);
            using (Graphics g = Graphics.FromImage(imgCloud))
            {
                g.Clear(Color.White);
            }
            // the arrow's last column is transparent; shifted right by one it falls off the image
            Bitmap combined = CToolBarItem.combinIcon(imgCloud, Resource1.tools_cloud_upload1, -5);
            // Every row of column 0 must stay the cloud's white.
            for (int y = 0; y < 20; y++)
            {
                Assert.Equal(Color.White.ToArgb(), combined.GetPixel(0, y).ToArgb());
            }
        }

        [Fact]
        public void ATintedButtonTakesAnEmptyImage()
        {
            CToolBarItem item = new CToolBarItem() { BackgroundImage = Resource1.tools_help };
            item.altIconColor(Color.Red);
            // After tinting, clearing the image must not bring back the original resource image.
            item.BackgroundImage = null;
            Assert.NotSame(Resource1.tools_help, item.BackgroundImage);
        }

        [Fact]
        public void CloseHidesToTheTrayWhenSetAndTheTrayBringsTheWindowBack()
        {
            MainForm form = start();
            form.Show();
            // With this flag set, the close button hides the window instead of closing it.
            ModelData.appConf.bCloseButtonMin = true;
            call(form.toolsCtr, "toolItemClose_Click");
            Assert.False(form.Visible);
            Assert.False(form.ShowInTaskbar);

            System.Drawing.Icon icon = form.notifyIcon.Icon;
            CCtrCommon.startIconAni();
            // The icon animation swaps the tray icon within 700 ms of pumping; stopping it
            // restores the very same icon object.
            pump(700);
            Assert.NotSame(icon, form.notifyIcon.Icon);
            CCtrCommon.stopIconAni();
            Assert.Same(icon, form.notifyIcon.Icon);

            form.showFromTray();
            Assert.True(form.Visible);
            Assert.True(form.ShowInTaskbar);
            form.Close();
        }

        [Fact]
        public void SettingMessagesPostedToTheWindowKeepItOnTopAndOnTheDesktop()
        {
            MainForm form = start();
            form.Show();
            ModelData.setting.windowTop = true;
            ModelData.setting.desktopKeep = true;
            // Both messages are posted to the UI thread, and the form reads the setting flags only
            // when it handles them, so pumping is needed before the asserts.
            CWin32Msg.sendMsgToMainTread(1311, 0, 0);
            CWin32Msg.sendMsgToMainTread(1315, 0, 0);
            pump(300);
            Assert.True(form.TopMost);
            Assert.False(form.ShowInTaskbar);

            ModelData.setting.windowTop = false;
            ModelData.setting.desktopKeep = false;
            CWin32Msg.sendMsgToMainTread(1311, 0, 0);
            CWin32Msg.sendMsgToMainTread(1315, 0, 0);
            pump(300);
            Assert.False(form.TopMost);
            Assert.True(form.ShowInTaskbar);
            form.Close();
        }
    }
}
