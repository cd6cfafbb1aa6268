/*
 * Defines an editor line's stored fields and copyNew. height and bSel are UI-only and skipped by
 * JSON.
 */
using System;
using jallaza.project.jyq.Tools;
using Newtonsoft.Json;

namespace jallaza.project.jyq.Models
{
    /// <summary>
    /// 编辑器中的一行。空文本的行是行间距（空白行）
    /// </summary>
    public partial class DataLine
    {
        /// <summary>
        /// Each new line gets a fresh id; copies made by copyNew keep the original's.
        /// </summary>
        public string id = CCommon.CreateId();
        public string text = string.Empty;
        // 下一个非空行的 id，没有为 "-1"
        public string nextId = "-1";
        public bool isCompleted;
        // 行上显示的提醒时间
        public string strTimer = string.Empty;
        public CRetMainContentTimer remindSetting;
        // 行高缓存，0 表示未测量
        [JsonIgnore]
        public int height;
        // 多选
        [JsonIgnore]
        public bool bSel;

        /// <summary>
        /// 复制一行，提醒设置也复制一份，修改副本不影响原行
        /// </summary>
        public DataLine copyNew()
        {
            // Shallow copy, so completedList is shared with the original; only remindSetting is
            // deep-copied, by a JSON round trip.
            DataLine ret = (DataLine)this.MemberwiseClone();
            if (remindSetting != null)
            {
                ret.remindSetting = JsonConvert.DeserializeObject<CRetMainContentTimer>(JsonConvert.SerializeObject(remindSetting));
            }
            return ret;
        }
    }
}
