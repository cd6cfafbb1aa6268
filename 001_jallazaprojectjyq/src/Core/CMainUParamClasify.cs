/*
 * Carries one category change for upload. Its action constants alias the shared numbering in
 * CRetSyncUpContent, so category and line records use the same insert, update and delete codes.
 */
namespace jallaza.project.jyq.Core
{
    /// <summary>
    /// 上传的一个分类
    /// </summary>
    public class CMainUParamClasify
    {
        public const int VALUE_ACTION_TYPE_I = CRetSyncUpContent.VALUE_ACTION_TYPE_I;
        public const int VALUE_ACTION_TYPE_U = CRetSyncUpContent.VALUE_ACTION_TYPE_U;
        public const int VALUE_ACTION_TYPE_D = CRetSyncUpContent.VALUE_ACTION_TYPE_D;

        public int actionType;
        public string classId;
        // 新建分类的临时 id
        public string clientId;
        public string name;
        public string backColor;
        public int sort;
    }
}
