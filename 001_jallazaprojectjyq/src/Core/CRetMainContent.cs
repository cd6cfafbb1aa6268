/*
 * Holds one downloaded line change: its id and action, plus a detail with the category, text, next
 * line id, trailing blank-line count, completion flag (1 via IS_COMPLETED) and reminder settings.
 */
using jallaza.project.jyq.Models;

namespace jallaza.project.jyq.Core
{
    /// <summary>
    /// 下载 GET /note/sync 中的一行，删除时 detail 可为空
    /// </summary>
    public class CRetMainContent
    {
        public const int IS_COMPLETED = 1;

        public string cId;
        public int actionType;
        public CRetMainContentDetail detail;
    }

    public class CRetMainContentDetail
    {
        public string classId;
        public string content;
        // 下一个非空行的 id，没有为 "-1"
        public string nextId;
        // 后面空行数
        public int lineFeed;
        public int isCompleted;
        public bool isRemind;
        public CRetMainContentTimer remindSetting;
    }
}
