namespace jallaza.project.jyq.Core
{
    /// <summary>
    /// 便签详情的常量：WiFi 提醒状态 remindWifiStatus
    /// </summary>
    public partial class CRetUserItemDetail
    {
        /// <summary>
        /// Values of remindWifiStatus. 0, the int default, means waiting.
        /// </summary>
        public const int RM_WF_ST_NO = 0;  //等待
        public const int RM_WF_ST_RM = 1;  //已提醒，未处理
        public const int RM_WF_ST_WK = 2;  //已完成
        public const int RM_WF_ST_OT = 3;  //已过期
    }
}
