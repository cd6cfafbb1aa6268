/*
 * Tests for the time-line form, which is opened through FormFactory's shared instance and switched
 * by view number: 0 lists reminders by time, 1 lists completed items and 2 shows change history.
 * Every test calls m_fx.start first, then reads rows and private members through the
 * ReminderFixture reflection helpers. Completed-item pages are written with setDataToFile before
 * the form is shown. The history test also uploads through a ServerFixture, which Dispose closes
 * when one was made. The last two tests build LabelLogLineControl directly and inspect how its
 * m_diff splits each difference across wrapped lines.
 */
using jallaza.project.jyq.BLL;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace jallaza.project.jyq.Tests
{
    /// <summary>
    /// The time-line panel (reminders by time, completed items, change history) and how a history
    /// entry's differences are cut over its wrapped lines.
    /// </summary>
    public class TimelineTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets its own fixture,
        /// disposed in Dispose.
        /// </summary>
        ReminderFixture m_fx = new ReminderFixture();
        /// <summary>
        /// Set only by the history test and null in every other test, which is why Dispose checks
        /// it.
        /// </summary>
        ServerFixture m_server;

        public void Dispose()
        {
            if (m_server != null)
            {
                m_server.Dispose();
            }
            m_fx.Dispose();
        }

        /// <summary>
        /// Opens the form, or reuses the one FormFactory holds, through the ref field, then calls
        /// its private showView with the view number. Returns whatever s_FormLogDateLine holds
        /// afterwards.
        /// </summary>
        static FormLogDateLine show(int nView)
        {
            FormFactory.showForm<FormLogDateLine>(ref FormFactory.s_FormLogDateLine);
            ReminderFixture.call(FormFactory.s_FormLogDateLine, "showView", nView);
            return FormFactory.s_FormLogDateLine;
        }

        /// <summary>
        /// Joins the editor's row texts with "|" so that order and content are checked in one
        /// assertion. An editor with no rows gives "".
        /// </summary>
        static string texts(MainEditorControl editor)
        {
            return string.Join("|", editor.data.listLines.Select(m => m.text));
        }

        /// <summary>
        /// Runs the message loop for ms milliseconds, sleeping 10 ms between turns, so queued UI
        /// work such as the post-sync refresh can run on the test thread.
        /// </summary>
        static void pump(int ms)
        {
            DateTime dtEnd = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < dtEnd)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        // right click above the rows picks the first row and opens its menu
        static ContextMenuStrip rightClickFirstRow(MainEditorControl editor)
        {
            // The mouse-down handler reads the held button from the X11 platform layer's
            // non-public static MouseState, so the test sets it there. The finally step resets it
            // so that no later test sees a held right button.
            FieldInfo buttons = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("MouseState", BindingFlags.Static | BindingFlags.NonPublic);
            Cursor.Position = Point.Empty;
            buttons.SetValue(null, MouseButtons.Right);
            try { ReminderFixture.call(editor, "ctrLine_MouseDown", null, EventArgs.Empty); }
            finally { buttons.SetValue(null, MouseButtons.None); }
            // The handler fills this menu for the row it picked, so the caller can inspect its
            // items.
            return ReminderFixture.field<ContextMenuStrip>(editor, "contextMenuStrip1");
        }

        // a second category 家 with the reminder "text c" an hour after dt
        static ModelTagAndData addHome(DateTime dt)
        {
            // Uses category id "C2", next to the fixture's "C1". Its line is one hour after dt, so
            // in time order it falls between "a" (dt) and "b" (dt + 2h).
            ModelTagAndData home = new ModelTagAndData() { tag = new ModelTag() { id = "C2", text = "家" } };
            home.data.listLines.Add(ReminderFixture.line("c", dt.AddHours(1)));
            ModelData.modelMain.data.Add(home);
            return home;
        }

        /// <summary>
        /// The id equals the text so items stay distinct. Every item shares one completeTime, so
        /// any order asserted with these items depends on page index and list position.
        /// </summary>
        static CCompleteItem completed(string text, string classId = "C1")
        {
            return new CCompleteItem() { id = text, classId = classId, text = text, completeTime = "2026-01-01 10:00:00" };
        }

        [Fact]
        public void RemindersOfAllCategoriesAreListedByTimeAndReversed()
        {
            // A day ahead, so every reminder is still in the future.
            DateTime dt = DateTime.Now.AddDays(1);
            DataLine done = ReminderFixture.line("d", dt.AddHours(1));
            // Clearing the setting leaves "d" without a reminder, so, like "plain", it must not
            // appear in the by-time view.
            done.setRemindSetting((CRetMainContentTimer)null);
            // The lines are given out of time order (b at +2h before a at +0) so that the view has
            // to sort them.
            m_fx.start(ReminderFixture.line("b", dt.AddHours(2)), new DataLine() { id = "p", text = "plain" }, done, ReminderFixture.line("a", dt));
            addHome(dt);

            FormLogDateLine form = show(0);
            MainEditorControl editor = ReminderFixture.field<MainEditorControl>(form, "m_editorByTime");
            // a at dt, c from the other category at dt + 1h, b at dt + 2h. The lines without a
            // reminder are left out.
            Assert.Equal("text a|text c|text b", texts(editor));
            // The reverse button flips the listed order in place.
            ReminderFixture.call(form, "buttonReverse_Click", null, EventArgs.Empty);
            Assert.Equal("text b|text c|text a", texts(editor));
        }

        [Fact]
        public void CompletedItemsShowNewestFirstAndOlderPagesFollowAtTheEnd()
        {
            m_fx.start();
            Func<string, CCompleteItem> item = t => new CCompleteItem() { id = t, classId = "C1", text = t, completeTime = "2026-01-01 10:00:00" };
            // Page 0 holds the older items and page 1 the newer ones. The view starts with page 1
            // and appends page 0, keeping the stored order inside each page, so new2 comes before
            // new1.
            new CCompleteData() { index = 0, datas = new List<CCompleteItem>() { item("old2"), item("old1") } }.setDataToFile();
            new CCompleteData() { index = 1, datas = new List<CCompleteItem>() { item("new2"), item("new1") } }.setDataToFile();

            FormLogDateLine form = show(1);
            MainEditorControl editor = ReminderFixture.field<MainEditorControl>(form, "m_editorComp");
            Assert.Equal("new2|new1|old2|old1", texts(editor));
        }

        [Fact]
        public void AShortPageOfSeveralCompletedItemsIsFollowedByTheOlderPage()
        {
            m_fx.start();
            new CCompleteData() { index = 0, datas = new List<CCompleteItem>() { completed("old1") } }.setDataToFile();
            // The newest page holds only six items, yet the older page must still be appended
            // after it.
            new CCompleteData() { index = 1, datas = Enumerable.Range(1, 6).Select(m => completed("new" + m)).ToList() }.setDataToFile();

            MainEditorControl editor = ReminderFixture.field<MainEditorControl>(show(1), "m_editorComp");
            // The six items keep their stored order, new1 to new6, and old1 follows.
            Assert.Equal("new1|new2|new3|new4|new5|new6|old1", texts(editor));
        }

        [Fact]
        public void AfterReverseTheRowMenuActsOnTheRowsOwnLine()
        {
            DateTime dt = DateTime.Now.AddDays(1);
            m_fx.start(ReminderFixture.line("a", dt));
            ModelTagAndData home = addHome(dt);
            FormLogDateLine form = show(0);
            ReminderFixture.call(form, "buttonReverse_Click", null, EventArgs.Empty);

            // the first row is "text c" of 家
            ContextMenuStrip menu = rightClickFirstRow(ReminderFixture.field<MainEditorControl>(form, "m_editorByTime"));
            // Item 2 is the one whose click completes the line, as the last assertion shows. That
            // assertion passes only if the menu resolved the first row to the 家 line rather than
            // "a".
            Assert.True(menu.Items[1].Enabled);
            menu.Items[2].PerformClick();
            menu.Close();
            Assert.True(home.data.listLines.Single().isCompleted);
        }

        [Fact]
        public void AfterARowIsRemovedTheRowMenuActsOnTheNextRowsLine()
        {
            DateTime dt = DateTime.Now.AddDays(1);
            m_fx.start(ReminderFixture.line("a", dt));
            addHome(dt);
            MainEditorControl editor = ReminderFixture.field<MainEditorControl>(show(0), "m_editorByTime");
            // Removing row "a" makes "text c" the first row, so the menu has to map to that row's
            // line and not to the removed one.
            ReminderFixture.call(editor, "removeById", "a");

            ContextMenuStrip menu = rightClickFirstRow(editor);
            Assert.True(menu.Items[1].Enabled);
            menu.Close();
        }

        [Fact]
        public void OlderPagesKeepToTheChosenCategory()
        {
            m_fx.start();
            // The older page mixes a C2 item with a C1 one. After C1 is chosen, the appended page
            // must drop "other".
            new CCompleteData() { index = 0, datas = new List<CCompleteItem>() { completed("other", "C2"), completed("old") } }.setDataToFile();
            new CCompleteData() { index = 1, datas = new List<CCompleteItem>() { completed("new") } }.setDataToFile();
            FormLogDateLine form = show(1);
            ReminderFixture.call(form, "comboClass_itmeChanged", "C1");

            Assert.Equal("new|old", texts(ReminderFixture.field<MainEditorControl>(form, "m_editorComp")));
        }

        [Fact]
        public void APageClosedDuringTheRunIsFollowedByTheOlderPage()
        {
            // The third argument makes a repeating reminder (type 1), so completing it keeps the
            // line open and each call adds another completed item.
            m_fx.start(ReminderFixture.line("a", DateTime.Now.AddDays(1), 1));
            Action complete = () => ModelData.modelMain.completeReminder("C1", "a");
            // Three completions exist before the form is first shown.
            for (int i = 0; i < 3; i++) complete();
            show(1);
            // After 101 more completions, showing the view again loads 101 rows. loadNext then
            // adds the 3 earlier ones: 101 + 3 = 104.
            for (int i = 0; i < 101; i++) complete();
            FormLogDateLine form = show(1);
            MainEditorControl editor = ReminderFixture.field<MainEditorControl>(form, "m_editorComp");
            Assert.Equal(101, editor.data.listLines.Count);
            ReminderFixture.call(editor, "loadNext");
            Assert.Equal(104, editor.data.listLines.Count);
        }

        [Fact]
        public void ChangesUploadedToTheServerShowInTheHistoryWithTheirMarksUntilItIsCleared()
        {
            // The main form is shown before the server fixture logs in.
            m_fx.start().Show();
            m_server = new ServerFixture();
            m_server.login();
            ModelMain model = ModelData.modelMain;
            model.data[0].data.listLines.Add(new DataLine() { text = "buy apples" });
            // setAllAltered marks every line for the first upload, which records the add.
            model.setAllAltered();
            model.Upload();
            // The filter skips lines with empty text, so only the new line matches.
            DataLine line = model.data[0].data.listLines.Single(m => m.text != "");
            line.text = "buy green apples";
            // Only this line is marked changed, so the second upload records an edit whose
            // difference is taken against "buy apples".
            model.addAlterContent(line.id);
            model.Upload();

            FormLogDateLine form = show(2);
            List<LabelLogLineControl> entries = form.Controls.Cast<Control>().SelectMany(m => m.Controls.OfType<LabelLogLineControl>()).ToList();
            // Newest first: the edit (action 2), shown with its new text, comes before the add
            // (action 1).
            Assert.Equal(new[] { 2, 1 }, entries.Select(m => m.actionType));
            Assert.Equal("buy green apples", entries[0].Text);
            CTimeAxisDiffItem added = ModelData.timeAxis.datas[0].difference.diffItems.Single();
            // "buy apples" → "buy green apples": "green " is inserted after "buy ", so it starts
            // at 4 with length 6. Its diffType is 1, the type that the colouring test draws as
            // added.
            Assert.Equal(new[] { 4, 6, 1 }, new[] { added.diffStartIndex, added.diffLength, added.diffType });
            Assert.Equal("buy apples", ModelData.timeAxis.datas[0].difference.oldContent);

            // Clears the server's time axis. updateSync pulls that change, and pump lets the form
            // rebuild. readContent may give null, and Assert.Empty needs a string, hence the ??
            // string.Empty.
            CHttp.HttpPostToServer("note/clear", "classIds=&isClearAllTimeAxis=true");
            model.updateSync();
            pump(300);
            Assert.Empty(form.Controls.Cast<Control>().SelectMany(m => m.Controls.OfType<LabelLogLineControl>()));
            Assert.Empty(CSerialize.readContent("timeAxis") ?? string.Empty);
        }

        // (start, length) of each segment on each wrapped line
        static List<List<int[]>> segments(LabelLogLineControl ctr)
        {
            // m_diff.listItems holds one list per wrapped line. Each inner item has nStart and
            // nLen relative to its own line. Both are read by reflection because the segment type
            // is not referenced here.
            object diff = ReminderFixture.field<object>(ctr, "m_diff");
            IList lines = (IList)diff.GetType().GetField("listItems").GetValue(diff);
            return lines.Cast<IList>().Select(l => l.Cast<object>().Select(s => new[] { (int)s.GetType().GetField("nStart").GetValue(s), (int)s.GetType().GetField("nLen").GetValue(s) }).ToList()).ToList();
        }

        static LabelLogLineControl entry(string content, params int[] diffs)
        {
            // The fixed width of 300 makes the wrap points repeatable. diffs are flat triples of
            // (start, length, type), and with none the entry gets no difference at all.
            LabelLogLineControl ctr = new LabelLogLineControl() { Width = 300 };
            CTimeAxisDiff diff = new CTimeAxisDiff() { oldContent = "old", diffItems = new List<CTimeAxisDiffItem>() };
            for (int i = 0; i < diffs.Length; i += 3)
            {
                diff.diffItems.Add(new CTimeAxisDiffItem() { diffStartIndex = diffs[i], diffLength = diffs[i + 1], diffType = diffs[i + 2] });
            }
            ctr.setData(new CTimeAxisItem() { actionType = 2, classId = "C1", className = "工作", content = content, difference = diffs.Length > 0 ? diff : null });
            return ctr;
        }

        [Fact]
        public void DifferencesAreCutAtTheWrappedLinesInOrderWithoutOverlap()
        {
            m_fx.start();
            // 12 × "abcdefghij " is 132 characters. The test needs at least three wrapped lines
            // that join back to the content, so offsets into the content map onto line offsets.
            string content = string.Concat(Enumerable.Repeat("abcdefghij ", 12));
            List<string> wrapped = ReminderFixture.field<List<string>>(entry(content), "m_listText");
            Assert.True(wrapped.Count >= 3);
            Assert.Equal(content, string.Concat(wrapped));
            int n0 = wrapped[0].Length, n1 = wrapped[1].Length;

            // a part across the first wrap is cut in two; one on the third line starts there
            List<List<int[]>> s = segments(entry(content, n0 - 3, 5, 1, n0 + n1 + 2, 4, 2));
            Assert.Equal(new[] { n0 - 3, 3 }, s[0].Single());
            Assert.Equal(new[] { 0, 2 }, s[1].Single());
            Assert.Equal(new[] { 2, 4 }, s[2].Single());

            // two parts on one line stay in order; a second part with the same start is dropped
            s = segments(entry(content, 1, 2, 1, 5, 3, 2, 5, 9, 1));
            Assert.Equal(new[] { "1,2", "5,3" }, s[0].Select(m => m[0] + "," + m[1]));
            Assert.Empty(s[1]);

            // overlapping parts are clamped to the end of the previous one
            s = segments(entry(content, 0, 6, 1, 4, 4, 2));
            // (4,4) covers 4–8 and overlaps (0,6), so it is moved to start at 6 and keeps its end:
            // (6, 2).
            Assert.Equal(new[] { "0,6", "6,2" }, s[0].Select(m => m[0] + "," + m[1]));

            // no difference: drawn plainly
            Assert.Null(ReminderFixture.field<object>(entry(content), "m_diff"));
        }

        [Fact]
        public void AddedPartsAreColouredAndDeletedPartsStruckThrough()
        {
            m_fx.start();
            LabelLogLineControl ctr = entry("keep added gone", 5, 5, 1, 11, 4, 2);
            object diff = ReminderFixture.field<object>(ctr, "m_diff");
            IList line = (IList)((IList)diff.GetType().GetField("listItems").GetValue(diff))[0];
            Func<int, string, object> get = (i, name) => line[i].GetType().GetField(name).GetValue(line[i]);
            Assert.Equal(Color.YellowGreen, get(0, "color"));
            Assert.False(((Font)get(0, "font")).Strikeout);
            Assert.True(((Font)get(1, "font")).Strikeout);
        }
    }
}
