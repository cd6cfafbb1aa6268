/*
 * Wires child mouse events into drag selection, reacts to resizing, and edits the line list for
 * multi-selection, single-line delete, empty-line delete and move. Lines with text are linked
 * through nextId to the following line with text or to "-1". Edits re-link or mark as altered the
 * nearest line with text above, record ids in ModelData.modelMain's delete or alter lists, and
 * adjust IndexInParent on controls so unaffected ones need no refill. They then run setCtrData,
 * assureFocusShow and resizeComponents before sending CItemAlter notices.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq
{
    public partial class MainEditorControl : UserControl
    {
        /// <summary>
        /// 控件添加后，关联编辑后处理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            // Every child, including the bottom edge label and each control from addCtrLine, gets
            // these handlers, so events on children reach this control's own mouse events.
            Control ctr = e.Control;
            ctr.MouseLeave += new EventHandler(Ctr_MouseLeave);
            ctr.MouseEnter += new EventHandler(Ctr_MouseEnter);
            ctr.MouseDown += new MouseEventHandler(Ctr_MouseDown);
            ctr.MouseUp += new MouseEventHandler(Ctr_MouseUp);
            ctr.MouseMove += new MouseEventHandler(Ctr_MouseMove);

            base.OnControlAdded(e);
        }

        /// <summary>
        /// 绘制背景
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.BackgroundImage != null)
            {
                // The image is drawn unscaled at the origin on top of the base painting.
                e.Graphics.DrawImage(this.BackgroundImage, 0, 0);
            }
        }
        /// <summary>
        /// 改变大小
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // A width change or growth needs a full relayout because text may rewrap and more
            // controls may be needed; shrinking only moves the bottom edge label and leaves the
            // extra controls below the visible area.
            if (m_sizePre.Width != this.Size.Width
                || m_sizePre.Height < this.Size.Height)
            {
                resize();
            }
            else if (m_sizePre.Height > this.Size.Height)
            {
                m_labelBottomEdge.Width = this.Width;
                m_labelBottomEdge.Location = new Point(m_labelBottomEdge.Location.X, this.Height - m_labelBottomEdge.Height);
                m_labelBottomEdge.BringToFront();
            }
            // Updated after resize so resize can still compare against the old width.
            m_sizePre = this.Size;
        }

        /// <summary>
        /// 计时器大小改变, 减少对缩放敏感性
        /// </summary>
        void initTimerResize()
        {
            // Created lazily with a 100 ms interval but not started here.
            if (m_timerResize == null)
            {
                m_timerResize = new Timer();
                m_timerResize.Tick += (sender, e) => { timerResizeCallBack(); };
                m_timerResize.Interval = 100;
            }
        }

        /// <summary>
        /// 计时器大小改变, 回调
        /// </summary>
        void timerResizeCallBack()
        {
            // The timer stops itself after one relayout, so each start yields a single resize.
            resize();
            System.Threading.Thread.Sleep(100);
            m_timerResize.Stop();
        }

        /// <summary>
        /// 改变大小
        /// </summary>
        void resize()
        {
            // Only a width change re-measures line heights through reload.
            if (m_sizePre.Width != this.Size.Width)
            {
                this.reload();
            }
            resizeComponents();

            // 提醒消息
            if (FormFactory.s_CMsg != null)
            {
                FormFactory.s_CMsg.altLocation();
            }
            // 添加定时器窗口重定位
            if (FormFactory.s_FormAddTimer != null)
            {
                // Keeps the timer-adding window centred horizontally at the top.
                FormFactory.s_FormAddTimer.Location = new Point((this.Width - FormFactory.s_FormAddTimer.Width) / 2, 0);
            }
        }

        /// <summary>
        /// 控件离开事件，回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Ctr_MouseLeave(object sender, EventArgs e)
        {
            OnMouseLeave(e);
        }
        /// <summary>
        /// 控件进入事件，回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Ctr_MouseEnter(object sender, EventArgs e)
        {
            OnMouseEnter(e);
        }
        /// <summary>
        /// 控件按下，回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Ctr_MouseDown(object sender, MouseEventArgs e)
        {
            // A click clears the multi-selection unless CCtrData.s_KeyCtrDown is set.
            OnMouseDown(e);
            clearMulSel();
        }

        /// <summary>
        /// 控件松开，回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Ctr_MouseUp(object sender, MouseEventArgs e)
        {
            // 取消滚动多选
            if (m_timerScrollSel != null)
            {
                // Releasing the button stops auto-scroll selection.
                m_timerScrollSel.Enabled = false;
            }
            OnMouseUp(e);
        }
        /// <summary>
        /// 清除多选
        /// </summary>
        public void clearMulSel()
        {
            if (!CCtrData.s_KeyCtrDown)
            {
                foreach (var item in listCtrLine)
                {
                    item.clearSelect();
                }

                m_listMutSel = new List<EditorLineControl>();

                // 数据清理
                clearMulSelData();
            }
        }

        /// <summary>
        /// 清除多选数据
        /// </summary>
        public void clearMulSelData()
        {
            // ConvertAll is used only for its side effect of setting bSel false on every line; the
            // list it returns is discarded.
            data.listLines.ConvertAll(m => m.bSel = false);
        }

        /// <summary>
        /// 多选，或者取消
        /// </summary>
        /// <param name="index"></param>
        public void mulSelOrUnsel(int index)
        {
            if (index >= 0 && index < data.listLines.Count())
            {
                // An index outside the data leaves every flag unchanged.
                data.listLines[index].bSel = !data.listLines[index].bSel;
            }
            int nCtrIndex = index - this.data.dataIndex;
            listCtrLine[nCtrIndex].setSelectInterface();
            listCtrLine[nCtrIndex].clearSelectInterface();
        }

        /// <summary>
        /// 全选
        /// </summary>
        public void mulSelAll()
        {
            // The selection look goes on controls up to the one showing the last data line,
            // leaving placeholders plain, while every data line is flagged whether shown or not.
            for (int i = 0; i < listCtrLine.Count(); i++)
            {
                listCtrLine[i].setSelectInterface();
                if (listCtrLine[i].IndexInParent == data.listLines.Count() - 1)
                {
                    break;
                }
            }

            for (int i = 0; i < data.listLines.Count(); i++)
            {
                data.listLines[i].bSel = true;
            }
        }

        public bool delMulSel()
        {
            // Returns false and changes nothing when no line is selected.
            bool bRet = data.listLines.Where(m => m.bSel).Count() > 0;
            if (bRet)
            {
                List<CItemAlter> items = new List<CItemAlter>();
                bool lastNext = false;

                // Walks from the end so RemoveAt does not shift lines not yet visited.
                for (int i = data.listLines.Count() - 1; i >=0; i--)
                {
                    if (data.listLines[i].bSel)
                    {
                        // 服务器已有的数据
                        if (!CCommon.isTempId(data.listLines[i].id))
                        {
                            // An id that is not temporary goes on the delete list and produces a
                            // type 100 notice; a temporary id only loses any pending alter record.
                            ModelData.modelMain.listDelIds.Add(data.listLines[i].id);
                            items.Add(new CItemAlter
                            {
                                type = 100,
                                id = data.listLines[i].id
                            });
                        }
                        // 客户端有修改记录的数据
                        else if (ModelData.modelMain.listAlterIds.Contains(data.listLines[i].id))
                        {
                            ModelData.modelMain.listAlterIds.Remove(data.listLines[i].id);
                        }

                        // lastNext records that lines below were removed, so the nearest line with
                        // text above them is marked altered once.
                        lastNext = true;

                        data.listLines.RemoveAt(i);
                    }
                    else if (lastNext && !string.IsNullOrEmpty(data.listLines[i].text))
                    {
                        ModelData.modelMain.addAlterContent(data.listLines[i].id);
                        lastNext = false;
                    }
                }
                // Every control is refilled because many indices may have shifted.
                invalidAllLine();
                this.itemsAltered(items);
            }
            return bRet;
        }

        public void copyMulSel()
        {
            // Texts are joined in list order with CRLF, skipping empty lines; the clipboard is
            // left alone when nothing has text.
            var selLines = data.listLines.Where(m => m.bSel);
            string strCopy = string.Empty;
            foreach (var item in selLines)
            {
                if (!string.IsNullOrEmpty(item.text))
                {
                    if (!string.IsNullOrEmpty(strCopy))
                    {
                        strCopy += "\r\n";
                    }
                    strCopy += item.text;
                }
            }
            if (!string.IsNullOrEmpty(strCopy))
            {
                Clipboard.SetText(strCopy);
            }
        }
        void setMulSel(EditorLineControl ctrStart, EditorLineControl ctrEnd)
        {
            // m_listMutSel keeps controls in the order added, with the start first.
            if (!m_listMutSel.Contains(ctrStart))
            {
                m_listMutSel.Add(ctrStart);
                ctrStart.setSelect();
            }
            if (!m_listMutSel.Contains(ctrEnd))
            {
                m_listMutSel.Add(ctrEnd);
                ctrEnd.setSelect();
            }
            else
            {
                // 清除多选的部分
                for (int i = m_listMutSel.Count() - 1; i > 0; i--)
                {
                    // When the end is already selected the drag has moved back, so entries added
                    // after it are unselected and removed; index 0, the start, always stays.
                    if (m_listMutSel[i] == ctrEnd)
                    {
                        break;
                    }
                    m_listMutSel[i].clearSelect();
                    m_listMutSel.RemoveAt(i);
                }
            }
        }
        public void delLine(int indexInData)
        {
            // The line's id goes on the delete list whether or not it is temporary.
            DataLine lineDel = data.listLines[indexInData];
            ModelData.modelMain.listDelIds.Add(lineDel.id);

            data.listLines.RemoveAt(indexInData);
            // The removed line's control is marked stale and the ones after it step down so they
            // still match their data.
            int myIndex = indexInData - data.dataIndex;
            listCtrLine[myIndex].IndexInParent = -1;
            for (int i = myIndex + 1; i < listCtrLine.Count(); i++)
            {
                listCtrLine[i].IndexInParent -= 1;
            }
            // 处理上级指向
            int index = indexInData - 1;
            // Finds the nearest line with text above, then the next line with text below it, and
            // links the first to the second or to "-1".
            for (; index >= 0; index--)
            {
                if (!string.IsNullOrEmpty(data.listLines[index].text))
                {
                    break;
                }
            }
            if (index >= 0)
            {
                // 上下级children 重叠部分处理
                int indexCenter = index + 1;
                for (; indexCenter < data.listLines.Count(); indexCenter++)
                {
                    if (!string.IsNullOrEmpty(data.listLines[indexCenter].text))
                    {
                        break;
                    }
                }
                string strNextId = indexCenter == data.listLines.Count() ? "-1" : data.listLines[indexCenter].id;
                data.listLines[index].nextId = strNextId;
                // With no text below, trailing empty lines are removed; deleting X from [A, "", X,
                // "", ""] gives A nextId "-1" and leaves only A.
                if (indexCenter == data.listLines.Count() && indexCenter > index)
                {
                    data.listLines.RemoveRange(index + 1, indexCenter - index - 1);
                }
                ModelData.modelMain.addAlterContent(data.listLines[index].id);
            }

            // 整理数据
            setCtrData();
            assureFocusShow();
            resizeComponents();

            List<CItemAlter> items = new List<CItemAlter>();
            items.Add(new CItemAlter
            {
                type = 100,
                id = lineDel.id
            });
            this.itemsAltered(items);
        }

        /// <summary> 
        /// 删除空行
        /// </summary>
        /// <param name="indexInData"></param>
        public void delEmptyLine(int indexInData, bool focusPre = true)
        {
            // 防止死循环
            if (indexInData < 0 || indexInData >= this.data.listLines.Count())
            {
                return;
            }

            string strID = data.listLines[indexInData].id;
            ModelData.modelMain.listDelIds.Add(strID);

            data.listLines.RemoveAt(indexInData);
            int myIndex = indexInData - data.dataIndex;
            listCtrLine[myIndex].IndexInParent = -1;
            for (int i = myIndex + 1; i < listCtrLine.Count(); i++)
            {
                listCtrLine[i].IndexInParent -= 1;
            }
            // 处理上级指向
            int index = indexInData - 1;
            for (; index >= 0; index--)
            {
                if (!string.IsNullOrEmpty(data.listLines[index].text))
                {
                    break;
                }
            }
            if (index >= 0)
            {
                // The nearest line with text above is recorded as altered without changing its
                // nextId.
                if (!ModelData.modelMain.listAlterIds.Contains(data.listLines[index].id))
                {
                    ModelData.modelMain.listAlterIds.Add(data.listLines[index].id);
                }
            }

            // With focusPre false the focus moves to the line that took the removed one's place,
            // if any; otherwise it moves to the line above when there is one.
            if (!focusPre && indexInData < this.data.listLines.Count())
            {
                data.dataForcusIndex = indexInData;
            }
            // 上一级聚焦
            else if (focusPre && indexInData > 0)
            {
                data.dataForcusIndex = indexInData - 1;
            }

            // 整理数据
            setCtrData();
            assureFocusShow();
            resizeComponents();

            List<CItemAlter> items = new List<CItemAlter>();
            items.Add(new CItemAlter
            {
                type = 100,
                id = strID
            });
            this.itemsAltered(items);
        }

        public void moveLine(int nOri, int nDest)
        {
            // nDest is a 0-based data index; the message shows the allowed range counted from 1.
            if (nDest < 0 || nDest >= data.listLines.Count())
            {
                FormFactory.showMsg(this, string.Format("目标行必须大于等于1小于{0}", data.listLines.Count()), null, 0, false);
                return;
            }
            int nCtrOri = nOri - data.dataIndex;
            int nCtrDest = nDest - data.dataIndex;
            // Controls between the origin and the destination shift by one so they keep matching
            // the data after the move; with dataIndex 0, moving from 2 to 5 lowers controls 3 to 5
            // by one.
            int nCtrIndexParentChg = nCtrOri > nCtrDest ? 1 : -1;

            for (int i = Math.Max(Math.Min(nCtrOri + 1, nCtrDest), 0); i <= Math.Max(nCtrOri - 1, nCtrDest) && i < listCtrLine.Count(); i++)
            {
                listCtrLine[i].IndexInParent += nCtrIndexParentChg;
                listCtrLine[i].invalidLineNum();
            }

            listCtrLine[nCtrOri].IndexInParent = nCtrDest;
            DataLine dataMove = data.listLines[nOri];
            // The private delLine keeps the id off the delete list because the line is reinserted.
            this.delLine(nOri, false);

            // 存在空行未插入的情况
            if (nDest > data.listLines.Count())
            {
                // 末尾的空行已删掉，移到最后，所有行控件重新填充
                nDest = data.listLines.Count();
                listCtrLine.ForEach(m => m.IndexInParent = -1);
            }
            // After insertion the moved line is linked forward, the line above is linked to it,
            // and goLine scrolls to it.
            data.listLines.Insert(nDest, dataMove);
            altNextId(nDest);
            ModelData.modelMain.addAlterContent(dataMove.id);

            altPreLineNextId(nDest);

            goLine(nDest);

            List<CItemAlter> items = new List<CItemAlter>();
            items.Add(new CItemAlter
            {
                type = 100,
                id = dataMove.id
            });
            itemsAltered(items);
        }
        /// <summary>
        /// 刷新上级nextId
        /// </summary>
        /// <param name="index"></param>
        private void altPreLineNextId(int index)
        {
            // The nearest line with text above index is pointed at the line at index and marked
            // altered; with none above nothing changes.
            int nPreIndex = index - 1;
            for (; nPreIndex >= 0; nPreIndex--)
            {
                if (!string.IsNullOrEmpty(data.listLines[nPreIndex].text))
                {
                    break;
                }
            }
            if (nPreIndex >= 0)
            {
                data.listLines[nPreIndex].nextId = data.listLines[index].id;
                ModelData.modelMain.addAlterContent(data.listLines[nPreIndex].id);
            }
        }
        /// <summary>
        /// 刷新当前index的nextId
        /// </summary>
        /// <param name="index"></param>
        private void altNextId(int index)
        {
            // Links the line at index to the next line with text below, or to "-1", in which case
            // every line after index is removed.
            int nNext = index + 1;
            if (nNext >= 0)
            {
                for (; nNext < data.listLines.Count(); nNext++)
                {
                    if (!string.IsNullOrEmpty(data.listLines[nNext].text))
                    {
                        break;
                    }
                }

                string strNext = nNext < data.listLines.Count() ? data.listLines[nNext].id : "-1";
                data.listLines[index].nextId = strNext;
                if (strNext == "-1")
                {
                    data.listLines.RemoveRange(index + 1, data.listLines.Count() - index - 1);
                }
            }
        }
        /// <summary>
        /// 删除一行
        /// </summary>
        /// <param name="index"></param>
        private void delLine(int index, bool addToDelList = true)
        {
            // The nearest line with text above inherits the removed line's nextId, so the chain
            // skips the removed line.
            DataLine dataDel = data.listLines[index];

            data.listLines.RemoveAt(index);

            int nPreIndex = index - 1;
            for (; nPreIndex >= 0; nPreIndex--)
            {
                if (!string.IsNullOrEmpty(data.listLines[nPreIndex].text))
                {
                    break;
                }
            }
            if (nPreIndex >= 0)
            {
                data.listLines[nPreIndex].nextId = dataDel.nextId;
                ModelData.modelMain.addAlterContent(data.listLines[nPreIndex].id);
            }

            // When no text remains from index on, every line after that line with text is removed;
            // with none above, nPreIndex -1 clears the whole list.
            bool bAllEmpty = true;
            for (int i = index; i < data.listLines.Count(); i++)
            {
                if (!string.IsNullOrEmpty(data.listLines[i].text))
                {
                    bAllEmpty = false;
                }
            }
            if (bAllEmpty)
            {
                data.listLines.RemoveRange(nPreIndex + 1, data.listLines.Count() - (nPreIndex + 1));
            }

            // Each id is added to the delete list at most once.
            if (addToDelList && !ModelData.modelMain.listDelIds.Contains(dataDel.id))
            {
                ModelData.modelMain.listDelIds.Add(dataDel.id);
            }
        }

        /// <summary>
        /// 滚动鼠标，多选处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        void scrollSelCallBack(object sender, EventArgs arg)
        {
            Point ptClient = PointToClient(Control.MousePosition);
            // nDis is how far the pointer is below the editor, so scrolling speeds up with
            // distance; 40 px below scrolls 40 px per 300 ms tick.
            int nDis = ptClient.Y - this.Height;

            nDisTop -= nDis;
            resizeComponents();
            for (int i = 0; i < listCtrLine.Count(); i++)
            {
                // The first control reaching the bottom ends the range selected from the drag
                // start, whose slot is clamped to 0 once it has scrolled off; placeholder controls
                // past the data are skipped.
                if (listCtrLine[i].Location.Y + listCtrLine[i].Height >= this.Height)
                {
                    int nStart = m_dataIndexScrollSelStart - data.dataIndex;
                    nStart = nStart > 0 ? nStart : 0;
                    for (int j = nStart; j <= i; j++)
                    {
                        if (listCtrLine[j].IndexInParent >= 0 && listCtrLine[j].IndexInParent < data.listLines.Count())
                        {
                            listCtrLine[j].setSelect();
                        }
                    }
                    break;
                }
            }
        }

    }
}
