/*
 * Holds one synced WiFi change: an action code (ACTION_I, ACTION_U or ACTION_D), the WiFi id and a
 * CWifiItem detail.
 */
using jallaza.project.jyq.Models;

namespace jallaza.project.jyq.Core
{
    /// <summary>
    /// 同步下来的一条 WiFi 变更
    /// </summary>
    public class CRetSyncUserWifiOne
    {
        public const int ACTION_I = 1;
        public const int ACTION_U = 2;
        public const int ACTION_D = 3;

        public int actionType;
        public string wifiId;
        public CWifiItem detail;
    }
}
