using System.Collections.Generic;

namespace jallaza.project.jyq.BLL
{
    /// <summary>
    /// 时间轴（操作历史）的一条记录
    /// </summary>
    public class CTimeAxisItem
    {
        /// <summary>
        /// Format is not checked here; the value is only carried and shown.
        /// </summary>
        public string tId;/*序号*/
        public int actionType;/*操作类型：1.新增,2.修改,3.删除*/
        public string createTime;/*操作时间*/
        public string className;/*分类名称*/
        public string classId;/*分类ID*/
        public string cId;/*内容ID*/
        public string terminal;/*操作机器*/
        public int terminalId;/*终端：1 web,2 PC,3 iOS,4 安卓,5 M站,6 iPad,7 Mac*/
        public string content;/*显示的内容（修改时包含被删除的部分）*/
        public CTimeAxisDiff difference;/*修改前后的区别*/
    }

    /// <summary>
    /// 修改前的内容和各处的区别
    /// </summary>
    public class CTimeAxisDiff
    {
        public string oldContent;/*操作前的内容*/
        public List<CTimeAxisDiffItem> diffItems;
    }

    /// <summary>
    /// 一处区别：在显示内容里的开头和长度
    /// </summary>
    public class CTimeAxisDiffItem
    {
        /// <summary>
        /// Start and length index into content, not oldContent, so a deleted span is still visible
        /// where it was removed.
        /// </summary>
        public int diffStartIndex;
        public int diffLength;
        public int diffType;/*1代表新增，2代表删除*/
    }

    /// <summary>
    /// Values match the actionType codes on CTimeAxisItem: 1 add, 2 update, 3 delete.
    /// </summary>
    public enum EAxisReminderType
    {
        U_ADD = 1,
        U_UPDATE = 2,
        U_DELETE = 3
    }
}
