/*
 * One operation record: the terminal, the note class name and id, the action type, the resulting
 * content, the difference from before and the operation time.
 */
namespace jallaza.project.jyq.Models
{
    public class CTimeLogS
    {
        public string tId;/*序号*/
        public string terminal;/*	操作机器*/
        public string className;/*	便签手账种类名称*/
        public int actionType;/*	操作类型：0.新增,1.修改,2.删除*/
        public string content;/*	修改后的便签手账内容（操作类型是0.新增,1.修改,2.删除，此值都为“”）*/
        public CTimeLogDiff difference;/*	修改前的便签手账和修改后的便签手账的区别*/
        public int classId;/*便签手账类型ID*/
        public string createTime;/*操作时间*/
    }
}
