/*
 * Keeps a pool of line controls stacked down the editor so that slot i shows data line
 * data.dataIndex + i, starting nDisTop pixels below the top. Edits call setCtrData, which puts
 * each control back in the slot for the data index it already shows (IndexInParent, with -1
 * meaning stale) and refills only the rest from data. resizeComponents then normalises scrolling
 * through scrollData, restacks the controls, grows the pool until the area is covered and reports
 * when the end of the data is in view. Line inserts and focus moves set dataForcusIndex and call
 * assureFocusShow before the relayout, so the focused line ends up visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using jallaza.project.jyq.Tools;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.Models;

namespace jallaza.project.jyq
{
    public partial class MainEditorControl : UserControl
    {
        /// <summary>
        /// Guards resizeComponents; setCtrData takes its own lock, so the two coordinate only
        /// through m_canResizeComponent.
        /// </summary>
        private object lockResize = new object();
        private object m_lockSetCtrData = new object();

        /// <summary>
        /// 重定位主界面
        /// </summary>
        public void resizeComponents()
        {
            lock (lockResize)
            {
                // False while setCtrData is rebuilding listCtrLine, in which case the whole
                // relayout is skipped.
                if (m_canResizeComponent)
                {
                    // Runs first so dataIndex and nDisTop are normalised and the slot mapping is
                    // current before any position is computed.
                    scrollData();

                    // 重定位
                    int posY = nDisTop;
                    SuspendLayout();
                    // Each control is stretched to full width and placed directly under the
                    // previous one; for example nDisTop -15 and heights 40 and 20 put the first
                    // two controls at y -15 and 25.
                    for (int i = 0; i < listCtrLine.Count; i++)
                    {
                        listCtrLine[i].Width = this.Width;
                        listCtrLine[i].Location = new Point(0, posY);
                        posY += listCtrLine[i].Height;
                    }

                    // Controls are only added here, never removed, so the pool keeps its largest
                    // size after the editor gets shorter.
                    while (posY < this.Height)
                    {
                        int count = listCtrLine.Count;
                        string text = string.Empty;
                        string timer = string.Empty;
                        int nIndex = -1;

                        // 添加辅助不可见控件
                        if (data != null)
                        {
                            // 插入索引
                            nIndex = data.dataIndex + count;

                            // A slot past the end of the data gets an empty control whose
                            // IndexInParent still points past the end; with no data at all the
                            // index stays -1.
                            if (data.listLines.Count() > data.dataIndex + count)
                            {
                                text = data.listLines[data.dataIndex + count].text;
                                timer = data.listLines[data.dataIndex + count].strTimer;
                            }
                        }
                        posY = addCtrLine(posY, text, timer, nIndex);
                    };
                    // The transparent edge label is pinned to the bottom again after controls have
                    // been added.
                    m_labelBottomEdge.Width = this.Width;
                    m_labelBottomEdge.Location = new Point(m_labelBottomEdge.Location.X, this.Height - m_labelBottomEdge.Height);
                    
                    // false skips an immediate layout pass, since every position was set by hand
                    // above.
                    ResumeLayout(false);

                    // 判断滚动条是不是在底部
                    int nHei = 0;
                    int nLastIndexInParent = -1;
                    int nTempHei = 0;
                    // nHei ends as the bottom of the last control that shows a real data line,
                    // counting any placeholder controls stacked above it; for example three
                    // controls of height 30 where only the first two show data give nHei 60.
                    foreach (var item in listCtrLine)
                    {
                        nTempHei += item.Height;
                        if (item.IndexInParent >= 0 && item.IndexInParent < data.listLines.Count())
                        {
                            nHei += nTempHei;
                            nTempHei = 0;
                            nLastIndexInParent = item.IndexInParent;
                        }
                    }
                    // Raises eveScrollbottom when no control shows real data, or when the final
                    // data line is shown and its bottom sits above the control's height.
                    if (nLastIndexInParent == -1 || ( ((nHei + nDisTop) < this.Height) && nLastIndexInParent == data.listLines.Count() - 1))
                    {
                        if (m_Scrollbottom != null)
                        {
                            m_Scrollbottom();
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// 添加行控件，返回加上后的底部位置
        /// </summary>
        /// <param name="posY"></param>
        /// <param name="strText"></param>
        /// <param name="strTimer"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        protected virtual int addCtrLine(int posY, string strText,string strTimer, int index)
        {
            // Adding to Controls triggers OnControlAdded, which hooks the mouse handlers, while
            // the wheel handler is hooked here for line controls only; the return value is posY
            // plus the new control's height, e.g. 100 and 24 give 124.
            listCtrLine.Add(new EditorLineControl());
            int nCount = listCtrLine.Count - 1;
            this.Controls.Add(listCtrLine[nCount]);
            listCtrLine[nCount].Width = this.Width;
            listCtrLine[nCount].AutoSize = true;
            listCtrLine[nCount].Location = new Point(0, posY);
            listCtrLine[nCount].Name = "lineCtr" + nCount.ToString();
            if (ModelData.setting != null && ModelData.setting.contentFontSize > 0)
            {
                listCtrLine[nCount].setContentFontSize(ModelData.setting.contentFontSize);
            }
            listCtrLine[nCount].TabIndex = nCount;
            listCtrLine[nCount].strTimer = strTimer;
            listCtrLine[nCount].Text = strText;
            listCtrLine[nCount].MouseWheel += new MouseEventHandler(Ctr_MouseWheel);
            listCtrLine[nCount].IndexInParent = index;
            listCtrLine[nCount].updateForeColor();

            return posY + listCtrLine[nCount].Height;
        }

        /// <summary>
        /// 删除相应index，然后push数据更新，并且整理布局
        /// </summary>
        /// <param name="index"></param>
        public void invalidLine(int index)
        {
            // Data lines outside the shown window are ignored; the matched control is marked stale
            // with -1 so setCtrData refills it while the other controls keep their content.
            int nCtrIndex = index - data.dataIndex;
            if (nCtrIndex >= 0 && nCtrIndex < listCtrLine.Count())
            {
                listCtrLine[nCtrIndex].IndexInParent = -1;
                setCtrData();
                resizeComponents();
            }
        }

        /// <summary>
        /// 刷新所有行
        /// </summary>
        public void invalidAllLine()
        {
            foreach (EditorLineControl ctr in listCtrLine)
            {
                ctr.IndexInParent = -1;
            }
            setCtrData();
            resizeComponents();
        }

        /// <summary>
        /// 根据数据和ctr的对应关系，确定数据布局
        /// </summary>
        public void setCtrData()
        {
            lock (m_lockSetCtrData)
            {
                // 中断布局重定义
                m_canResizeComponent = false;
                // Every raw control ends in exactly one place, either the slot matching its
                // IndexInParent or listCtrNotNeed; since there are nCtr slots and nCtr controls,
                // the stale controls exactly fill the empty slots and FindIndex below always finds
                // one.
                List<EditorLineControl> listCtrRaw = listCtrLine;
                int nCtr = listCtrRaw.Count();

                // 建空集合
                listCtrLine = new List<EditorLineControl>(nCtr);
                // Null marks a slot that has no control yet.
                for (int i = 0; i < nCtr; i++)
                {
                    listCtrLine.Add(null);
                }

                // 无布局
                List<EditorLineControl> listCtrNotNeed = new List<EditorLineControl>();

                int indexCur = listCtrRaw[0].IndexInParent;
                for (int i = 0; i < listCtrRaw.Count(); i++)
                {
                    listCtrRaw[i].hideDtButton();
                    if (listCtrRaw[i].IndexInParent >= this.data.dataIndex
                        && listCtrRaw[i].IndexInParent < this.data.dataIndex + nCtr)
                    {
                        int indexInParent = listCtrRaw[i].IndexInParent - this.data.dataIndex;
                        // A second control claiming an occupied slot is treated as stale and
                        // refilled, which keeps one control per slot.
                        if (listCtrLine[indexInParent] == null)
                        {
                            listCtrLine[indexInParent] = listCtrRaw[i];
                        }
                        else
                        {
                            listCtrNotNeed.Add(listCtrRaw[i]);
                            Console.WriteLine(indexInParent.ToString() + " IndexInParent错误 " + listCtrRaw[i].IndexInParent.ToString() + "  " + this.data.dataIndex.ToString() + "  " + i.ToString() + " " + listCtrLine[indexInParent].Text);
                        }
                    }
                    else
                    {
                        listCtrNotNeed.Add(listCtrRaw[i]);
                    }
                }

                // Only reassigned controls are refilled from data; controls already in their slot
                // keep their text and edit state.
                for (int i = 0; i < listCtrNotNeed.Count(); i++)
                {
                    int index = listCtrLine.FindIndex(m => m == null);
                    listCtrLine[index] = listCtrNotNeed[i];
                    fillLineCtrByData(index);
                }

                // 回复布局重定义
                m_canResizeComponent = true;
            }
        }

        /// <summary>
        /// 根据索引和数据，设置ctr
        /// </summary>
        /// <param name="nI">索引号</param>
        private void fillLineCtrByData(int nI)
        {
            // These defaults leave a slot beyond the last data line blank, while IndexInParent is
            // still set to dataIndex + nI.
            string strText = string.Empty;
            string strTimer = string.Empty;
            bool bOutdate = false;
            string strDelay = string.Empty;
            bool bCompletely = false;
            bool bImportent = false;
            int index = data.dataIndex + nI;
            // The selection look is cleared first and set again only for a selected data line, so
            // a reused control never keeps another line's highlight.
            listCtrLine[nI].clearSelectInterface();
            if (data.listLines.Count() > data.dataIndex + nI)
            {
                strText = data.listLines[data.dataIndex + nI].text;
                strTimer = data.listLines[data.dataIndex + nI].strTimer;
                bOutdate = data.listLines[data.dataIndex + nI].isOutdate();
                // The delay text and bImportent come only from a reminder whose actionType is not
                // delete; remindRType 1 sets bImportent.
                if (data.listLines[data.dataIndex + nI].remindSetting != null
                    && data.listLines[data.dataIndex + nI].remindSetting.actionType != (int)CHttp.eActionType.delete)
                {
                    strDelay = data.listLines[data.dataIndex + nI].getDelayStr();
                    bImportent = data.listLines[data.dataIndex + nI].remindSetting.remindRType == 1;
                }
                bCompletely = data.listLines[data.dataIndex + nI].isCompleted;
                index = data.dataIndex + nI;
                if (data.listLines[data.dataIndex + nI].bSel)
                {
                    listCtrLine[nI].setSelectInterface();
                }
            }

            if (ModelData.setting != null && ModelData.setting.contentFontSize > 0)
            {
                listCtrLine[nI].setContentFontSize(ModelData.setting.contentFontSize);
            }
            listCtrLine[nI].IndexInParent = index;
            listCtrLine[nI].strTimer = strTimer;
            listCtrLine[nI].m_TimerOutDate = bOutdate;
            listCtrLine[nI].initText(strText);

            listCtrLine[nI].strDelay = strDelay;

            listCtrLine[nI].bComplete = bCompletely;
            listCtrLine[nI].bImportent = bImportent;

            // A focused control gets textLoseFocus because its content has just been replaced.
            if (listCtrLine[nI].Focused)
            {
                listCtrLine[nI].textLoseFocus();
            }
            listCtrLine[nI].updateForeColor();
        }

        /// <summary>
        /// 增加空白行(中间增加)
        /// </summary>
        public void preAddEmptyLine(EditorLineControl lineCtr)
        {
            // A control not found in the pool falls back to slot 0.
            int indexCtr = 0;
            for (int i = 0; i < listCtrLine.Count; i++)
            {
                if (listCtrLine[i] == lineCtr)
                {
                    indexCtr = i;
                    break;
                }
            }

            // Runs only for slots showing an existing data line; placeholder controls past the end
            // add nothing.
            if (data.listLines.Count() > data.dataIndex + indexCtr)
            {
                // The blank line is inserted at the clicked line's position, pushing that line
                // down one, and focus follows it to its new index.
                data.listLines.Insert(data.dataIndex + indexCtr, new DataLine());
                data.dataForcusIndex = (data.dataIndex + indexCtr) + 1;
                data.dataForcusStart = 0;
                // Controls at or after the insertion point shift by one so they still match the
                // same data lines and setCtrData need not refill them.
                for (int i = 0; i < listCtrLine.Count; i++)
                {
                    if (listCtrLine[i].IndexInParent >= data.dataIndex + indexCtr)
                    {
                        listCtrLine[i].IndexInParent += 1;
                    }
                }

                if (m_alterItems != null)
                {
                    int indexIndata = data.dataIndex + indexCtr - 1;
                    for (; indexIndata >= 0; indexIndata--)
                    {
                        if (!string.IsNullOrEmpty(data.listLines[indexIndata].text))
                        {
                            break;
                        }
                    }
                    int next = (data.dataIndex + indexCtr) - indexIndata;
                    string strID = indexIndata == -1 ? "-1" : data.listLines[indexIndata].id;

                    m_alterItems(new List<CItemAlter> {
                        new CItemAlter()
                        {
                            type = 0,
                            id = strID,
                            data = next
                        }
                    });
                }

                // Order matters: the controls are remapped, nDisTop is moved to show the focus,
                // and then everything is laid out.
                setCtrData();
                assureFocusShow();
                resizeComponents();
            }
        }

        /// <summary>
        /// 聚焦下一行
        /// </summary>
        /// <param name="lineCtr"></param>
        public void goNextLine(EditorLineControl lineCtr)
        {
            for (int i = 0; i < listCtrLine.Count; i++)
            {
                if (lineCtr == listCtrLine[i])
                {
                    // The focus index advances even when this is the last control in the pool, so
                    // the following relayout scrolls that line into view.
                    if (i + 1 < listCtrLine.Count)
                    {
                        listCtrLine[i + 1].Focus();
                    }
                    data.dataForcusIndex = (data.dataIndex + i) + 1;
                    assureFocusShow();
                    resizeComponents();
                    break;
                }
            }
        }
    }
}
