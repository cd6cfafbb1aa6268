/*
 * Applies wheel scrolling and refreshes display state on the pooled controls. The wheel handler
 * shifts nDisTop and relays out, updateRemind refreshes the timer text of the one control showing
 * a given line, and the remaining methods push a setting or colour update to every control.
 */
using System;
using System.Windows.Forms;

using jallaza.project.jyq.Models;

namespace jallaza.project.jyq
{
    public partial class MainEditorControl : UserControl
    {
        /// <summary>
        /// 滚轮回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Ctr_MouseWheel(object sender, EventArgs e)
        {
            MouseEventArgs eM = (MouseEventArgs)e;
            // Half the wheel delta moves the content, so one standard notch of 120 scrolls 60 px,
            // and turning upward moves the content down.
            nDisTop += eM.Delta / 2;
            resizeComponents();
        }

        public void updateRemind(int index, CRetMainContentTimer val)
        {
            foreach(EditorLineControl ctr in listCtrLine)
            {
                // Only the control currently showing that data line is touched; a line out of view
                // is left alone.
                if (ctr.IndexInParent == index)
                {
                    if (data.listLines.Count > index && index >=0)
                    {
                        ctr.strTimer = data.listLines[index].strTimer;
                        ctr.m_TimerOutDate = data.listLines[index].isOutdate();
                    }
                    ctr.Invalidate();
                    break;
                }
            }
        }
        
        /// <summary>
        /// 超链接识别
        /// </summary>
        /// <param name="bVal"></param>
        public void hyperlinkDistinguish(bool bVal)
        {
            foreach (EditorLineControl ctr in listCtrLine)
            {
                ctr.hyperlinkDistinguish(bVal);
            }
        }

        public void updateOutdate()
        {
            foreach (EditorLineControl ctr in listCtrLine)
            {
                ctr.updateForeColor();
            }
        }
    }
}
