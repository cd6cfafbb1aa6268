// Part of the sync server stand-in (see Server.cs): note/sync for notes and categories.
// GET note/sync?version=v answers what changed after version v (lines, categories, cleared
// categories, a snapshot restore, settings, user info, and the Wi-Fi list through WifiSync.cs);
// POST note/sync applies the client's upload, gives server ids for temporary ones and raises the
// account's version by one. note/clear and note/snapshot[/restore] stand for the web client's
// "clear a category" and "restore a snapshot", so that their results reach the sync reply.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyncServer
{
    // Action types shared with the client (CRetSyncUpContent.VALUE_ACTION_TYPE_*): 1 insert, 2 update, 3 delete.
    public class NoteItem
    {
        public string id;
        public int createVer;
        public int ver;
        public bool del;
        /// <summary>Line: classId, content, nextId, lineFeed, isCompleted, isRemind, remindSetting, completeList. Class: name, backColor, sort.</summary>
        public JObject detail = new JObject();
    }

    public class NoteClear
    {
        public int ver;
        public string classIds;
        public bool isClearAllTimeAxis;
    }

    public class Notes
    {
        public int lastId = 1000;
        public List<NoteItem> classes = new List<NoteItem>();
        public List<NoteItem> lines = new List<NoteItem>();
        /// <summary>Temporary client id -> server id.</summary>
        public Dictionary<string, string> tmpIds = new Dictionary<string, string>();
        public List<NoteClear> clears = new List<NoteClear>();
        public int restoreVer;
        public string snapshotDate;
        public Dictionary<string, Notes> snapshots = new Dictionary<string, Notes>();
    }

    public partial class Server
    {
        /// <summary>Wi-Fi changes after a version for the sync reply (WifiSync.cs), as syncUserWifiResult.</summary>
        static partial void wifiSyncResult(Req req, int since, ref object result);

        static bool isTemp(string id)
        {
            return id != null && id.Length > 4 && id.StartsWith("TEMP");
        }

        static string mapId(Notes n, string id)
        {
            string sid;
            return (id != null && n.tmpIds.TryGetValue(id, out sid)) ? sid : id;
        }

        /// <summary>A server id for a temporary id; lines that point at the temporary id are re-pointed.</summary>
        static string serverId(Notes n, string tmp, int ver)
        {
            string sid;
            if (!n.tmpIds.TryGetValue(tmp, out sid))
            {
                sid = (++n.lastId).ToString();
                n.tmpIds[tmp] = sid;
                foreach (NoteItem l in n.lines.Where(m => (string)m.detail["classId"] == tmp || (string)m.detail["nextId"] == tmp))
                {
                    l.detail["classId"] = mapId(n, (string)l.detail["classId"]);
                    l.detail["nextId"] = mapId(n, (string)l.detail["nextId"]);
                    l.ver = ver;
                }
            }
            return sid;
        }

        static NoteItem upsert(List<NoteItem> list, string id, int ver)
        {
            NoteItem item = list.FirstOrDefault(m => m.id == id);
            if (item == null || item.del)
            {
                list.Remove(item);
                item = new NoteItem { id = id, createVer = ver };
                list.Add(item);
            }
            item.ver = ver;
            return item;
        }

        static List<JObject> changes(List<NoteItem> list, int since, bool full, string idName)
        {
            return list.Where(m => m.ver > since && !(full && m.del)).Select(m => new JObject
            {
                [idName] = m.id,
                ["actionType"] = m.del ? 3 : (m.createVer > since ? 1 : 2),
                ["detail"] = m.detail
            }).ToList();
        }

        static object upload(Req req)
        {
            Account a = req.account;
            Notes n = a.get<Notes>("notes");
            int clientVer;
            // 客户端的版本比服务器新（服务器数据已被重置），不能合并
            if (!int.TryParse((string)req.json["version"], out clientVer) || clientVer > a.version)
            {
                throw new ServErr(409, "数据版本错误");
            }
            int ver = ++a.version;
            JArray classes = req.json["classes"] as JArray ?? new JArray();
            JArray contents = req.json["contents"] as JArray ?? new JArray();
            // 先给全部临时 id 分配服务器 id，同一次上传里的 classId / nextId 可以指向它们
            foreach (JToken t in classes.Concat(contents))
            {
                if (isTemp((string)t["clientId"]))
                {
                    serverId(n, (string)t["clientId"], ver);
                }
            }
            List<object> retClass = new List<object>();
            List<object> retContent = new List<object>();
            foreach (JToken c in classes)
            {
                string id = mapId(n, (string)c["classId"]);
                if ((int)c["actionType"] == 3)
                {
                    foreach (NoteItem item in n.classes.Where(m => m.id == id).Concat(n.lines.Where(m => (string)m.detail["classId"] == id)))
                    {
                        item.del = true;
                        item.ver = ver;
                    }
                }
                else
                {
                    NoteItem item = upsert(n.classes, id, ver);
                    item.detail["name"] = c["name"];
                    item.detail["backColor"] = c["backColor"];
                    item.detail["sort"] = c["sort"];
                }
                retClass.Add(new { classId = id, clientId = (string)c["clientId"] });
            }
            foreach (JToken c in contents)
            {
                string id = mapId(n, (string)c["cId"]);
                if ((int)c["actionType"] == 3)
                {
                    NoteItem item = n.lines.FirstOrDefault(m => m.id == id && !m.del);
                    if (item != null)
                    {
                        item.del = true;
                        item.ver = ver;
                    }
                    retContent.Add(new { cId = (string)c["cId"] });
                    continue;
                }
                string classId = mapId(n, (string)c["classId"]);
                // 客户端未改动过的默认分类没有上传过，随它的第一行建立
                if (isTemp(classId))
                {
                    classId = serverId(n, classId, ver);
                    retClass.Add(new { classId = classId, clientId = (string)c["classId"] });
                    NoteItem cls = upsert(n.classes, classId, ver);
                    cls.detail = new JObject { ["name"] = "默认", ["backColor"] = "orange", ["sort"] = 0 };
                }
                NoteItem line = upsert(n.lines, id, ver);
                line.detail = new JObject
                {
                    ["classId"] = classId,
                    ["content"] = (string)c["content"] ?? string.Empty,
                    ["nextId"] = mapId(n, (string)c["nextId"] ?? "-1"),
                    ["lineFeed"] = (int?)c["lineFeed"] ?? 0,
                    ["isCompleted"] = (int?)c["isCompleted"] ?? 0,
                    ["isRemind"] = (bool?)c["isRemind"] ?? false,
                    ["remindSetting"] = c["remindSetting"],
                    ["completeList"] = c["completeList"]
                };
                retContent.Add(new { cId = id, clientId = (string)c["clientId"] });
            }
            return new { result = true, version = ver.ToString(), syncClassResult = retClass, syncContentResult = retContent };
        }

        static object download(Req req)
        {
            Account a = req.account;
            Notes n = a.get<Notes>("notes");
            int since;
            int.TryParse(req.get("version"), out since);
            // 快照恢复之后，客户端清空本地数据，需要全部数据
            bool full = n.restoreVer > since;
            int sinceData = full ? 0 : since;
            List<NoteClear> clears = n.clears.Where(m => m.ver > since).ToList();
            object wifi = null;
            wifiSyncResult(req, since, ref wifi);
            return new
            {
                version = a.version.ToString(),
                syncUserInfoResult = a.userInfoVersion > since ? new
                {
                    isChange = true,
                    detail = new { userId = a.userId, userName = a.userName, avatar = a.avatar, lockScreenPassword = a.lockScreenPassword }
                } : null,
                syncUserSetResult = (a.settingsVersion > since && a.settings != null) ? new { isChange = true, detail = a.settings } : null,
                SnapshotRestoreResult = full ? new { snapshotDate = n.snapshotDate } : null,
                syncClearDataResult = clears.Count > 0 ? new
                {
                    classIds = string.Join(",", clears.Select(m => m.classIds)),
                    isClearAllTimeAxis = clears.Any(m => m.isClearAllTimeAxis)
                } : null,
                syncUserWifiResult = wifi,
                syncContentResult = new { datas = changes(n.lines, sinceData, full, "cId") },
                syncClassResult = new { datas = changes(n.classes, sinceData, full, "classId") }
            };
        }

        static partial void registerNoteSync()
        {
            route("note/sync", req => req.method == "POST" ? upload(req) : download(req));
            // 网页端：清空分类（classIds 逗号分隔），可同时清空时间轴
            route("note/clear", req =>
            {
                Notes n = req.account.get<Notes>("notes");
                int ver = ++req.account.version;
                List<string> ids = (req.get("classIds") ?? string.Empty).Split(',').ToList();
                foreach (NoteItem l in n.lines.Where(m => !m.del && ids.Contains((string)m.detail["classId"])))
                {
                    l.del = true;
                    l.ver = ver;
                }
                n.clears.Add(new NoteClear { ver = ver, classIds = string.Join(",", ids), isClearAllTimeAxis = req.get("isClearAllTimeAxis") == "true" });
                return new { result = true, version = ver.ToString() };
            });
            // 网页端：保存快照 / 恢复到某日的快照（snapshotDate）
            route("note/snapshot", req =>
            {
                Notes n = req.account.get<Notes>("notes");
                string date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                n.snapshots[date] = JObject.FromObject(new Notes { classes = n.classes, lines = n.lines }).ToObject<Notes>();
                return new { snapshotDate = date };
            });
            route("note/snapshot/restore", req =>
            {
                Notes n = req.account.get<Notes>("notes");
                Notes snap;
                if (!n.snapshots.TryGetValue(req.get("snapshotDate") ?? string.Empty, out snap))
                {
                    throw new ServErr(404, "没有该快照");
                }
                int ver = ++req.account.version;
                snap = JObject.FromObject(snap).ToObject<Notes>();
                n.classes = snap.classes.Where(m => !m.del).ToList();
                n.lines = snap.lines.Where(m => !m.del).ToList();
                foreach (NoteItem item in n.classes.Concat(n.lines))
                {
                    item.ver = item.createVer = ver;
                }
                n.restoreVer = ver;
                n.snapshotDate = req.get("snapshotDate");
                return new { result = true, version = ver.ToString() };
            });
        }
    }
}
