// Stand-in sync server, Wi-Fi part: the account's Wi-Fi list (route user/wifi: add, rename,
// delete) and its changes in the note/sync reply (syncUserWifiResult).
using System.Collections.Generic;
using System.Linq;

namespace SyncServer
{
    public class WifiList
    {
        public int nextId = 1;
        public List<WifiOne> items = new List<WifiOne>();
    }

    public class WifiOne
    {
        public string wifiId;
        public string name;
        public string alias;
        public int actionType;   // 1 insert, 2 update, 3 delete
        public int ver;          // account version of the last change
    }

    public partial class Server
    {
        static partial void registerWifiSync()
        {
            // POST actionType, wifiId (the client's id, temporary for an insert), name, alias
            route("user/wifi", req =>
            {
                WifiList list = req.account.get<WifiList>("wifi");
                int action;
                int.TryParse(req.get("actionType"), out action);
                string name = req.get("name");
                WifiOne item = list.items.Find(m => m.actionType != 3 && (m.wifiId == req.get("wifiId") || (action == 1 && m.name == name)));
                if (item == null)
                {
                    if (action != 1 || string.IsNullOrEmpty(name))
                    {
                        throw new ServErr(404, "WiFi不存在");
                    }
                    item = new WifiOne() { wifiId = "W" + list.nextId++, name = name, actionType = 1 };
                    list.items.Add(item);
                }
                else
                {
                    item.actionType = action == 3 ? 3 : 2;
                }
                item.alias = req.get("alias") ?? item.alias;
                item.ver = ++req.account.version;
                return new { wifiId = item.wifiId };
            });
        }

        static partial void wifiSyncResult(Req req, int since, ref object result)
        {
            List<WifiOne> list = req.account.get<WifiList>("wifi").items.Where(m => m.ver > since).ToList();
            if (list.Count > 0)
            {
                result = new
                {
                    datas = list.Select(m => new { actionType = m.actionType, wifiId = m.wifiId, detail = new { wifiId = m.wifiId, alias = m.alias, name = m.name } })
                };
            }
        }
    }
}
