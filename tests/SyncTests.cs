/*
 * Exercises note syncing between a ModelMain and a test server. Uploads replace new ids with
 * server ids, a second terminal is built from a full download, and updateSync merges later
 * changes, falls back after a failed upload and moves guest notes into an account. Other tests
 * feed hand-built server replies to combinServ, sortContentIntag, toUParam and initUpAltIds. The
 * helpers model and fresh build one-tag models, and line builds one reply entry. Tests that upload
 * or sync log in through the fixture first and point ModelData.modelMain at the model being acted
 * on, switching it when playing the other terminal.
 */
using jallaza.project.jyq.Core;
using jallaza.project.jyq.JyqControls.window;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace jallaza.project.jyq.Tests
{
    public class SyncTests : IDisposable
    {
        // 没有主窗体：消息不投递，也不询问
        TestApp m_app = new TestApp();
        /// <summary>
        /// Gives each test its own server; assertions read its stored data back through the account
        /// "alice" that the fixture's login signs in.
        /// </summary>
        ServerFixture m_fx = new ServerFixture();

        public void Dispose()
        {
            m_fx.Dispose();
            m_app.Dispose();
        }

        // One tag; "" is a spacer line. Ids are L0, L1 ... in order.
        static ModelMain model(string tag, params string[] texts)
        {
            ModelMain m = new ModelMain();
            ModelTagAndData d = new ModelTagAndData();
            // The tag id is "C" plus the name, so model("t", ...) has tag id "Ct", the classId
            // that line() puts in every reply entry.
            d.tag.id = "C" + tag;
            d.tag.text = tag;
            d.tag.select = true;
            for (int i = 0; i < texts.Length; i++)
            {
                // Ids are positional: texts[2] gets "L2", and tests refer to lines by these ids in
                // replies and pending lists.
                d.data.listLines.Add(new DataLine { id = "L" + i, text = texts[i] });
            }
            m.data.Add(d);
            return m;
        }

        // One tag with new (temporary) ids, as typed in the editor
        static ModelMain fresh(string tag, params string[] texts)
        {
            // Unlike model(), neither the tag nor the lines get ids here; the upload test then
            // checks that they end up with ids not starting with "TEMP".
            ModelMain m = new ModelMain();
            m.data.Add(new ModelTagAndData { tag = new ModelTag { text = tag, select = true } });
            m.data[0].data.listLines.AddRange(texts.Select(t => new DataLine { text = t }));
            return m;
        }

        static string texts(ModelMain m, int tag = 0)
        {
            // A spacer shows as an empty field, so lines "a", "", "b" give "a||b".
            return string.Join("|", m.data[tag].data.listLines.Select(l => l.text));
        }

        static CRetMainContent line(string id, string text, string next, int lineFeed = 0, int action = 2)
        {
            // next is the id of the following line, or "-1" for the last; lineFeed is the number
            // of spacers after the line; action 2 is used here as an edit, 1 as an add and 3 as a
            // delete.
            return new CRetMainContent { cId = id, actionType = action, detail = new CRetMainContentDetail { classId = "Ct", content = text, nextId = next, lineFeed = lineFeed } };
        }

        static ModelMain newTerminal()
        {
            // Stands for a second client: an empty model merged with a full download of the
            // logged-in account.
            ModelMain m = new ModelMain();
            m.combinServ(m.getDataFromServ());
            return m;
        }

        [Fact]
        public void UploadGivesServerIdsAndAnotherTerminalDownloadsTheSameOrderAndLaterChanges()
        {
            m_fx.login();
            ModelMain a = ModelData.modelMain = fresh("工作", "a", "", "b");
            a.setAllAltered();
            // setAllAltered marks the whole model pending so that Upload sends all of it; the
            // first upload brings version 1.
            a.Upload();
            Assert.Equal("1", a.version);
            // Spacer lines are left out of the check; only non-empty lines and the tag must carry
            // server ids.
            Assert.DoesNotContain(a.data[0].data.listLines.Where(l => l.text != "").Select(l => l.id).Concat(new[] { a.data[0].tag.id }), id => id.StartsWith("TEMP"));
            Assert.Empty(CTreadUpLoad.s_AltItemIds);

            ModelMain b = ModelData.modelMain = newTerminal();
            Assert.Equal("工作", b.data[0].tag.text);
            Assert.Equal("a||b", texts(b));
            // The same line carries the same server id on both terminals.
            Assert.Equal(a.data[0].data.listLines[2].id, b.data[0].data.listLines[2].id);

            // b moves "b" to the top and edits "a"; a's periodic update merges it
            List<DataLine> lines = b.data[0].data.listLines;
            // The list is replaced to reorder it as b, spacer, a; lines[0] is still the "a" line,
            // which is then edited.
            b.data[0].data.listLines = new List<DataLine> { lines[2], lines[1], lines[0] };
            lines[0].text = "a2";
            b.setAllAltered();
            b.Upload();
            ModelData.modelMain = a;
            // a is at version 1 and b's upload took the server to 2; the merge brings b's order
            // and text and version 2.
            a.updateSync();
            Assert.Equal("b||a2", texts(a));
            Assert.Equal("2", a.version);
        }

        [Fact]
        public void ADeletedCategoryIsNoLongerPendingOnceUploaded()
        {
            m_fx.login();
            ModelMain a = ModelData.modelMain = fresh("t", "x");
            a.setAllAltered();
            a.Upload();
            // A category delete is recorded by id before the tag leaves data; the server keeps the
            // class with its del flag set.
            a.listDelClassifyIds.Add(a.data[0].tag.id);
            a.data.Clear();
            a.Upload();
            Assert.True(m_fx.server.data.accounts["alice"].get<SyncServer.Notes>("notes").classes.Single().del);
            // The model saved to file has nothing pending once the delete is uploaded.
            Assert.False(ModelMain.getDataFromFile(1).isAltered());
        }

        [Fact]
        public void AFailedUploadKeepsABackupAndRebuildsFromTheServer()
        {
            m_fx.login();
            ModelMain a = ModelData.modelMain = fresh("t", "kept");
            a.setAllAltered();
            a.Upload();
            a.data[0].data.listLines[0].text = "edited while the server was reset";
            a.addAlterContent(a.data[0].data.listLines[0].id);
            // A local version ahead of the server's, as after a server reset, makes the sync fail.
            // The model is rebuilt from the server text "kept", and the unsent edit survives only
            // in the backup.
            a.version = "7";
            a.updateSync();
            Assert.Equal("kept", texts(a));
            // There is exactly one backup folder under bak/<userKey>, and its mainDataCur file
            // holds the edited text.
            string bak = Directory.GetDirectories(Path.Combine(CSerialize.getRootPath(), "bak", ModelData.appConf.userKey)).Single();
            Assert.Contains("edited while the server was reset", File.ReadAllText(Path.Combine(bak, "mainDataCur")));
        }

        [Fact]
        public void ClearedCategoriesSnapshotRestoreAndSettingsFromTheServerAreApplied()
        {
            m_fx.login();
            ModelData.setting = new CSetting();
            ModelMain a = ModelData.modelMain = fresh("t", "one", "two");
            a.setAllAltered();
            a.Upload();
            // The snapshotDate is kept for the restore step. The tag's lines are then cleared on
            // the server and a setting with windowTop is stored there.
            string date = CRetData<Newtonsoft.Json.Linq.JObject>.getData(CHttp.HttpPostToServer("/note/snapshot", "")).data["snapshotDate"].ToString();
            CRetData<object>.getData(CHttp.HttpPostToServer("/note/clear", "classIds=" + a.data[0].tag.id));
            CSetting set = new CSetting { windowTop = true };
            Assert.True(CSetting.setSettingToServ(set));

            // Local settings are reset so that windowTop can only come back from the server
            // through updateSync.
            ModelData.setting = new CSetting();
            a.updateSync();
            Assert.Equal("", texts(a));
            Assert.True(ModelData.setting.windowTop);

            // The date is escaped because it is sent in a form-encoded body.
            CRetData<object>.getData(CHttp.HttpPostToServer("/note/snapshot/restore", "snapshotDate=" + Uri.EscapeDataString(date)));
            a.updateSync();
            Assert.Equal("one|two", texts(a));
        }

        [Fact]
        public void GuestNotesGoIntoTheAccountAfterLoginAndAreUploaded()
        {
            ModelData.appConf.bNotLoginClick = true;
            ModelMain guest = fresh("默认", "guest note");
            // The notes are saved as guest data while not logged in.
            guest.setMemToFile();
            m_fx.login();
            // checkIfUpdefault puts the guest notes into the logged-in account; the account's
            // saved model then has pending changes, and syncing uploads them so a fresh download
            // contains them.
            FormIsUpDefault.checkIfUpdefault();

            ModelMain user = ModelData.modelMain = ModelMain.getDataFromFile(1);
            Assert.True(user.isAltered());
            user.updateSync();
            Assert.Equal("guest note", texts(newTerminal()));

            ModelData.appConf.bLogin = false;
            // After logout the guest data reads back empty, so the notes are not left in both
            // places.
            Assert.Empty(ModelMain.getDataFromFile(0).data);
        }

        [Fact]
        public void CombinServAppliesMovedDeletedNewAndSpacedLinesAndTags()
        {
            ModelMain m = model("t", "a", "", "b", "c", "d");
            m.data.Add(new ModelTagAndData { tag = new ModelTag { id = "Cx", text = "x" } });
            CRetMain r = new CRetMain { version = "3" };
            // another terminal: deletes b, moves d to the top, adds n after a with one spacer after it
            r.syncContentResult.datas.Add(line("L2", "b", "L3", 0, 3));
            r.syncContentResult.datas.Add(line("L4", "d", "L0"));
            r.syncContentResult.datas.Add(line("L0", "a", "N", 0));
            r.syncContentResult.datas.Add(line("N", "n", "L3", 1, 1));
            r.syncContentResult.datas.Add(line("L3", "c", "-1"));
            // Ct is renamed t2 with sort 2, Cn is added with sort 1 and Cx is deleted. The tags
            // therefore read new,t2, and the lines sit at tag index 1.
            r.syncClassResult.datas.Add(new CRetMainClasify { classId = "Ct", actionType = 2, detail = new CRetMainClasifyDetail { name = "t2", sort = 2 } });
            r.syncClassResult.datas.Add(new CRetMainClasify { classId = "Cn", actionType = 1, detail = new CRetMainClasifyDetail { name = "new", sort = 1 } });
            r.syncClassResult.datas.Add(new CRetMainClasify { classId = "Cx", actionType = 3 });
            m.combinServ(r);
            Assert.Equal("new,t2", string.Join(",", m.getTags().Select(t => t.text)));
            Assert.Equal("d|a|n||c", texts(m, 1));
            // The deleted line's id is recorded for the update thread.
            Assert.Contains("L2", CTreadUpdate.s_delItemIds);
            Assert.Equal("3", m.version);

            // an older or equal version changes nothing
            r.syncContentResult.datas.Add(line("L0", "stale", "-1"));
            m.combinServ(r);
            Assert.Equal("d|a|n||c", texts(m, 1));
        }

        [Fact]
        public void AMergeThatStopsPartWayKeepsTheOldVersionSoTheNextSyncAppliesItAgain()
        {
            ModelMain m = model("t", "a");
            CRetMain r = new CRetMain { version = "2" };
            // The same add appears twice, so the merge stops on the second. The version stays at
            // 0, so the next sync applies the whole reply again. Once the duplicate is removed,
            // the reply applies fully and the version becomes 2.
            r.syncContentResult.datas.Add(line("N", "n", "-1", 0, 1));
            r.syncContentResult.datas.Add(line("N", "n", "-1", 0, 1));
            m.combinServ(r);
            Assert.Equal("0", m.version);

            r.syncContentResult.datas.RemoveAt(1);
            m.combinServ(r);
            Assert.Equal("a|n", texts(m));
            Assert.Equal("2", m.version);
        }

        [Fact]
        public void AnEditedFirstLineWithASpacerKeepsANewLineAddedAboveIt()
        {
            ModelMain m = model("t", "a", "", "b");
            CRetMain r = new CRetMain { version = "1" };
            // L0 is edited to a2, with next L2 and one spacer, and N is added with next L0. n must
            // end above a2 while the spacer stays, giving n|a2||b.
            r.syncContentResult.datas.Add(line("L0", "a2", "L2", 1));
            r.syncContentResult.datas.Add(line("N", "n", "L0", 0, 1));
            m.combinServ(r);
            Assert.Equal("n|a2||b", texts(m));
        }

        [Fact]
        public void SortContentInTagFollowsTheNextIdChainAndKeepsSpacers()
        {
            ModelMain m = model("t", "a", "", "b", "c");
            // The pairs are (id, nextId) for tag index 0. The chain L3, L0, L2 puts c first, and
            // the spacer L1 stays after a, giving c|a||b.
            m.sortContentIntag(new List<Tuple<string, string>> { Tuple.Create("L3", "L0"), Tuple.Create("L0", "L2"), Tuple.Create("L2", "-1") }, 0);
            Assert.Equal("c|a||b", texts(m));
        }

        [Fact]
        public void ToUParamSendsNextNonEmptyLineAndSpacerCountAndDeletes()
        {
            ModelMain m = model("t", "a", "", "", "b", "c", "");
            m.listAlterIds.AddRange(new[] { "L0", "L3", "L4", "gone" });
            m.listDelIds.Add("L9");
            // initUpAltIds moves the pending ids into cIdsUpdate, and toUParam builds the upload
            // from there.
            m.initUpAltIds();
            CMainUpLoadParam p = m.toUParam();
            Assert.Empty(p.classes);
            // Each entry is id:nextId:lineFeed:action. L0 points past its two spacers to L3. L3
            // has no spacer before L4. L4 is the last non-empty line with one trailing spacer, so
            // its next is -1. The delete L9 has no next. "gone" is not in the model and is
            // dropped. No tag changed, so there are no classes.
            Assert.Equal("L0:L3:2:2 L3:L4:0:2 L4:-1:1:2 L9::0:3", string.Join(" ", p.contents.Select(c => c.cId + ":" + c.nextId + ":" + c.lineFeed + ":" + c.actionType)));
            Assert.DoesNotContain("gone", m.cIdsUpdate.listAlterIds);
        }

        [Fact]
        public void InitUpAltIdsFoldsPendingIdsOnceAndADeleteWinsOverAnAlter()
        {
            ModelMain m = new ModelMain();
            m.cIdsUpdate.listAlterIds.AddRange(new[] { "a", "b" });
            m.listAlterIds.AddRange(new[] { "b", "c", "c" });
            m.listDelIds.Add("b");
            m.initUpAltIds();
            // The queued a, b and the pending b, c, c collapse to one of each, with new ids first.
            // Because b is also deleted, it appears only in the delete list. After folding,
            // nothing is left pending on the model.
            Assert.Equal("c,a", string.Join(",", m.cIdsUpdate.listAlterIds));
            Assert.Equal("b", string.Join(",", m.cIdsUpdate.listDelIds));
            Assert.False(m.isAltered());
        }

        [Fact]
        public void PendingChangesSavedToFileSurviveARestart()
        {
            ModelMain m = model("t", "x");
            m.addAlterContent("L0");
            // Pending ids are saved with the data, so reading the file back restores listAlterIds.
            m.setMemToFile();
            ModelMain read = ModelMain.getDataFromFile(1);
            Assert.Equal(new[] { "L0" }, read.listAlterIds);
        }
    }
}
