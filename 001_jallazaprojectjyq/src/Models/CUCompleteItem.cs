namespace jallaza.project.jyq.Models
{
    /// <summary>
    /// 一次完成的记录，随行上传
    /// </summary>
    public class CUCompleteItem
    {
        /// <summary>
        /// Same "yyyy-MM-dd HH:mm:ss" string as the local completed list entry.
        /// </summary>
        public string completeTime;  //完成时间
        /// <summary>
        /// Empty string, not null, for reminds that are not time based.
        /// </summary>
        public string remindTime;    //完成的那次提醒时间，非定时提醒为空
    }
}
