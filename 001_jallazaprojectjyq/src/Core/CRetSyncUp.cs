using System.Collections.Generic;

namespace jallaza.project.jyq.Core
{
    /// <summary>
    /// 上传 POST /note/sync 的返回：是否成功、新版本号、临时 id 与服务器 id 的对应
    /// </summary>
    public class CRetSyncUp
    {
        public bool result;
        public string version;
        public List<CRetSyncUpClass> syncClassResult = new List<CRetSyncUpClass>();
        public List<CRetSyncUpContent> syncContentResult = new List<CRetSyncUpContent>();
    }

    /// <summary>
    /// 上传的一个分类：服务器 id 和上传时的临时 id（非新建时为空）
    /// </summary>
    public class CRetSyncUpClass
    {
        public string classId;
        public string clientId;
    }

    /// <summary>
    /// 上传的一行：服务器 id 和上传时的临时 id（非新建时为空）
    /// </summary>
    public class CRetSyncUpContent
    {
        // 操作类型 1 新建 2 修改 3 删除，各同步类共用这套编号
        public const int VALUE_ACTION_TYPE_I = 1;
        public const int VALUE_ACTION_TYPE_U = 2;
        public const int VALUE_ACTION_TYPE_D = 3;

        public string cId;
        public string clientId;
    }
}
