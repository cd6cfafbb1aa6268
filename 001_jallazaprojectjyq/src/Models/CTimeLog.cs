/*
 * Holds a total count, the last sequence id and a list of time-axis items.
 */
using System.Collections.Generic;

namespace jallaza.project.jyq.Models
{
    public class CTimeLog
    {
        public int count;/*总条数*/
        public string tIdLast;/*最后的序号*/
        public List<BLL.CTimeAxisItem> data;
    }
}
