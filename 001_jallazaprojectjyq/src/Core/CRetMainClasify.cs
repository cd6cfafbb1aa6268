/*
 * Holds one downloaded category change. Detail carries the name, sort order and color, and the
 * delete constant reuses the shared action numbering.
 */
namespace jallaza.project.jyq.Core
{
    /// <summary>
    /// 下载 GET /note/sync 中的一个分类，删除时 detail 可为空
    /// </summary>
    public class CRetMainClasify
    {
        public const int VALUE_ACTION_TYPE_D = CRetSyncUpContent.VALUE_ACTION_TYPE_D;

        public string classId;
        public int actionType;
        public CRetMainClasifyDetail detail;
    }

    public class CRetMainClasifyDetail
    {
        public string name;
        public int sort;
        public string backColor;
    }
}
