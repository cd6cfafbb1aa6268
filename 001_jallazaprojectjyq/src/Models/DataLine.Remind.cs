/*
 * Handles the reminder on one editor line. The local setRemindSetting stores or clears a setting
 * and rebuilds the display text, while the sync overload only stores what the server sent.
 * initRemindStr turns the setting into strTimer: WiFi names for WiFi reminders, otherwise a date
 * with an optional repeat suffix. isOutdate and getDelayStr read the same setting. AddCompleteItem
 * records a completion twice: in completedList with the reminder time it answered, and in the
 * local completed list through CCompleteData.addNew.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.Core;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.Models
{
    /// <summary>
    /// 一行的提醒部分
    /// </summary>
    public partial class DataLine
    {
        // 未上传的完成记录
        public List<CUCompleteItem> completedList = new List<CUCompleteItem>();

        /// <summary>
        /// Indexed by remindCycleType; index 0 stays empty because 0 means no repeat.
        /// </summary>
        static readonly string[] s_strCycle = { string.Empty, "天", "周", "月", "季度", "年" };

        /// <summary>
        /// null 表示清除：提醒设置保留，actionType 置为 3
        /// </summary>
        public void setRemindSetting(CRetMainContentTimer val)
        {
            if (val == null)
            {
                // The object is kept and only flagged, so the deletion can still be sent; with no
                // setting, nothing changes.
                if (remindSetting != null)
                {
                    remindSetting.actionType = (int)CHttp.eActionType.delete;
                }
            }
            else
            {
                val.actionType = 2;
                remindSetting = val;
            }
            initRemindStr();
        }

        /// <summary>
        /// 同步下来的提醒设置。合并结束后主线程重新读取全部提醒（WM_MAIN_RIGHT_COUNTT）
        /// </summary>
        public void setRemindSetting(CRetMainContent item, int tagIndex, int lineIndex)
        {
            // Kept only when the detail marks it as a reminder; strTimer is not rebuilt here.
            remindSetting = (item.detail != null && item.detail.isRemind) ? item.detail.remindSetting : null;
        }

        bool isRemindActive()
        {
            return remindSetting != null && remindSetting.actionType != (int)CHttp.eActionType.delete;
        }

        bool isTimeRemind()
        {
            return isRemindActive() && !string.IsNullOrEmpty(remindSetting.remindDateTime);
        }

        /// <summary>
        /// 行上显示的提醒文字
        /// </summary>
        public void initRemindStr()
        {
            strTimer = string.Empty;
            if (!isRemindActive())
            {
                return;
            }
            CRetMainContentTimer t = remindSetting;
            // WiFi reminders take precedence over a date. Ids missing from wifiData are skipped,
            // and the alias wins over the network name.
            if (!string.IsNullOrEmpty(t.connectWifiIds))
            {
                List<string> names = new List<string>();
                foreach (string id in t.connectWifiIds.Split(CChar.COMMA))
                {
                    CWifiItem wifi = ModelData.wifiData.data.Find(m => m.wifiId == id);
                    if (wifi != null)
                    {
                        names.Add(string.IsNullOrEmpty(wifi.alias) ? wifi.name : wifi.alias);
                    }
                }
                strTimer = (t.connectWifiType == 0 ? "连接WiFi时提醒：" : "断开WiFi时提醒：") + string.Join(",", names);
                return;
            }
            if (string.IsNullOrEmpty(t.remindDateTime))
            {
                return;
            }
            if (string.IsNullOrEmpty(t.remindRealDateTime))
            {
                // Fills the current reminder time from the set time, which changes the stored
                // setting.
                t.remindRealDateTime = t.remindDateTime;
            }
            DateTime dt = t.getRealTime();
            if (t.remindDateType == 1)
            {
                strTimer = "农历" + CAlarm.getLunarStr(dt) + dt.ToString(" HH:mm");
            }
            else
            {
                strTimer = dt.ToString("yyyy-MM-dd HH:mm");
            }
            // Example: type 3 with interval 2 appends the interval, the extra suffix used only for
            // type 3, and s_strCycle[3]; with interval 1, only the unit follows.
            if (t.remindCycleType > 0 && t.remindCycleType < s_strCycle.Length)
            {
                strTimer += " 每" + (t.remindCycleInterval > 1 ? t.remindCycleInterval.ToString() + (t.remindCycleType == 3 ? "个" : string.Empty) : string.Empty)
                    + s_strCycle[t.remindCycleType];
            }
        }

        // 有效的提醒时间：延时在后面时是延时时间
        DateTime getAlarmTime()
        {
            DateTime dt = remindSetting.getRealTime();
            DateTime dtDelay = remindSetting.getDelayTime();
            // Example: real 09:00 and delay 09:30 gives 09:30; with no delay the parse gives
            // MinValue, so the real time wins.
            return dtDelay > dt ? dtDelay : dt;
        }

        public bool isOutdate()
        {
            if (!isRemindActive())
            {
                return false;
            }
            if (!string.IsNullOrEmpty(remindSetting.connectWifiIds))
            {
                // WiFi reminders go out of date only by their status flag, never by clock time.
                return remindSetting.remindWifiStatus == CRetUserItemDetail.RM_WF_ST_OT;
            }
            return isTimeRemind() && getAlarmTime() < DateTime.Now;
        }

        public string getDelayStr()
        {
            // Shown only while the delay is later than the current reminder time.
            if (isTimeRemind() && remindSetting.getDelayTime() > remindSetting.getRealTime())
            {
                return remindSetting.getDelayTime().ToString("yyyy-MM-dd HH:mm");
            }
            return string.Empty;
        }

        /// <summary>
        /// 记录一次完成：上传用的 completedList，和本地的已完成列表
        /// </summary>
        public void AddCompleteItem()
        {
            CUCompleteItem item = new CUCompleteItem()
            {
                completeTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                remindTime = isTimeRemind() ? remindSetting.remindRealDateTime : string.Empty
            };
            completedList.Add(item);
            // Finds the owning tag by reference; with no match, the class id is left empty.
            ModelTagAndData tag = ModelData.modelMain == null ? null : ModelData.modelMain.data.Find(m => m.data.listLines.Contains(this));
            CCompleteData.addNew(new CCompleteItem()
            {
                id = id,
                classId = tag == null ? string.Empty : tag.tag.id,
                text = text,
                completeTime = item.completeTime
            });
        }
    }
}
