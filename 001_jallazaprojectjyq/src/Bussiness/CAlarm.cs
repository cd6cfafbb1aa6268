/*
 * Schedules the time-based reminders of every line in ModelData.modelMain and raises eventAlarm
 * when they fall due. init rebuilds the schedule, reports lines already due in one event, and
 * starts a one-second WinForms timer whose Tick calls check with the current time. check raises
 * eventAlarm for due entries and hands lines with remindRType 1 to CAlarmUrgent. It then
 * reschedules each entry through getNextTime and drops entries that have no next time.
 * CAlarmUrgent re-raises eventUgentAlarm at a set number of minutes while it still holds ids. The
 * static helpers compute recurrences on the Gregorian or Chinese lunisolar calendar and format
 * lunar dates as Chinese text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using jallaza.project.jyq.Core;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.Bussiness
{
    /// <summary>
    /// 定时提醒：到时发 eventAlarm；重要事项在处理之前每隔 importantRemindInterval 分钟再提醒一次
    /// </summary>
    public class CAlarm
    {
        /// <summary>
        /// One scheduled reminder: the data line, its category id and name, and the next moment it
        /// fires.
        /// </summary>
        class CItem
        {
            public DataLine item;
            public string idClass;
            public string textClass;
            public DateTime dtClock;
        }

        /// <summary>
        /// One static calendar instance shared by every lunar calculation and formatting helper
        /// below.
        /// </summary>
        public static ChineseLunisolarCalendar s_lunar = new ChineseLunisolarCalendar();

        /// <summary>
        /// Holds at most one entry per line id, because Add removes any entry with the same id
        /// before adding.
        /// </summary>
        List<CItem> m_list = new List<CItem>();
        /// <summary>
        /// Created on the first init and reused; clear only stops it, so a later init restarts the
        /// same timer.
        /// </summary>
        System.Windows.Forms.Timer m_timer;
        public CAlarmUrgent m_cAlarmUrgent = new CAlarmUrgent();
        public event Action<List<CRemindEvent>> eventAlarm;

        #region 调度
        /// <summary>
        /// 重新读取所有提醒，已经到时的马上发出（CMsg.init 时不响铃），其中的重要事项交给重复提醒
        /// </summary>
        public void init()
        {
            m_list.Clear();
            m_cAlarmUrgent.clear();
            DateTime dtNow = DateTime.Now;
            List<CRemindEvent> listDue = new List<CRemindEvent>();
            if (ModelData.modelMain != null)
            {
                foreach (ModelTagAndData tag in ModelData.modelMain.data)
                {
                    foreach (DataLine line in tag.data.listLines)
                    {
                        Add(line, tag.tag.id, tag.tag.text);
                        // Add, called just above, has already moved a past-due line to its next
                        // occurrence, so this branch only reports the line. The 500 ms margin also
                        // counts lines due within the next half second.
                        if (isTimeRemind(line) && getAlarmTime(line) <= dtNow.AddMilliseconds(500))
                        {
                            listDue.Add(new CRemindEvent() { id = line.id, idClass = tag.tag.id, text = line.text, textClass = tag.tag.text, dtClock = getAlarmTime(line) });
                            // remindRType 1 marks an important item that keeps nagging through
                            // CAlarmUrgent until it is removed.
                            if (line.remindSetting.remindRType == 1)
                            {
                                m_cAlarmUrgent.add(line.id, dtNow);
                            }
                        }
                    }
                }
            }
            // All lines due at startup go out as one event, ordered by their clock time.
            if (listDue.Count() > 0 && eventAlarm != null)
            {
                eventAlarm(listDue.OrderBy(m => m.dtClock).ToList());
            }
            // The guard keeps repeated init calls from adding a second Tick handler to the timer.
            if (m_timer == null)
            {
                m_timer = new System.Windows.Forms.Timer();
                m_timer.Interval = 1000;
                m_timer.Tick += (s, e) => check(DateTime.Now);
            }
            m_timer.Start();
            CAlarmWifi.init();
        }

        /// <summary>
        /// Stops scheduling and empties both lists and the WiFi polling; handlers attached to
        /// eventAlarm stay attached.
        /// </summary>
        public void clear()
        {
            if (m_timer != null)
            {
                m_timer.Stop();
            }
            m_list.Clear();
            m_cAlarmUrgent.clear();
            CAlarmWifi.clear();
        }

        /// <summary>
        /// 加入（或替换）一行的定时提醒。过了时间的重复提醒排到下一次
        /// </summary>
        public void Add(DataLine item, string idClass, string textClass)
        {
            // Removing by id first makes Add both insert and replace.
            m_list.RemoveAll(m => m.item.id == item.id);
            // 传进来的可能是副本，用数据里的那一行（之后改的文字也能显示）
            item = (ModelData.modelMain == null ? null : ModelData.modelMain.getLineItem(idClass, item.id)) ?? item;
            if (!isTimeRemind(item))
            {
                return;
            }
            DateTime dt = getAlarmTime(item);
            // A time already passed is moved to the next occurrence after now; a one-off reminder
            // then gets MinValue and is not scheduled.
            if (dt <= DateTime.Now)
            {
                dt = getNextTime(item.remindSetting, DateTime.Now);
            }
            if (dt != DateTime.MinValue)
            {
                m_list.Add(new CItem() { item = item, idClass = idClass, textClass = textClass, dtClock = dt });
            }
        }

        /// <summary>
        /// bDelAlarmWifi also clears the record of which WiFi fired this line.
        /// </summary>
        public void delById(string id, bool bDelAlarmWifi)
        {
            m_list.RemoveAll(m => m.item.id == id);
            m_cAlarmUrgent.remove(id);
            if (bDelAlarmWifi)
            {
                CAlarmWifi.delById(id);
            }
        }

        public void removeByClassId(string idClass)
        {
            // The urgent ids are removed before RemoveAll, while the matching entries can still be
            // enumerated.
            foreach (CItem it in m_list.Where(m => m.idClass == idClass))
            {
                m_cAlarmUrgent.remove(it.item.id);
            }
            m_list.RemoveAll(m => m.idClass == idClass);
        }

        /// <summary>
        /// 发出 dtNow 之前到时的提醒；重复的排到下一次
        /// </summary>
        public void check(DateTime dtNow)
        {
            // ToList takes a snapshot, so the RemoveAll further down does not disturb this
            // enumeration.
            List<CItem> listDue = m_list.Where(m => m.dtClock <= dtNow).ToList();
            if (listDue.Count() > 0)
            {
                List<CRemindEvent> listEvent = new List<CRemindEvent>();
                foreach (CItem it in listDue)
                {
                    listEvent.Add(new CRemindEvent() { id = it.item.id, idClass = it.idClass, text = it.item.text, textClass = it.textClass, dtClock = it.dtClock });
                    if (it.item.remindSetting.remindRType == 1)
                    {
                        m_cAlarmUrgent.add(it.item.id, dtNow);
                    }
                    // The next time counts from dtNow, not from the old dtClock. After a long gap,
                    // occurrences missed in between are skipped, and each entry fires once per
                    // check.
                    it.dtClock = getNextTime(it.item.remindSetting, dtNow);
                    CUpdateWinNoMain.updateRemind(it.item.id);
                }
                // One-off reminders and reminders past their end time now hold MinValue and leave
                // the schedule.
                m_list.RemoveAll(m => m.dtClock == DateTime.MinValue);
                if (eventAlarm != null)
                {
                    eventAlarm(listEvent);
                }
            }
            // Runs on every tick, even when nothing is due, so the urgent repeat keeps its own
            // interval.
            m_cAlarmUrgent.check(dtNow);
        }

        /// <summary>
        /// A line counts only if it has settings, is not marked deleted, and has a non-empty
        /// remindDateTime.
        /// </summary>
        static bool isTimeRemind(DataLine item)
        {
            return item.remindSetting != null && item.remindSetting.actionType != (int)CHttp.eActionType.delete
                && !string.IsNullOrEmpty(item.remindSetting.remindDateTime);
        }

        // 有效的提醒时间：延时在后面时是延时时间
        static DateTime getAlarmTime(DataLine item)
        {
            // If getRealTime has no value, the raw string is parsed instead; a failed parse leaves
            // MinValue.
            DateTime dt = item.remindSetting.getRealTime();
            if (dt == DateTime.MinValue)
            {
                DateTime.TryParse(item.remindSetting.remindDateTime, out dt);
            }
            DateTime dtDelay = item.remindSetting.getDelayTime();
            // The later of the two wins. For example, a reminder at 9:00 delayed to 9:10 fires at
            // 9:10, and a delay left at 8:50 is ignored.
            return dtDelay > dt ? dtDelay : dt;
        }
        #endregion

        #region 重复规则
        /// <summary>
        /// 当前这次之后（且在现在之后）的下一次提醒时间，没有为 MinValue
        /// </summary>
        public static DateTime getNextAlarm(DataLine item)
        {
            if (!isTimeRemind(item))
            {
                return DateTime.MinValue;
            }
            DateTime dtReal = item.remindSetting.getRealTime();
            // The search starts after the later of the current occurrence and now, so the result
            // is always in the future.
            return getNextTime(item.remindSetting, dtReal > DateTime.Now ? dtReal : DateTime.Now);
        }

        /// <summary>
        /// 重复序列里 dtAfter 之后的第一次，超过结束时间或不重复为 MinValue
        /// </summary>
        public static DateTime getNextTime(CRetMainContentTimer t, DateTime dtAfter)
        {
            DateTime dtStart, dtEnd;
            // Cycle types 1 to 5 are day, week, month, quarter and year; any other value, or a
            // start that does not parse, means no repeat.
            if (t.remindCycleType <= 0 || t.remindCycleType > 5 || !DateTime.TryParse(t.remindDateTime, out dtStart))
            {
                return DateTime.MinValue;
            }
            if (!DateTime.TryParse(t.remindEndTime, out dtEnd))
            {
                dtEnd = DateTime.MaxValue;
            }
            // A missing end time leaves dtEnd at MaxValue, which is no limit. An interval below 1
            // is treated as 1.
            int n = Math.Max(1, t.remindCycleInterval);
            // remindCycleSpecific is a comma list of day numbers. Non-numbers and values of 0 or
            // less are dropped, and the rest are sorted so getPeriod yields times in order. For
            // example, "5,1,x" gives [1,5].
            List<int> listSpec = string.IsNullOrEmpty(t.remindCycleSpecific) ? new List<int>() :
                t.remindCycleSpecific.Split(CChar.COMMA).Select(m => { int v; return int.TryParse(m, out v) ? v : 0; }).Where(m => m > 0).OrderBy(m => m).ToList();
            bool bLunar = t.remindDateType == 1;
            // 周期的长度（天）用来估计从第几个周期开始找
            double[] daysOfUnit = { 0, 1, 7, 29.5, 88.5, 365 };
            // p is a rough guess of how many units of n cycles have already passed, so the loop
            // does not walk from the start. For example, monthly with n=2 and dtAfter 295 days
            // after start gives 295/29.5/2=5, and minus 2 gives p=3. The margin of 2 covers month
            // lengths that are only approximate.
            int p = Math.Max(0, (int)((dtAfter - dtStart).TotalDays / daysOfUnit[t.remindCycleType] / n) - 2);
            try
            {
                // At most 1000 units are searched from p; k passed to getPeriod is p*n, so
                // interval gaps are skipped.
                for (int iMax = p + 1000; p < iMax; p++)
                {
                    foreach (DateTime dt in getPeriod(t.remindCycleType, bLunar, dtStart, p * n, listSpec))
                    {
                        // Times come in increasing order, so the first one past the end means no
                        // later one can qualify.
                        if (dt > dtEnd)
                        {
                            return DateTime.MinValue;
                        }
                        // dt >= dtStart excludes specific days that fall in the start's own week
                        // or month but before the start itself.
                        if (dt >= dtStart && dt > dtAfter)
                        {
                            return dt;
                        }
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            // Also reached when 1000 units give no hit, or when a date leaves the calendar's
            // supported range and throws ArgumentOutOfRangeException.
            return DateTime.MinValue;
        }

        // 从 dtStart 起第 k 个单位（天、周、月、季度、年）里的提醒时间，按先后排
        static IEnumerable<DateTime> getPeriod(int cycleType, bool bLunar, DateTime dtStart, int k, List<int> listSpec)
        {
            // Specific-day occurrences are built from a date plus this time of day, so they fire
            // at the start's clock time.
            TimeSpan time = dtStart.TimeOfDay;
            switch (cycleType)
            {
                case 1:
                    yield return dtStart.AddDays(k);
                    break;
                case 2:
                    // Without specific days, a weekly reminder repeats on the start's own weekday
                    // every 7*k days.
                    if (listSpec.Count() == 0)
                    {
                        yield return dtStart.AddDays(7 * k);
                        break;
                    }
                    // 周一是一周的开始，1..7 表示周一到周日
                    DateTime dtMonday = dtStart.Date.AddDays(-(((int)dtStart.DayOfWeek + 6) % 7) + 7 * k);
                    // The Monday is found as (DayOfWeek+6)%7 days back. A Wednesday start gives
                    // (3+6)%7=2, so two days back. Values above 7 are ignored.
                    foreach (int d in listSpec.Where(m => m <= 7))
                    {
                        yield return dtMonday.AddDays(d - 1) + time;
                    }
                    break;
                case 3:
                case 4:
                    // A quarter is three months per unit.
                    int months = cycleType == 4 ? 3 * k : k;
                    if (listSpec.Count() == 0)
                    {
                        // Without specific days the start's day of month is kept; AddMonths clamps
                        // it to the last valid day of shorter months.
                        yield return bLunar ? s_lunar.AddMonths(dtStart, months) : dtStart.AddMonths(months);
                        break;
                    }
                    if (bLunar)
                    {
                        // Goes back to lunar day 1 of the start's month, then adds months.
                        // Specific days beyond the 29 or 30 days of that lunar month are skipped.
                        // For example, [1,15] yields lunar 1st and 15th.
                        DateTime dtMonth = s_lunar.AddMonths(dtStart.Date.AddDays(1 - s_lunar.GetDayOfMonth(dtStart)), months);
                        int y = s_lunar.GetYear(dtMonth), m = s_lunar.GetMonth(dtMonth);
                        foreach (int d in listSpec.Where(v => v <= s_lunar.GetDaysInMonth(y, m)))
                        {
                            yield return dtMonth.AddDays(d - 1) + time;
                        }
                    }
                    else
                    {
                        // Gregorian version: days beyond the month's length are skipped, so 31
                        // gives nothing in April instead of moving to May.
                        DateTime dtMonth = new DateTime(dtStart.Year, dtStart.Month, 1).AddMonths(months);
                        foreach (int d in listSpec.Where(v => v <= DateTime.DaysInMonth(dtMonth.Year, dtMonth.Month)))
                        {
                            yield return dtMonth.AddDays(d - 1) + time;
                        }
                    }
                    break;
                case 5:
                    // Yearly repeats keep the month and day; lunar years go through addLunarYears
                    // so leap months are handled.
                    yield return bLunar ? addLunarYears(dtStart, k) : dtStart.AddYears(k);
                    break;
            }
        }

        /// <summary>
        /// 农历加 n 年：同一个农历月日，闰月按它所闰的月算，日子大于当月天数取最后一天
        /// </summary>
        public static DateTime addLunarYears(DateTime dt, int n)
        {
            // In a leap year the calendar numbers the leap month as leap, and later months shift
            // up by one. With leap=5, month 5 is the leap fourth month, so realMonth is 4. If the
            // target year has leap1=3, realMonth 4 maps to m1=5. Day 30 in a 29-day month becomes
            // 29.
            int y = s_lunar.GetYear(dt), m = s_lunar.GetMonth(dt), d = s_lunar.GetDayOfMonth(dt);
            int leap = s_lunar.GetLeapMonth(y);
            int realMonth = (leap > 0 && m >= leap) ? m - 1 : m;
            int y1 = y + n;
            int leap1 = s_lunar.GetLeapMonth(y1);
            int m1 = (leap1 > 0 && realMonth >= leap1) ? realMonth + 1 : realMonth;
            int d1 = Math.Min(d, s_lunar.GetDaysInMonth(y1, m1));
            return s_lunar.ToDateTime(y1, m1, d1, dt.Hour, dt.Minute, dt.Second, 0);
        }

        /// <summary>
        /// Indexed by realMonth-1, by the tens digit of the day, and by the units digit of the day.
        /// </summary>
        static readonly string[] s_strLunarMonth = { "正", "二", "三", "四", "五", "六", "七", "八", "九", "十", "冬", "腊" };
        static readonly string[] s_strLunarDay10 = { "初", "十", "廿", "三" };
        static readonly string[] s_strNum = { "十", "一", "二", "三", "四", "五", "六", "七", "八", "九" };

        // 农历日子，例如 初一、十五、廿三、三十
        public static string getLunarDayStr(int d)
        {
            // The tables alone would give "十十" for 10 and "廿十" for 20, so these cases are fixed.
            // Other days compose, such as 15 giving "十五" and 23 giving "廿三".
            if (d == 10) return "初十";
            if (d == 20) return "二十";
            if (d == 30) return "三十";
            return s_strLunarDay10[d / 10] + s_strNum[d % 10];
        }

        // 农历月日，例如 闰四月初五
        public static string getLunarStr(DateTime dt)
        {
            try
            {
                int y = s_lunar.GetYear(dt), m = s_lunar.GetMonth(dt);
                int leap = s_lunar.GetLeapMonth(y);
                int realMonth = (leap > 0 && m >= leap) ? m - 1 : m;
                // "闰" is added only to the leap month itself; realMonth picks the ordinary month
                // name it repeats. A date out of the calendar's range returns an empty string.
                return (leap > 0 && m == leap ? "闰" : string.Empty) + s_strLunarMonth[realMonth - 1] + "月" + getLunarDayStr(s_lunar.GetDayOfMonth(dt));
            }
            catch (ArgumentOutOfRangeException)
            {
                return string.Empty;
            }
        }
        #endregion
    }

    /// <summary>
    /// 重要事项的重复提醒：还有没处理的重要事项时，每隔 importantRemindInterval 分钟发一次 eventUgentAlarm
    /// </summary>
    public class CAlarmUrgent
    {
        /// <summary>
        /// Ids of important items that have fired and are still waiting to be handled.
        /// </summary>
        HashSet<string> m_setIds = new HashSet<string>();
        /// <summary>
        /// Time of the last add or last urgent alarm. Each add restarts the wait.
        /// </summary>
        DateTime m_dtLast = DateTime.MinValue;
        public event Action eventUgentAlarm;

        public void add(string id, DateTime dtNow)
        {
            m_setIds.Add(id);
            m_dtLast = dtNow;
        }

        public void remove(string id)
        {
            m_setIds.Remove(id);
        }

        public void clear()
        {
            // Empties the ids but keeps m_dtLast, which matters only once new ids are added, and
            // add resets it.
            m_setIds.Clear();
        }

        public void check(DateTime dtNow)
        {
            // The interval comes from settings, or 5 minutes when settings are missing or hold 0
            // or less. For example, last at 10:00 with 5 fires at the first check at or after
            // 10:05, and only while ids remain.
            int nMinutes = (ModelData.setting != null && ModelData.setting.importantRemindInterval > 0) ? ModelData.setting.importantRemindInterval : 5;
            if (m_setIds.Count() > 0 && dtNow >= m_dtLast.AddMinutes(nMinutes))
            {
                m_dtLast = dtNow;
                if (eventUgentAlarm != null)
                {
                    eventUgentAlarm();
                }
            }
        }
    }
}
