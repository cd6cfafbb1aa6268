/*
 * Tests for timed reminders. CAlarm.getNextAlarm is checked for each repeat kind by wrapping a
 * CRetMainContentTimer in a throwaway DataLine. The alarm's check method is called with chosen
 * times, and its events are collected. Completion goes through
 * ModelData.modelMain.completeReminder and is read back with ReminderFixture.get. The reminder
 * dialog FormAddTimer is driven through its private handlers by openTimer. openTimer queues the
 * test's action on Application.Idle before calling the line's clock-button handler, so the action
 * runs once the loop idles with the dialog open. If the action leaves the dialog visible,
 * openTimer closes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;
using Xunit;

namespace jallaza.project.jyq.Tests
{
    /// <summary>
    /// Timed reminders on a line: the repeat rules of CAlarm, setting a reminder, completing it.
    /// </summary>
    public class TimerTests : IDisposable
    {
        ReminderFixture m_fx = new ReminderFixture();

        public void Dispose()
        {
            m_fx.Dispose();
        }

        /// <summary>
        /// Sets both the reminder time and the real time to start. Cycle type 0 is a one-off (next
        /// gives "none"). dateType 1 is used for the lunar cases, and an empty end means no end
        /// time.
        /// </summary>
        static CRetMainContentTimer timer(string start, int cycleType, int interval = 1, string specific = "", int dateType = 0, string end = "")
        {
            return new CRetMainContentTimer()
            {
                remindDateTime = start, remindRealDateTime = start, remindCycleType = cycleType, remindCycleInterval = interval,
                remindCycleSpecific = specific, remindDateType = dateType, remindEndTime = end
            };
        }

        /// <summary>
        /// getNextAlarm takes a line, so the setting is placed on a new one. DateTime.MinValue,
        /// meaning no next time, maps to "none".
        /// </summary>
        static string next(CRetMainContentTimer t)
        {
            DataLine line = new DataLine();
            line.setRemindSetting(t);
            DateTime dt = CAlarm.getNextAlarm(line);
            return dt == DateTime.MinValue ? "none" : ReminderFixture.str(dt);
        }

        [Fact]
        public void NextAlarmOfEachRepeatKind()
        {
            // 2030-01-01 is a Tuesday; spring festival 2030-02-03, 2031-01-23
            Assert.Equal("none", next(timer("2030-01-01 08:00:00", 0)));
            // Type 1 with interval 2: Jan 1 + 2 days = Jan 3.
            Assert.Equal("2030-01-03 08:00:00", next(timer("2030-01-01 08:00:00", 1, 2)));
            // Type 2 with no listed days repeats on the same weekday a week later: Jan 8.
            Assert.Equal("2030-01-08 08:00:00", next(timer("2030-01-01 08:00:00", 2)));
            // From Tuesday Jan 1, the next listed day in "1,3" is Wednesday Jan 2, so 3 stands for
            // Wednesday here.
            Assert.Equal("2030-01-02 08:00:00", next(timer("2030-01-01 08:00:00", 2, 1, "1,3")));
            // From Wednesday Jan 2, interval 2 skips Monday Jan 7 and goes to Monday Jan 14.
            Assert.Equal("2030-01-14 08:00:00", next(timer("2030-01-02 08:00:00", 2, 2, "1,3")));
            // Type 3 from Jan 31: February 2030 has no 31st, so the date is cut to Feb 28.
            Assert.Equal("2030-02-28 08:00:00", next(timer("2030-01-31 08:00:00", 3)));
            // With "31" given as the day, February is skipped and the next date is Mar 31.
            Assert.Equal("2030-03-31 08:00:00", next(timer("2030-01-31 08:00:00", 3, 1, "31")));
            // Type 4 moves three months: Jan 15 → Apr 15.
            Assert.Equal("2030-04-15 08:00:00", next(timer("2030-01-15 08:00:00", 4)));
            // Type 5 from the leap day Feb 29, 2028 falls back to Feb 28, 2029.
            Assert.Equal("2029-02-28 08:00:00", next(timer("2028-02-29 08:00:00", 5)));
            Assert.Equal("2031-01-23 08:00:00", next(timer("2030-02-03 08:00:00", 5, 1, "", 1)));
            // 端午 2031-06-24 (after the leap month of 2031) -> 2032-06-12
            Assert.Equal("2032-06-12 08:00:00", next(timer("2031-06-24 08:00:00", 5, 1, "", 1)));
            // lunar monthly: 正月初一 -> 二月初一 (2030-03-04)
            Assert.Equal("2030-03-04 08:00:00", next(timer("2030-02-03 08:00:00", 3, 1, "", 1)));
        }

        [Fact]
        public void NoNextAlarmAfterTheEndTime()
        {
            // The next daily time, Jan 2 08:00, is after the 20:00 end, so there is none. An end
            // equal to the next time still allows it, so the end is inclusive.
            Assert.Equal("none", next(timer("2030-01-01 08:00:00", 1, 1, "", 0, "2030-01-01 20:00:00")));
            Assert.Equal("2030-01-02 08:00:00", next(timer("2030-01-01 08:00:00", 1, 1, "", 0, "2030-01-02 08:00:00")));
        }

        [Fact]
        public void AReminderSetOnALineShowsOnItAndItsEventIsRaisedOnTime()
        {
            // start returns the main form holding the single line.
            MainForm form = m_fx.start(new DataLine() { id = "a", text = "call" });
            EditorLineControl ctr = form.mainEditor.Controls.OfType<EditorLineControl>().First(m => m.IndexInParent == 0);
            // Two minutes ahead, with the ticks dropped to whole seconds, so that str(dt)
            // round-trips and check(dt) hits the time exactly.
            DateTime dt = DateTime.Today.Add(DateTime.Now.TimeOfDay).AddMinutes(2);
            dt = dt.AddTicks(-(dt.Ticks % TimeSpan.TicksPerSecond));
            ctr.setDateTimer(timer(ReminderFixture.str(dt), 0));
            // The line shows the time to the minute.
            Assert.Equal(dt.ToString("yyyy-MM-dd HH:mm"), ReminderFixture.field<string>(ctr, "m_strTimer"));
            Assert.False(ctr.m_TimerOutDate);

            List<CRemindEvent> fired = new List<CRemindEvent>();
            // The event hands over a list of reminders, so AddRange collects them.
            FormFactory.s_CMsg.m_alarm.eventAlarm += fired.AddRange;
            // One second early nothing fires. At dt itself, line "a" of category "C1" fires.
            FormFactory.s_CMsg.m_alarm.check(dt.AddSeconds(-1));
            Assert.Empty(fired);
            FormFactory.s_CMsg.m_alarm.check(dt);
            Assert.Equal("a", fired.Single().id);
            Assert.Equal("C1", fired.Single().idClass);
        }

        [Fact]
        public void AnImportantReminderComesBackEveryIntervalUntilItIsHandled()
        {
            // Both lines were due a minute ago. Only "a" gets the fourth argument 1, which later
            // shows up as remindRType 1, so only "a" raises urgent events.
            m_fx.start(ReminderFixture.line("a", DateTime.Now.AddMinutes(-1), 0, 1), ReminderFixture.line("b", DateTime.Now.AddMinutes(-1)));
            DateTime dtNow = DateTime.Now;
            int count = 0;
            FormFactory.s_CMsg.m_alarm.m_cAlarmUrgent.eventUgentAlarm += () => count++;
            // Nothing fires at 4 minutes past dtNow, and one event fires at 5.
            FormFactory.s_CMsg.m_alarm.check(dtNow.AddMinutes(4));
            Assert.Equal(0, count);
            FormFactory.s_CMsg.m_alarm.check(dtNow.AddMinutes(5));
            Assert.Equal(1, count);
            // After "a" leaves the message panel, the check at 11 minutes raises no further event.
            FormFactory.s_CMsg.removeById("a", false);
            FormFactory.s_CMsg.m_alarm.check(dtNow.AddMinutes(11));
            Assert.Equal(1, count);
        }

        [Fact]
        public void CompletingMovesARepeatToItsNextTimeAndFinishesAOneOff()
        {
            DateTime dt = DateTime.Now.AddMinutes(-5);
            // A daily repeat, a one-off, and a line with no reminder, all due 5 minutes ago.
            m_fx.start(ReminderFixture.line("day", dt, 1), ReminderFixture.line("once", dt), new DataLine() { id = "plain", text = "x" });
            ModelData.modelMain.completeReminder("C1", "day");
            ModelData.modelMain.completeReminder("C1", "once");
            ModelData.modelMain.completeReminder("C1", "plain");

            DataLine day = ReminderFixture.get("day");
            // The daily line moves exactly one day on, stays open, and records one completion.
            Assert.Equal(ReminderFixture.str(dt.AddDays(1)), ReminderFixture.str(day.remindSetting.getRealTime()));
            Assert.False(day.isCompleted);
            Assert.Single(day.completedList);
            DataLine once = ReminderFixture.get("once");
            // The one-off's setting gets actionType 3, its timer text is emptied and the line
            // counts as completed.
            Assert.Equal(3, once.remindSetting.actionType);
            Assert.Equal("", once.strTimer);
            Assert.True(once.isCompleted);
            Assert.True(ReminderFixture.get("plain").isCompleted);
            // All three ids must be among the altered ids. Subset lets other ids be present too.
            Assert.Subset(new HashSet<string>(ModelData.modelMain.listAlterIds), new HashSet<string> { "day", "once", "plain" });
        }

        // the line's clock button; act runs inside the reminder dialog it opens and ends it
        static void openTimer(int line, Action<FormAddTimer> act)
        {
            // The handler removes itself first, so it runs once even if act lets the loop go idle
            // again.
            EventHandler idle = null;
            idle = (s, e) =>
            {
                Application.Idle -= idle;
                FormAddTimer dlg = FormFactory.s_FormAddTimer.ctrChild();
                try { act(dlg); } finally { if (dlg.Visible) ReminderFixture.call(dlg, "buttonDel_Click", null, EventArgs.Empty); }
            };
            Application.Idle += idle;
            // IndexInParent picks the row shown at that position, not the nth child control.
            ReminderFixture.call(FormFactory.getMainForm().mainEditor.Controls.OfType<EditorLineControl>().First(m => m.IndexInParent == line), "button1_MouseDown", null, null);
        }

        [Fact]
        public void TheCalendarCanBeUsedOnEveryOpeningOfTheReminderDialog()
        {
            m_fx.start(new DataLine() { id = "a", text = "call" }, new DataLine() { id = "b", text = "mail" });
            // The day after tomorrow at 09:00. Adding i hours makes line a get 09:00 and line b
            // 10:00, so each opening is checked on its own value.
            DateTime dt = DateTime.Today.AddDays(2).AddHours(9);
            for (int i = 0; i < 2; i++)
            {
                bool enabled = false;
                openTimer(i, dlg =>
                {
                    ReminderFixture.call(ReminderFixture.field<CDTPicker>(dlg, "dtCtrStart"), "Ctr_MouseDown", null, EventArgs.Empty);
                    CFormMenu<CCalendar> calendar = Application.OpenForms.OfType<CFormMenu<CCalendar>>().Single(m => m.Visible);
                    enabled = calendar.Enabled;
                    calendar.ctrChild().dtSelected = dt.AddHours(i);
                    // The Sure callback applies the picked date to the start field. The dialog's
                    // OK then writes it to the line.
                    ReminderFixture.call(calendar.ctrChild(), "callBack", CCalendar.EN_Type.Sure);
                    ReminderFixture.call(dlg, "buttonSure_Click", null, EventArgs.Empty);
                });
                Assert.True(enabled);
                Assert.Equal(ReminderFixture.str(dt.AddHours(i)), ReminderFixture.get(i == 0 ? "a" : "b").remindSetting.remindDateTime);
            }
        }

        [Fact]
        public void AReopenedRepeatKeepsItsIntervalOnOk()
        {
            DataLine line = ReminderFixture.line("a", DateTime.Now.AddDays(1), 1);
            // Interval 3 on a daily reminder must survive a reopening and OK unchanged.
            line.remindSetting.remindCycleInterval = 3;
            m_fx.start(line);
            openTimer(0, dlg => ReminderFixture.call(dlg, "buttonSure_Click", null, EventArgs.Empty));
            Assert.Equal(3, ReminderFixture.get("a").remindSetting.remindCycleInterval);
        }

        [Fact]
        public void NoHiddenListOrCalendarKeepsTheKeyboardAfterAPickInTheReminderDialog()
        {
            m_fx.start(new DataLine() { id = "a", text = "call" });
            // keys go to the window that holds the focus: a hidden one takes what is typed in the dialog and the lines
            List<Form> keeping = new List<Form>();
            // Collects open forms that are hidden yet still hold the focus. It runs after the
            // category pick, after the calendar pick, and after the dialog closes.
            Action check = () => keeping.AddRange(Application.OpenForms.Cast<Form>().Where(m => !m.Visible && m.ContainsFocus));
            openTimer(0, dlg =>
            {
                object classify = ReminderFixture.field<object>(dlg, "cbClassify");
                ReminderFixture.call(classify, "Ctr_Click", null, EventArgs.Empty);
                // A left click at (1, 1) in the category list picks its item at that point.
                ReminderFixture.call(ReminderFixture.field<CMenu>(classify, "menu"), "list_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
                check();
                ReminderFixture.call(ReminderFixture.field<CDTPicker>(dlg, "dtCtrStart"), "Ctr_MouseDown", null, EventArgs.Empty);
                ReminderFixture.call(Application.OpenForms.OfType<CFormMenu<CCalendar>>().Single(m => m.Visible).ctrChild(), "callBack", CCalendar.EN_Type.Sure);
                check();
                ReminderFixture.call(dlg, "buttonSure_Click", null, EventArgs.Empty);
            });
            check();
            Assert.Empty(keeping);
        }

        [Fact]
        public void AnImportantReminderReopenedAndMovedToAnotherCategoryStaysImportant()
        {
            m_fx.start(ReminderFixture.line("a", DateTime.Now.AddDays(1), 0, 1));
            // A second, empty category "C2" to move the line into.
            ModelTagAndData life = new ModelTagAndData();
            life.tag.id = "C2";
            ModelData.modelMain.data.Add(life);
            bool enabled = false, ticked = false;
            for (int i = 0; i < 2; i++)
            {
                // the category list of the dialog, opened on each opening; the second one moves the line
                openTimer(0, dlg =>
                {
                    object classify = dlg.GetType().GetField("cbClassify", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg);
                    ReminderFixture.call(classify, "Ctr_Click", null, EventArgs.Empty);
                    enabled = ReminderFixture.field<CMenu>(classify, "menu").Enabled;
                    ticked = ReminderFixture.field<CheckBox>(dlg, "radioEveComm").Checked;
                    ReminderFixture.call(classify, "menu_eveSel", i == 0 ? "C1" : "C2", "");
                    ReminderFixture.call(dlg, i == 0 ? "buttonDel_Click" : "buttonSure_Click", null, EventArgs.Empty);
                });
            }
            Assert.True(enabled);
            Assert.True(ticked);
            // The line is now found under C2 with remindRType still 1.
            Assert.Equal(1, ModelData.modelMain.getLineItem("C2", "a").remindSetting.remindRType);
        }
    }
}
