/*
 * Turns editor and reminder changes into saved state on the shared ModelData.modelMain. Each
 * relevant line id is recorded through addAlterContent, and saveFileAndServ then runs once per
 * batch rather than once per item. Reminder changes also go to FormFactory.s_CMsg when it is set,
 * and they are recorded and saved only when bUpload is true.
 */
using System.Collections.Generic;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.Models;

namespace jallaza.project.jyq.Controllers
{
    /// <summary>
    /// 编辑器改变的处理：记录到变更列表，保存到文件并上传
    /// </summary>
    public class CMainEditorCtr
    {
        /// <summary>
        /// type 0：插入空行，id 为上面的非空行（"-1" 没有），它的行间距变了；
        /// type 1：文本改变，data 为文本，空文本的行不上传；
        /// type 100：删除或移动，调用处已记录到 listDelIds / listAlterIds
        /// </summary>
        public void contentChaned(List<MainEditorControl.CItemAlter> items)
        {
            foreach (MainEditorControl.CItemAlter item in items)
            {
                // Skipped items are not recorded, but the save after the loop still runs even when
                // nothing in the batch was recorded.
                if (string.IsNullOrEmpty(item.id) || item.id == "-1")
                {
                    continue;
                }
                // Type 100 never matches here, so moves and deletions depend on the caller's own
                // lists; type 1 whose data is empty or not a string is dropped.
                if (item.type == 0 || (item.type == 1 && !string.IsNullOrEmpty(item.data as string)))
                {
                    ModelData.modelMain.addAlterContent(item.id);
                }
            }
            ModelData.modelMain.saveFileAndServ();
        }

        /// <summary>
        /// 提醒改变：更新提醒窗口的闹钟，bUpload 时记录变更并保存上传
        /// </summary>
        public void reminderChaned(DataLine item, string idClass, string textClass, bool bUpload)
        {
            if (FormFactory.s_CMsg != null)
            {
                FormFactory.s_CMsg.reminderChanged(new List<CUpdateWinNoMain.CRemider>()
                {
                    new CUpdateWinNoMain.CRemider() { item = item, idClass = idClass, textClass = textClass }
                });
            }
            if (bUpload)
            {
                ModelData.modelMain.addAlterContent(item.id);
                ModelData.modelMain.saveFileAndServ();
            }
        }
    }
}
