/*
 * Holds the result of one sync download: a version string plus sections for user info, settings,
 * snapshot restore, cleared data, WiFi entries, content rows and categories. Readers look at each
 * section's isChange flag, date, ids or list to decide what to apply locally.
 */
using System.Collections.Generic;
using jallaza.project.jyq.Core;
using jallaza.project.jyq.Models;

namespace jallaza.project.jyq.Tools
{
    /// <summary>
    /// 下载 GET /note/sync 的返回：某版本之后的全部变化
    /// </summary>
    public class CRetMain
    {
        public string version;
        /// <summary>
        /// The section fields with no initializer stay null when the reply leaves them out, so
        /// readers must null-check them before use.
        /// </summary>
        public CRetSyncUserInfoResult syncUserInfoResult;
        public CRetSyncUserSetResult syncUserSetResult;
        public CRetSnapshotRestoreResult SnapshotRestoreResult;
        public CRetSyncClearDataResult syncClearDataResult;
        public CRetSyncUserWifiResult syncUserWifiResult;
        /// <summary>
        /// The three list sections are created up front, so a section missing from the reply reads
        /// as an empty list instead of null.
        /// </summary>
        public CRetSyncContentResult syncContentResult = new CRetSyncContentResult();
        public CRetSyncClassResult syncClassResult = new CRetSyncClassResult();
    }

    // 用户信息（头像等）
    public class CRetSyncUserInfoResult
    {
        /// <summary>
        /// Only when this is true does detail carry user info that should be applied.
        /// </summary>
        public bool isChange;
        public CRetUserInfo detail;
    }

    // 用户设置
    public class CRetSyncUserSetResult
    {
        public bool isChange;
        public CSetting detail;
    }

    // 快照恢复：有日期时本地数据清空后重建
    public class CRetSnapshotRestoreResult
    {
        public string snapshotDate;
    }

    // 清空的分类（逗号分隔的 id）和时间轴
    public class CRetSyncClearDataResult
    {
        public string classIds;
        public bool isClearAllTimeAxis;
    }

    public class CRetSyncUserWifiResult
    {
        public List<CRetSyncUserWifiOne> datas = new List<CRetSyncUserWifiOne>();
    }

    public class CRetSyncContentResult
    {
        public List<CRetMainContent> datas = new List<CRetMainContent>();
    }

    public class CRetSyncClassResult
    {
        public List<CRetMainClasify> datas = new List<CRetMainClasify>();
    }
}
