/*
 * Describes one edit: the prior text, the change kind, the start index and the change in length.
 */
namespace jallaza.project.jyq.Models
{
    public class CTimeLogDiff
    {
        public string oldContent;/*操作前的内容*/
        public int diffType;/*0代表新增，1代表修改，2代表删除*/
        public int diffStartIndex;/*修改内容后的修改区域开头索引*/
        public int diffLength;/*修改区域增减字符数*/
    }
}
