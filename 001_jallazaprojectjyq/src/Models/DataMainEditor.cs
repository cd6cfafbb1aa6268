/*
 * Holds one category's lines plus its scroll and focus position.
 */
using System.Collections.Generic;

namespace jallaza.project.jyq.Models
{
    /// <summary>
    /// 一个分类的所有行，以及滚动和焦点位置
    /// </summary>
    public class DataMainEditor
    {
        public List<DataLine> listLines = new List<DataLine>();
        // 显示的第一行
        public int dataIndex;
        // 聚焦行，-1 无
        public int dataForcusIndex = -1;
        public int dataForcusStart;
        public int dataForcusLen;

        /// <summary>
        /// Resets to the same state as a new instance: no lines, top position and no focus.
        /// </summary>
        public void clear()
        {
            listLines.Clear();
            dataIndex = 0;
            dataForcusIndex = -1;
            dataForcusStart = 0;
            dataForcusLen = 0;
        }
    }
}
