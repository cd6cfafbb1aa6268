/*
 * Removes one line from a category's data and keeps the dependent state consistent. The nextId
 * chain is relinked, cursor indexes are clamped, the main editor is refreshed if it shows that
 * data, and the line's reminder is removed from the panel. The change is then saved.
 */
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;

namespace jallaza.project.jyq.Bussiness
{
    /// <summary>
    /// 改数据，同时更新界面并保存上传
    /// </summary>
    public class CUpdateWinAndServ
    {
        /// <summary>
        /// 删除一行（可以不在当前分类），上一个非空行的 nextId 改指后面的行
        /// </summary>
        public static void delItem(string classId, string itemId)
        {
            int iTag = ModelData.modelMain.data.FindIndex(m => m.tag.id == classId);
            // An unknown category or line id returns without changing anything.
            if (iTag == -1)
            {
                return;
            }
            DataMainEditor data = ModelData.modelMain.data[iTag].data;
            int index = data.listLines.FindIndex(m => m.id == itemId);
            if (index == -1)
            {
                return;
            }
            // The id is recorded in listDelIds before removal so the save below can report the
            // deletion.
            ModelData.modelMain.listDelIds.Add(itemId);
            data.listLines.RemoveAt(index);
            // After RemoveAt, the search runs backward over positions 0 to index-1 for the nearest
            // line with text. For example, A,"",X,B with X at 2 becomes A,"",B; A is found at 0,
            // the forward search from 2 finds B, and A.nextId becomes B's id, or "-1" if no text
            // line follows.
            int iPre = index == 0 ? -1 : data.listLines.FindLastIndex(index - 1, index, m => !string.IsNullOrEmpty(m.text));
            if (iPre != -1)
            {
                int iNext = data.listLines.FindIndex(index, m => !string.IsNullOrEmpty(m.text));
                data.listLines[iPre].nextId = iNext == -1 ? "-1" : data.listLines[iNext].id;
                ModelData.modelMain.addAlterContent(data.listLines[iPre].id);
            }
            // When the list is now empty, dataForcusIndex becomes -1 while dataIndex is kept at 0.
            if (data.dataForcusIndex >= data.listLines.Count)
            {
                data.dataForcusIndex = data.listLines.Count - 1;
            }
            if (data.dataIndex >= data.listLines.Count)
            {
                data.dataIndex = System.Math.Max(0, data.listLines.Count - 1);
            }
            MainForm form = FormFactory.getMainForm();
            // The editor is reset only when it shows this exact data object.
            if (form != null && form.mainEditor.data == data)
            {
                form.mainEditor.setData(data);
            }
            if (FormFactory.s_CMsg != null && FormFactory.s_CMsg.m_alarm != null)
            {
                FormFactory.s_CMsg.removeById(itemId, true);
            }
            ModelData.modelMain.saveFileAndServ();
        }
    }
}
