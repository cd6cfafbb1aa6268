/*
 * Plain data for one fired reminder, built by CAlarm and CAlarmWifi and passed to eventAlarm
 * handlers.
 */
using System;

namespace jallaza.project.jyq.Bussiness
{
    /// <summary>
    /// 到时的一条提醒
    /// </summary>
    public class CRemindEvent
    {
        public string id;
        public string idClass;
        public string text;
        public string textClass;
        public DateTime dtClock;
    }
}
