/*
 * Tests for Wi-Fi reminders. Lines carry a list of network ids, a connect-or-leave type and a
 * status. CAlarmWifi.onWifiChanged(old, new) matches network names through ModelData.wifiData and
 * adds fired reminders to the message panel's m_data. Another test uploads a new network and waits
 * for the background sync to swap its temporary id for the server's. Another points the
 * current-network lookup at a file through the PATH and JYQ_WIFI_FILE variables. The last test
 * feeds a server result into combinServ and checks the line texts and the saved network list.
 */
using System;
using System.IO;
using System.Linq;
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.Core;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;
using Xunit;

namespace jallaza.project.jyq.Tests
{
    /// <summary>
    /// Wi-Fi reminders: the network change that fires them, the account's Wi-Fi list and its sync.
    /// </summary>
    public class WifiTests : IDisposable
    {
        ReminderFixture m_fx = new ReminderFixture();

        public void Dispose()
        {
            m_fx.Dispose();
        }

        /// <summary>
        /// Type 0 fires on joining a listed network and type 1 on leaving one, as the first test
        /// shows. Status defaults to 0.
        /// </summary>
        static DataLine wifiLine(string id, string wifiIds, int type, int status = 0)
        {
            DataLine ret = new DataLine() { id = id, text = "text " + id };
            ret.setRemindSetting(new CRetMainContentTimer() { connectWifiIds = wifiIds, connectWifiType = type, remindWifiStatus = status });
            return ret;
        }

        [Fact]
        public void ConnectingOrLeavingANetworkFiresItsRemindersInThePanel()
        {
            // "done" already has status RM_WF_ST_WK, which keeps it from firing. "other" watches
            // W2.
            m_fx.start(wifiLine("in", "W1", 0), wifiLine("out", "W1", 1), wifiLine("done", "W1", 0, CRetUserItemDetail.RM_WF_ST_WK),
                wifiLine("other", "W2", 0));
            ModelData.wifiData.data.Add(new CWifiItem() { wifiId = "W1", name = "Office", alias = "work" });
            ModelData.wifiData.data.Add(new CWifiItem() { wifiId = "W2", name = "Home", alias = "home" });

            // From no network to Office, only the W1 connect reminder fires, and its status
            // becomes RM_WF_ST_RM.
            CAlarmWifi.onWifiChanged("", "Office");
            Assert.Equal("in", string.Join(",", FormFactory.s_CMsg.m_data.Select(m => m.id)));
            Assert.Equal(CRetUserItemDetail.RM_WF_ST_RM, ReminderFixture.get("in").remindSetting.remindWifiStatus);

            // Leaving Office fires "out" and joining Home fires "other". "in" stays listed from
            // before, and "done" still never appears.
            CAlarmWifi.onWifiChanged("Office", "Home");
            Assert.Equal("in,out,other", string.Join(",", FormFactory.s_CMsg.m_data.Select(m => m.id)));

            // Completing sets the status back to RM_WF_ST_WK, the same status that kept "done"
            // quiet.
            ModelData.modelMain.completeReminder("C1", "in");
            Assert.Equal(CRetUserItemDetail.RM_WF_ST_WK, ReminderFixture.get("in").remindSetting.remindWifiStatus);
        }

        [Fact]
        public void AnAddedWifiIsUploadedAndTheSyncGivesItsServerIdToTheReminders()
        {
            using (ServerFixture srv = new ServerFixture())
            {
                srv.login();
                // The model is built directly instead of through m_fx.start. The line points at
                // the temporary id TEMP1.
                ModelData.setting = new CSetting();
                ModelData.modelMain = new ModelMain();
                ModelData.modelMain.data.Add(new ModelTagAndData());
                ModelData.modelMain.data[0].data.listLines.Add(wifiLine("a", "TEMP1", 0));
                ModelData.wifiData = new CWifiData();
                CWifiItem wifi = new CWifiItem() { wifiId = "TEMP1", name = "Office", alias = "work" };
                ModelData.wifiData.add(wifi);
                CWifiData.upload(wifi, CRetSyncUserWifiOne.ACTION_I);

                // The upload completes in the background, so this polls up to 100 × 100 ms for the
                // id to change.
                for (int i = 0; i < 100 && ModelData.wifiData.data[0].wifiId == "TEMP1"; i++)
                {
                    System.Threading.Thread.Sleep(100);
                }
                // Stops the update thread before the assertions read the shared data.
                CTreadUpdate.stop();
                Assert.Equal("W1", ModelData.wifiData.data.Single().wifiId);
                Assert.Equal("work", ModelData.wifiData.data.Single().alias);
                // The sync rewrites the line's reference from TEMP1 to the server id W1, and the
                // saved file holds W1 too.
                Assert.Equal("W1", ModelData.modelMain.data[0].data.listLines[0].remindSetting.connectWifiIds);
                Assert.Equal("W1", CWifiData.readFromFile().data.Single().wifiId);
            }
        }

        [Fact]
        public void TheCurrentNetworkIsAskedFromTheSystemCommand()
        {
            string file = Path.GetTempFileName();
            string path = Environment.GetEnvironmentVariable("PATH");
            try
            {
                Environment.SetEnvironmentVariable("JYQ_WIFI_FILE", file);
                // Puts the stubs/netsh directory first on PATH, using the Unix ":" separator.
                // getCurWifi must report the name written to the file that JYQ_WIFI_FILE names.
                Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/netsh")) + ":" + path);
                File.WriteAllText(file, "Office\n");
                Assert.Equal("Office", CAlarmWifi.getCurWifi());
                // An empty file gives "", meaning no network.
                File.WriteAllText(file, "");
                Assert.Equal("", CAlarmWifi.getCurWifi());
            }
            finally
            {
                // Restores PATH and removes the variable even if an assertion fails, so later
                // tests see the normal environment.
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.SetEnvironmentVariable("JYQ_WIFI_FILE", null);
                File.Delete(file);
            }
        }

        [Fact]
        public void AWifiRenamedOrDeletedOnTheServerUpdatesTheLinesUsingIt()
        {
            m_fx.start(wifiLine("a", "W1", 0), wifiLine("b", "W1,W2", 1));
            ModelData.wifiData.data.Add(new CWifiItem() { wifiId = "W1", name = "Office", alias = "work" });
            ModelData.wifiData.data.Add(new CWifiItem() { wifiId = "W2", name = "Home", alias = "home" });
            // The text lists aliases in the order of the line's ids: work, home.
            ReminderFixture.get("b").initRemindStr();
            Assert.Equal("断开WiFi时提醒：work,home", ReminderFixture.get("b").strTimer);

            // The version is one above the model's. The result renames W1's alias to "desk" and
            // deletes W2.
            CRetMain r = new CRetMain() { version = (int.Parse(ModelData.modelMain.version) + 1).ToString(), syncUserWifiResult = new CRetSyncUserWifiResult() };
            r.syncUserWifiResult.datas.Add(new CRetSyncUserWifiOne() { actionType = CRetSyncUserWifiOne.ACTION_U, wifiId = "W1", detail = new CWifiItem() { wifiId = "W1", name = "Office", alias = "desk" } });
            r.syncUserWifiResult.datas.Add(new CRetSyncUserWifiOne() { actionType = CRetSyncUserWifiOne.ACTION_D, wifiId = "W2" });
            ModelData.modelMain.combinServ(r);

            Assert.Equal("连接WiFi时提醒：desk", ReminderFixture.get("a").strTimer);
            // The deleted W2 is dropped from "b", leaving W1, and both lines' texts are rebuilt
            // with the new alias.
            Assert.Equal("W1", ReminderFixture.get("b").remindSetting.connectWifiIds);
            Assert.Equal("断开WiFi时提醒：desk", ReminderFixture.get("b").strTimer);
            Assert.Equal("W1", string.Join(",", CWifiData.readFromFile().data.Select(m => m.wifiId)));
        }
    }
}
