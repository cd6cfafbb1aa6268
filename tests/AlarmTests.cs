/*
 * Tests of the reminder panel start the program with lines whose reminder times are set relative
 * to DateTime.Now, then fire the panel's non-public button handlers by reflection and read its
 * non-public fields. They check three things: which reminders the panel holds (the ids of m_data,
 * in order), which one it shows (its Text), and what became of the lines in the model. Time is
 * moved forward by calling m_alarm.check with a chosen moment instead of by waiting. xUnit makes a
 * new AlarmTests, and so a new fixture, for every test, and Dispose releases that fixture
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;
using Xunit;

namespace jallaza.project.jyq.Tests
{
    /// <summary>
    /// The program started for a guest with one category (id "C1") holding the given lines. Used by
    /// the reminder tests.
    /// </summary>
    public class ReminderFixture : TestApp
    {
        /// <summary>
        /// The callback handed to base.start gives category 0 of the model the id C1 and appends
        /// the given lines to it, so that get and the category checks can find them by that id.
        /// </summary>
        public MainForm start(params DataLine[] lines)
        {
            return base.start(new CAppConf() { bNotLoginClick = true }, () =>
            {
                ModelData.modelMain.data[0].tag.id = "C1";
                ModelData.modelMain.data[0].tag.text = "工作";
                ModelData.modelMain.data[0].data.listLines.AddRange(lines);
            });
        }

        public static string str(DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// The set time and the real time are the same moment, so a line with dt in the past is due
        /// at once. The text is "text " plus the id, which is what the panel's Text shows: line b
        /// shows "text b".
        /// </summary>
        public static DataLine line(string id, DateTime dt, int cycleType = 0, int rType = 0)
        {
            DataLine ret = new DataLine() { id = id, text = "text " + id };
            ret.setRemindSetting(new CRetMainContentTimer() { remindDateTime = str(dt), remindRealDateTime = str(dt), remindCycleType = cycleType, remindRType = rType });
            return ret;
        }

        public static DataLine get(string id)
        {
            return ModelData.modelMain.getLineItem("C1", id);
        }

        /// <summary>
        /// Only instance methods are searched, public or not. If no method has that name, GetMethod
        /// returns null and the call throws NullReferenceException; if several overloads share the
        /// name, GetMethod throws AmbiguousMatchException.
        /// </summary>
        public static void call(object target, string method, params object[] args)
        {
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        /// <summary>
        /// Only non-public instance fields are searched, unlike call, so a public field name fails
        /// here.
        /// </summary>
        public static T field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }
    }

    /// <summary>
    /// The reminder panel (CMsg) and its actions, on the program's own panel.
    /// </summary>
    public class AlarmTests : IDisposable
    {
        ReminderFixture m_fx = new ReminderFixture();

        public void Dispose()
        {
            m_fx.Dispose();
        }

        static CMsg msg()
        {
            return FormFactory.s_CMsg;
        }

        /// <summary>
        /// Gives an empty string when the panel holds no reminders.
        /// </summary>
        static string ids()
        {
            return string.Join(",", msg().m_data.Select(m => m.id));
        }

        [Fact]
        public void RemindersAlreadyDueAtStartAreInThePanelAndOneFallingDueJoinsIt()
        {
            // At start a is two hours overdue, b one minute overdue, and c is due in two minutes,
            // so only a and b are in the panel.
            m_fx.start(ReminderFixture.line("a", DateTime.Now.AddHours(-2)), ReminderFixture.line("b", DateTime.Now.AddMinutes(-1)),
                ReminderFixture.line("c", DateTime.Now.AddMinutes(2)));
            Assert.Equal("a,b", ids());
            Assert.Equal(2, FormFactory.getMainForm().toolsCtr.logoControl.msgCount);

            // A check three minutes ahead passes c's time, so c is appended after a and b.
            msg().m_alarm.check(DateTime.Now.AddMinutes(3));
            Assert.Equal("a,b,c", ids());
            Assert.Equal(3, FormFactory.getMainForm().toolsCtr.logoControl.msgCount);
        }

        // 30 分钟、60 分钟、明天、下周 are enabled only before the next regular time
        [Theory]
        [InlineData(0, "True,True,True,True")]
        [InlineData(1, "True,True,False,False")]
        [InlineData(2, "True,True,True,False")]
        public void DelayChoicesBeforeTheNextRegularTimeAreEnabled(int cycleType, string enabled)
        {
            // One reminder a minute overdue with the given cycle type. The four delay items are
            // read in menu order, so cycle type 0 leaves all four enabled, 1 turns off the last
            // two and 2 turns off only the last.
            m_fx.start(ReminderFixture.line("a", DateTime.Now.AddMinutes(-1), cycleType));
            ReminderFixture.call(msg(), "buttonDelay_Click", null, EventArgs.Empty);
            ContextMenuStrip menu = ReminderFixture.field<ContextMenuStrip>(msg(), "m_cmsDelay");
            menu.Close();
            Assert.Equal(enabled, string.Join(",", menu.Items.Cast<ToolStripItem>().Select(m => m.Enabled)));
        }

        [Fact]
        public void RemoveByIdKeepsTheShownItemAndStepsBackFromTheEnd()
        {
            DateTime dt = DateTime.Now.AddHours(-1);
            // Four overdue reminders, one minute apart, so the panel holds them in the order a, b,
            // c, d.
            m_fx.start(ReminderFixture.line("a", dt), ReminderFixture.line("b", dt.AddMinutes(1)), ReminderFixture.line("c", dt.AddMinutes(2)),
                ReminderFixture.line("d", dt.AddMinutes(3)));
            msg().Show();
            // Two steps back land on b, which is second in the list; the asserts below follow
            // m_index as the items around b are removed.
            ReminderFixture.call(msg(), "buttonPre_Click", null, EventArgs.Empty);
            ReminderFixture.call(msg(), "buttonPre_Click", null, EventArgs.Empty);
            Assert.Equal("text b", msg().Text);

            msg().removeById("a");          // before the shown one
            Assert.Equal(0, ReminderFixture.field<int>(msg(), "m_index"));
            msg().removeById("d");          // after it
            Assert.Equal(0, ReminderFixture.field<int>(msg(), "m_index"));
            Assert.Equal("text b", msg().Text);
            // After a and d are gone the list is b, c, and this step shows c, the last item, which
            // is the case where removeById must step back.
            ReminderFixture.call(msg(), "buttonNext_Click", null, EventArgs.Empty);
            msg().removeById("c");          // the shown one, last: steps back
            Assert.Equal("text b", msg().Text);
            msg().removeById("b");          // the list empties: index stays 0
            Assert.Equal(0, ReminderFixture.field<int>(msg(), "m_index"));
            Assert.Equal("", msg().Text);
        }

        [Fact]
        public void DeletingTheCategoryOfTheShownReminderShowsTheLastOneLeft()
        {
            // C2 holds b, which is due later than a. After updateInterface and Show the panel
            // shows b.
            MainForm form = m_fx.start(ReminderFixture.line("a", DateTime.Now.AddHours(-2)));
            ModelTagAndData life = new ModelTagAndData();
            life.tag.id = "C2";
            life.tag.text = "生活";
            life.data.listLines.Add(ReminderFixture.line("b", DateTime.Now.AddHours(-1)));
            ModelData.modelMain.data.Add(life);
            form.updateInterface();
            msg().Show();
            Assert.Equal("text b", msg().Text);

            // Making the second tag current and calling the delete callback removes C2 and b with
            // it. The panel then holds only a, shows it, and its category label reads C1's text.
            form.tagsControl.m_curTag = form.tagsControl.listTags[1];
            form.tagsControl.tsDelCallBack();
            Assert.Equal("a", ids());
            Assert.Equal("text a", msg().Text);
            Assert.Equal("工作", ReminderFixture.field<CLabel>(msg(), "m_labelClass").Text);
        }

        [Fact]
        public void CompletingFromThePanelMovesARepeatOnAndKeepsTheCompletion()
        {
            // With cycle type 1, completing the reminder takes it out of the panel but keeps the
            // line, whose next real time must be more than 23 hours ahead.
            m_fx.start(ReminderFixture.line("a", DateTime.Now.AddMinutes(-1), 1));
            msg().Show();
            ReminderFixture.call(msg(), "buttonComplete_Click", null, EventArgs.Empty);

            Assert.Equal("", ids());
            Assert.True(ReminderFixture.get("a").remindSetting.getRealTime() > DateTime.Now.AddHours(23));
            // The completion is read back from the last saved completion page: combinServ must
            // return true, and the page must hold a single entry, for a in C1.
            CCompleteData page = CCompleteData.getLastDataFromFile();
            Assert.True(page.combinServ());
            Assert.Equal("a", page.datas.Single().id);
            Assert.Equal("C1", page.datas.Single().classId);
        }

        [Fact]
        public void DeletingFromThePanelDeletesTheLineAndCompleteDeleteKeepsTheCompletion()
        {
            m_fx.start(ReminderFixture.line("a", DateTime.Now.AddMinutes(-2)), ReminderFixture.line("b", DateTime.Now.AddMinutes(-1)));
            msg().Show();
            // The delete click removes b from the model and from the panel, which shows that b,
            // the later reminder, was the one shown.
            ReminderFixture.call(msg(), "buttonDel_Click", null, EventArgs.Empty);
            Assert.Null(ReminderFixture.get("b"));
            Assert.Equal("a", ids());

            // Item 0 of the more-menu is fired with itself as sender. It deletes a as well, leaves
            // exactly one entry for a in dicCompleteOfDelLine and empties the panel.
            ToolStripItem compDel = ReminderFixture.field<ContextMenuStrip>(msg(), "m_cmsMore").Items[0];
            ReminderFixture.call(msg(), "buttonMore_Sel", compDel, EventArgs.Empty);
            Assert.Null(ReminderFixture.get("a"));
            Assert.Single(ModelData.modelMain.dicCompleteOfDelLine["a"]);
            Assert.Equal("", ids());
        }

        [Fact]
        public void ADelayedReminderLeavesThePanelAndComesBackAtItsNewTime()
        {
            m_fx.start(ReminderFixture.line("a", DateTime.Now.AddMinutes(-1)));
            msg().Show();
            // Firing item 0 of the delay menu takes a out of the panel at once.
            ToolStripItem min30 = ReminderFixture.field<ContextMenuStrip>(msg(), "m_cmsDelay").Items[0];
            ReminderFixture.call(msg(), "buttonDelay_Sel", min30, EventArgs.Empty);
            Assert.Equal("", ids());
            // WM_REPLACE_ALARM, as the main form handles it
            FormFactory.getMainForm().onMainMsg(CWin32Msg.WM_REPLACE_ALARM, 0, 0);

            // The delay time must lie 29 to 30 minutes from now. A check one second before it
            // leaves the panel empty, and a check exactly at it brings a back, so the moment
            // itself already counts as due.
            DateTime dtDelay = ReminderFixture.get("a").remindSetting.getDelayTime();
            Assert.InRange((dtDelay - DateTime.Now).TotalMinutes, 29, 30);
            msg().m_alarm.check(dtDelay.AddSeconds(-1));
            Assert.Equal("", ids());
            msg().m_alarm.check(dtDelay);
            Assert.Equal("a", ids());
        }
    }
}
