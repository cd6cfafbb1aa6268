/*
 * Points the editor at the selected class's data and refreshes the pooled controls after measuring
 * or font changes. update selects the first class when none is selected and hands the selected
 * class's data to the main form's editor through setData, while reload and setContentFontSize
 * re-measure and restyle every control.
 */
using System;
using System.Windows.Forms;
using System.Linq;

using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;
using jallaza.project.jyq.Bussiness;

namespace jallaza.project.jyq
{
    public partial class MainEditorControl : UserControl
    {
        // 刷新当前类
        public void update()
        {
            // With an empty class list nothing is selected or loaded.
            int index = ModelData.modelMain.data.FindIndex(m => m.tag.select);
            if (index == -1)
            {
                index = 0;
                if (ModelData.modelMain.data.Count() > 0)
                {
                    ModelData.modelMain.data[index].tag.select = true;
                }
            }
            if (ModelData.modelMain.data.Count() > 0)
            {
                JyqControls.FormFactory.getMainForm().mainEditor.setData(ModelData.modelMain.data[index].data);
            }
        }
        // 暂时由主控件内部触发
        public void reload()
        {
            foreach (var item in listCtrLine)
            {
                item.altHeightByText();
            }
            resizeComponents();
        }

        public void setContentFontSize()
        {
            int nFont = ModelData.setting.contentFontSize;
            foreach (var item in listCtrLine)
            {
                item.setContentFontSize(nFont);
            }
            // The measuring control gets the size too, so later getHeight measurements match the
            // displayed font.
            m_EditorLineControl.setContentFontSize(nFont);
        }
    }
}
