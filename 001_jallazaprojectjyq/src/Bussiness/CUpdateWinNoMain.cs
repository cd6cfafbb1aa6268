/*
 * Relays data changes to the reminder panel and its scheduler (FormFactory.s_CMsg) and to the main
 * editor. Each method does nothing when its target is missing.
 */
using System.Collections.Generic;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;

namespace jallaza.project.jyq.Bussiness
{
    /// <summary>
    /// 主编辑框以外（提醒面板、提醒调度）随数据变化的更新
    /// </summary>
    public class CUpdateWinNoMain
    {
        /// <summary>
        /// Bundles a line with its category id and name, the form reminderChanged passes to the
        /// panel.
        /// </summary>
        public class CRemider
        {
            public DataLine item;
            public string idClass;
            public string textClass;
        }

        // 分类删除后去掉它的提醒
        public static void removeByClassId(string classId)
        {
            if (FormFactory.s_CMsg != null)
            {
                FormFactory.s_CMsg.removeByClassId(classId);
            }
        }

        // 到时的提醒在主编辑框里显示为过期
        public static void updateRemind(string id)
        {
            MainForm form = FormFactory.getMainForm();
            if (form == null || form.mainEditor.data == null)
            {
                return;
            }
            // Only lines of the category shown in the editor are updated; other ids are ignored.
            int index = form.mainEditor.data.listLines.FindIndex(m => m.id == id);
            if (index != -1)
            {
                form.mainEditor.updateRemind(index, form.mainEditor.data.listLines[index].remindSetting);
            }
        }

        // 一行的提醒变了：面板里去掉旧的，重新加入提醒调度
        public static void reminderChanged(DataLine item, string idClass, string textClass)
        {
            // The panel must exist and hold its alarm scheduler; the single line is wrapped in a
            // one-item list.
            if (FormFactory.s_CMsg != null && FormFactory.s_CMsg.m_alarm != null)
            {
                FormFactory.s_CMsg.reminderChanged(new List<CRemider>() { new CRemider() { item = item, idClass = idClass, textClass = textClass } });
            }
        }
    }
}
