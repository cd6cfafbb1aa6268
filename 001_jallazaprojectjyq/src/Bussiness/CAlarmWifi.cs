/*
 * Fires WiFi-based reminders when the connected network changes. A thread-pool timer polls the
 * current SSID every three seconds by running netsh and comparing it to the last value seen. A
 * change is posted to the SynchronizationContext captured in init, or run on the timer thread if
 * there was none. onWifiChanged matches the old and new names against ModelData.wifiData, marks
 * each matching line as reminded, saves once, and raises eventAlarm. dicTmpWifiIds is always
 * accessed under its own lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using jallaza.project.jyq.Core;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.Bussiness
{
    /// <summary>
    /// WiFi 提醒：每隔几秒查一次当前连接的 WiFi，连上或断开时发出用到它的提醒
    /// </summary>
    public class CAlarmWifi
    {
        /// <summary>
        /// Static, so handlers stay attached across clear and init.
        /// </summary>
        public static event Action<List<CRemindEvent>> eventAlarm;
        // 已经提醒过的行 id -> 触发它的 WiFi id
        public static Dictionary<string, string> dicTmpWifiIds = new Dictionary<string, string>();

        /// <summary>
        /// Last SSID seen; null until the first successful poll after init.
        /// </summary>
        static string s_curWifi;
        static System.Threading.Timer s_timer;
        /// <summary>
        /// Captured from the thread that calls init, so a change handled through it runs on that
        /// thread.
        /// </summary>
        static SynchronizationContext s_context;

        public static void init()
        {
            ModelData.wifiData = CWifiData.readFromFile();
            ModelData.wifiData.uploadTmp();
            s_context = SynchronizationContext.Current;
            s_curWifi = null;
            if (s_timer == null)
            {
                s_timer = new System.Threading.Timer(poll);
            }
            // A due time of 0 polls at once, then every 3000 ms; Change also restarts a timer
            // stopped by clear.
            s_timer.Change(0, 3000);
        }

        public static void clear()
        {
            if (s_timer != null)
            {
                // Infinite stops the callbacks without disposing the timer, so init can reuse it.
                s_timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        /// <summary>
        /// 当前连接的 WiFi 名称，没有连接为空，查不到为 null
        /// </summary>
        public static string getCurWifi()
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo("netsh", "wlan show interfaces");
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                info.RedirectStandardOutput = true;
                using (Process p = Process.Start(info))
                {
                    string strOut = p.StandardOutput.ReadToEnd();
                    // Output is read to the end before WaitForExit, so a full output pipe cannot
                    // block the child process.
                    p.WaitForExit();
                    foreach (string line in strOut.Split('\n'))
                    {
                        // Only the text before the first colon is compared, and it must equal
                        // "SSID" exactly. A "BSSID" line therefore does not match. No match
                        // returns empty, meaning not connected.
                        int index = line.IndexOf(':');
                        if (index > 0 && line.Substring(0, index).Trim() == "SSID")
                        {
                            return line.Substring(index + 1).Trim();
                        }
                    }
                    return string.Empty;
                }
            }
            catch (Exception e)
            {
                Log.Debug("CAlarmWifi", e.Message);
                return null;
            }
        }

        static void poll(object state)
        {
            string strCur = getCurWifi();
            // A failed query (null) is ignored and keeps the previous state, as does an unchanged
            // name.
            if (strCur == null || strCur == s_curWifi)
            {
                return;
            }
            string strOld = s_curWifi;
            s_curWifi = strCur;
            // The first reading after init only sets the baseline and fires nothing.
            if (strOld == null)
            {
                return;
            }
            if (s_context != null)
            {
                s_context.Post(m => onWifiChanged(strOld, strCur), null);
            }
            else
            {
                onWifiChanged(strOld, strCur);
            }
        }

        /// <summary>
        /// 从 strOld 换到 strNew：断开 strOld 的提醒和连接 strNew 的提醒到时
        /// </summary>
        public static void onWifiChanged(string strOld, string strNew)
        {
            List<CRemindEvent> listEvent = new List<CRemindEvent>();
            if (ModelData.modelMain == null)
            {
                return;
            }
            // The empty-name guard means an empty name from a disconnect matches no stored WiFi.
            CWifiItem wifiOld = ModelData.wifiData.data.Find(m => !string.IsNullOrEmpty(strOld) && m.name == strOld);
            CWifiItem wifiNew = ModelData.wifiData.data.Find(m => !string.IsNullOrEmpty(strNew) && m.name == strNew);
            for (int i = 0; i < ModelData.modelMain.data.Count(); i++)
            {
                ModelTagAndData tag = ModelData.modelMain.data[i];
                for (int j = 0; j < tag.data.listLines.Count(); j++)
                {
                    DataLine line = tag.data.listLines[j];
                    CRetMainContentTimer t = line.remindSetting;
                    // Skips lines without settings, deleted lines, lines with no WiFi ids, and
                    // lines whose status is already RM_WF_ST_WK or RM_WF_ST_OT.
                    if (t == null || t.actionType == (int)CHttp.eActionType.delete || string.IsNullOrEmpty(t.connectWifiIds)
                        || t.remindWifiStatus == CRetUserItemDetail.RM_WF_ST_WK || t.remindWifiStatus == CRetUserItemDetail.RM_WF_ST_OT)
                    {
                        continue;
                    }
                    // connectWifiType 0 fires on connecting to the new network; any other value
                    // fires on leaving the old one.
                    CWifiItem wifi = t.connectWifiType == 0 ? wifiNew : wifiOld;
                    if (wifi == null || !t.connectWifiIds.Split(CChar.COMMA).Contains(wifi.wifiId))
                    {
                        continue;
                    }
                    DateTime dtNow = DateTime.Now;
                    // The status and its time in "yyyy-MM-dd HH:mm:ss" are stored on the line, and
                    // addAlterContent registers the id before the single save below.
                    t.remindWifiStatus = CRetUserItemDetail.RM_WF_ST_RM;
                    t.remindWifiDateTime = dtNow.ToString("yyyy-MM-dd HH:mm:ss");
                    t.bCurWifiRemind = false;
                    lock (dicTmpWifiIds)
                    {
                        dicTmpWifiIds[line.id] = wifi.wifiId;
                    }
                    ModelData.modelMain.addAlterContent(line.id);
                    listEvent.Add(new CRemindEvent() { id = line.id, idClass = tag.tag.id, text = line.text, textClass = tag.tag.text, dtClock = dtNow });
                }
            }
            // Saving and raising the event happen once per change, and only if at least one line
            // fired.
            if (listEvent.Count() > 0)
            {
                ModelData.modelMain.saveFileAndServ();
                if (eventAlarm != null)
                {
                    eventAlarm(listEvent);
                }
            }
        }

        public static void delById(string id)
        {
            lock (dicTmpWifiIds)
            {
                dicTmpWifiIds.Remove(id);
            }
        }

        /// <summary>
        /// 本地新加的 WiFi 同步后有了服务器 id，提醒里的临时 id 换成它
        /// </summary>
        public static void updateTmpWifiId(string oldId, string newId)
        {
            // The WiFi list is updated and saved first; then every line fired by the old id points
            // to the new one. Keys are copied with ToList before the dictionary is written.
            ModelData.wifiData.replaceId(oldId, newId);
            ModelData.wifiData.saveToFile();
            lock (dicTmpWifiIds)
            {
                foreach (string key in dicTmpWifiIds.Where(m => m.Value == oldId).Select(m => m.Key).ToList())
                {
                    dicTmpWifiIds[key] = newId;
                }
            }
        }
    }
}
