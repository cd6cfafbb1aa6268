/*
 * Keeps a Ctrl-key flag and fills a category combo box from ModelData.modelMain.
 */
using System.Collections.Generic;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;

namespace jallaza.project.jyq.Bussiness
{
    public class CCtrData
    {
        // Ctrl 键是否按下（主窗体按键事件维护）
        public static bool s_KeyCtrDown = false;

        /// <summary>
        /// 用分类填充下拉框：键为分类 id，值为分类名；bAll 为 true 时最前面加“全部”（键为空）
        /// </summary>
        internal static void reloadClassify(CComboBox cb, bool bAll)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            if (bAll)
            {
                dic.Add(string.Empty, "全部");
            }
            foreach (ModelTagAndData item in ModelData.modelMain.data)
            {
                // A duplicate category id keeps its first name. A category whose id is empty is
                // skipped when bAll has already used that key.
                if (!dic.ContainsKey(item.tag.id))
                {
                    dic.Add(item.tag.id, item.tag.text);
                }
            }
            cb.setData(dic);
        }
    }
}
