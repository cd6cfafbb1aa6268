// Part of the sync server stand-in (see Server.cs): the account's change history (time axis).
// note/sync uploads and note/clear are wrapped: the lines are compared before and after, and each
// line that was added, changed or deleted is recorded with what it replaced. A change is stored
// with the text to show (the old and new parts in place) and where the deleted and added parts
// lie in it. GET timeAxis/list?pageSize=&tIdLast= answers the history newest first, one page
// before tIdLast; note/clear with isClearAllTimeAxis empties it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyncServer
{
    public class TimeAxisDiffItem
    {
        public int diffStartIndex;
        public int diffLength;
        public int diffType;     // 1 added, 2 deleted
    }

    public class TimeAxisDiff
    {
        public string oldContent;
        public List<TimeAxisDiffItem> diffItems = new List<TimeAxisDiffItem>();
    }

    public class TimeAxisItem
    {
        public string tId;
        public int actionType;   // 1 insert, 2 update, 3 delete
        public string createTime;
        public string classId;
        public string className;
        public string cId;
        public string terminal;
        public int terminalId;   // 1 web, 2 PC
        public string content;
        public TimeAxisDiff difference;
    }

    public class TimeAxis
    {
        public int lastId;
        public List<TimeAxisItem> items = new List<TimeAxisItem>();
    }

    public partial class Server
    {
        // Longer changed parts than this (old length x new length) are shown as one deleted and one added part.
        const long DIFF_MAX_CELLS = 1000000;

        /// <summary>
        /// The text to show for a change from oldText to newText, with the deleted (2) and added (1)
        /// parts in order: common prefix and suffix, then a longest-common-subsequence walk.
        /// </summary>
        public static TimeAxisDiff diff(string oldText, string newText, out string content)
        {
            int p = 0;
            while (p < oldText.Length && p < newText.Length && oldText[p] == newText[p])
            {
                p++;
            }
            int s = 0;
            while (s < oldText.Length - p && s < newText.Length - p && oldText[oldText.Length - 1 - s] == newText[newText.Length - 1 - s])
            {
                s++;
            }
            string a = oldText.Substring(p, oldText.Length - p - s);
            string b = newText.Substring(p, newText.Length - p - s);
            // ops: 0 same, 1 added (from b), 2 deleted (from a)
            List<KeyValuePair<int, char>> ops = new List<KeyValuePair<int, char>>();
            if ((long)a.Length * b.Length <= DIFF_MAX_CELLS)
            {
                int[,] lcs = new int[a.Length + 1, b.Length + 1];
                for (int i = a.Length - 1; i >= 0; i--)
                {
                    for (int j = b.Length - 1; j >= 0; j--)
                    {
                        lcs[i, j] = a[i] == b[j] ? lcs[i + 1, j + 1] + 1 : Math.Max(lcs[i + 1, j], lcs[i, j + 1]);
                    }
                }
                int x = 0, y = 0;
                while (x < a.Length || y < b.Length)
                {
                    if (x < a.Length && y < b.Length && a[x] == b[y])
                    {
                        ops.Add(new KeyValuePair<int, char>(0, a[x++]));
                        y++;
                    }
                    else if (y >= b.Length || (x < a.Length && lcs[x + 1, y] >= lcs[x, y + 1]))
                    {
                        ops.Add(new KeyValuePair<int, char>(2, a[x++]));
                    }
                    else
                    {
                        ops.Add(new KeyValuePair<int, char>(1, b[y++]));
                    }
                }
            }
            else
            {
                ops.AddRange(a.Select(c => new KeyValuePair<int, char>(2, c)));
                ops.AddRange(b.Select(c => new KeyValuePair<int, char>(1, c)));
            }
            TimeAxisDiff ret = new TimeAxisDiff { oldContent = oldText };
            for (int i = 0; i < ops.Count; i++)
            {
                TimeAxisDiffItem last = ret.diffItems.LastOrDefault();
                if (ops[i].Key == 0)
                {
                    continue;
                }
                if (last != null && last.diffType == ops[i].Key && last.diffStartIndex + last.diffLength == p + i)
                {
                    last.diffLength++;
                }
                else
                {
                    ret.diffItems.Add(new TimeAxisDiffItem { diffStartIndex = p + i, diffLength = 1, diffType = ops[i].Key });
                }
            }
            content = newText.Substring(0, p) + new string(ops.Select(m => m.Value).ToArray()) + newText.Substring(newText.Length - s);
            return ret;
        }

        static void addAxis(Req req, TimeAxis t, Notes n, NoteItem line, int actionType, string content, TimeAxisDiff difference)
        {
            string classId = (string)line.detail["classId"];
            NoteItem cls = n.classes.FirstOrDefault(m => m.id == classId);
            bool pc = req.kind == "jyqpc";
            t.items.Add(new TimeAxisItem
            {
                tId = (++t.lastId).ToString(),
                actionType = actionType,
                createTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                classId = classId,
                className = cls == null ? string.Empty : (string)cls.detail["name"],
                cId = line.id,
                terminal = pc ? "PC" : "Web",
                terminalId = pc ? 2 : 1,
                content = content,
                difference = difference
            });
        }

        /// <summary>Runs a note route and records the lines it changed.</summary>
        static object recordAxis(Req req, Func<Req, object> handler)
        {
            Notes n = req.account.get<Notes>("notes");
            Dictionary<string, string> before = n.lines.Where(m => !m.del).ToDictionary(m => m.id, m => (string)m.detail["content"] ?? string.Empty);
            int ver = req.account.version;
            object ret = handler(req);
            TimeAxis t = req.account.get<TimeAxis>("timeAxis");
            if (req.path == "note/clear" && req.get("isClearAllTimeAxis") == "true")
            {
                t.items.Clear();
                return ret;
            }
            if (req.account.version == ver)
            {
                return ret;
            }
            foreach (NoteItem line in n.lines.Where(m => m.ver == req.account.version).ToList())
            {
                string oldText;
                before.TryGetValue(line.id, out oldText);
                string newText = (string)line.detail["content"] ?? string.Empty;
                if (line.del)
                {
                    if (!string.IsNullOrEmpty(oldText))
                    {
                        addAxis(req, t, n, line, 3, oldText, null);
                    }
                }
                else if (string.IsNullOrEmpty(oldText))
                {
                    if (newText.Length > 0)
                    {
                        addAxis(req, t, n, line, 1, newText, null);
                    }
                }
                else if (oldText != newText)
                {
                    string content;
                    TimeAxisDiff d = diff(oldText, newText, out content);
                    addAxis(req, t, n, line, 2, content, d);
                }
            }
            return ret;
        }

        static partial void registerTimeAxis()
        {
            foreach (string path in new string[] { "note/sync", "note/clear" })
            {
                Route r;
                if (s_routes.TryGetValue(path, out r))
                {
                    Func<Req, object> handler = r.handler;
                    route(path, req => recordAxis(req, handler), r.needLogin);
                }
            }
            route("timeAxis/list", req =>
            {
                TimeAxis t = req.account.get<TimeAxis>("timeAxis");
                int size, last;
                if (!int.TryParse(req.get("pageSize"), out size) || size <= 0)
                {
                    size = 20;
                }
                bool bLast = int.TryParse(req.get("tIdLast"), out last);
                List<TimeAxisItem> page = t.items.AsEnumerable().Reverse().Where(m => !bLast || int.Parse(m.tId) < last).Take(size).ToList();
                return new { count = t.items.Count, tIdLast = page.Count > 0 ? page.Last().tId : req.get("tIdLast"), data = page };
            });
            registerUserInfo();
        }
    }
}
