using System;

namespace jallaza.project.jyq.Models
{
    /// <summary>
    /// 便签的提醒设置（服务器字段名）
    /// </summary>
    public class CRetMainContentTimer
    {
        public int actionType;               //2.修改 3.清除
        public int remindRType;              //1.重要事项
        public int remindDateType;           //0.公历 1.农历
        public int remindCycleType;          //0.永不 1.天 2.周 3.月 4.季度 5.年
        /// <summary>
        /// At 1 the row text shows no count. Only values above 1 appear, as in "每2个月".
        /// </summary>
        public int remindCycleInterval = 1;  //每n个周期
        public string remindCycleSpecific;   //周几/几号，逗号分隔
        public string remindDateTime;        //设定的提醒时间
        public string remindRealDateTime;    //当前这次的提醒时间
        public string remindTimeNotOutdate;  //未过期的提醒时间
        public string remindEndTime;         //重复结束时间
        public string remindDelayTime;       //延时到的时间
        public string connectWifiIds;        //WiFi提醒，逗号分隔
        public int connectWifiType;          //0.连接时 1.断开时
        public int remindWifiStatus;         //WiFi提醒状态 CRetUserItemDetail.RM_WF_ST_*
        public string remindWifiDateTime;    //WiFi提醒触发时间
        public bool bCurWifiRemind;

        static DateTime parse(string str)
        {
            DateTime dt;
            // Null, empty or unparsable text gives MinValue rather than an exception. Callers
            // treat MinValue as "not set".
            return DateTime.TryParse(str, out dt) ? dt : DateTime.MinValue;
        }

        //当前这次的提醒时间
        public DateTime getRealTime()
        {
            return parse(remindRealDateTime);
        }

        //今天的提醒时刻
        public DateTime getTimeRealToday()
        {
            // Only the time of day is kept. An unparsable real time gives midnight today.
            return DateTime.Today + getRealTime().TimeOfDay;
        }

        //延时时间，没有则为 MinValue
        public DateTime getDelayTime()
        {
            // MinValue here never wins over the real time in DataLine.getAlarmTime.
            return parse(remindDelayTime);
        }
    }
}
