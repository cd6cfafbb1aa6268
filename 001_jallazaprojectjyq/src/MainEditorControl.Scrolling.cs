/*
 * Treats vertical scrolling as a pair of values: data.dataIndex, the first data line shown, and
 * nDisTop, the pixel offset of that line's top, positive for a gap above and negative when it is
 * partly scrolled off. Wheel, jumps and focus changes edit these, and scrollData, run at the start
 * of each resizeComponents, walks dataIndex until nDisTop lies within the first line and limits
 * how far the last line may scroll. Line heights are measured once with a spare control and cached
 * on each DataLine. A left-button drag below the editor starts a timer that keeps scrolling and
 * extending the selection.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using jallaza.project.jyq.Models;
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.JyqControls;

namespace jallaza.project.jyq
{
    public partial class MainEditorControl : UserControl
    {
        public void Ctr_MouseMove(object sender, MouseEventArgs e)
        {
            // Only left-button drags on a line control count, and none while the main form's
            // dragSize is set.
            if (e.Button == MouseButtons.Left
                && !FormFactory.getMainForm().dragSize
                && sender.GetType() == typeof(EditorLineControl))
            {
                EditorLineControl ctr = (EditorLineControl)sender;
                Point ptClient = PointToClient(Control.MousePosition);

                // While the auto-scroll timer runs, scrollSelCallBack extends the selection
                // instead.
                if (m_timerScrollSel == null || !m_timerScrollSel.Enabled)
                {
                    if (ptClient.Y > ctr.Location.Y + ctr.Height)
                    {
                        // Starts at the slot after the dragged control and stops at the first
                        // control whose bottom reaches the pointer, selecting the range between
                        // them.
                        int i = ctr.IndexInParent - data.dataIndex + 1;
                        while (i < listCtrLine.Count() && listCtrLine[i].Location.Y + listCtrLine[i].Height < ptClient.Y)
                        {
                            i++;
                        }

                        if (i < listCtrLine.Count())
                        {
                            setMulSel(ctr, listCtrLine[i]);
                        }
                    }
                    else
                    {
                        // A pointer back inside or above the starting control drops the range.
                        clearMulSel();
                    }
                }

                // The timer is created once, on the first drag, and afterwards only enabled or
                // disabled.
                if (m_timerScrollSel == null)
                {
                    m_timerScrollSel = new Timer();
                    m_timerScrollSel.Interval = 300;
                    m_timerScrollSel.Tick += new EventHandler(scrollSelCallBack);
                    m_timerScrollSel.Start();
                }

                // 情况1 :在目标区域
                int nDis = ptClient.Y - this.Height;
                // More than 5 px below the editor's bottom turns auto-scroll on and records the
                // drag's starting data index once; moving back disables it and resets the index to
                // -1.
                if (nDis > 5)
                {
                    m_timerScrollSel.Enabled = true;
                    if (sender.GetType() == typeof(EditorLineControl))
                    {
                        EditorLineControl ctrAdd = (EditorLineControl)sender;
                        if (m_dataIndexScrollSelStart == -1)
                        {
                            m_dataIndexScrollSelStart = ctrAdd.IndexInParent;
                        }

                    }
                }
                else
                {
                    m_timerScrollSel.Enabled = false;
                    m_dataIndexScrollSelStart = -1;
                }

            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// 滚动坐标
        /// </summary>
        public void scrollData()
        {
            if (data != null && data.listLines.Count() > 0)
            {
                // A dataIndex past the end is pulled back to the last line with a 1 px gap, so the
                // upward walk below runs.
                if (data.dataIndex >= data.listLines.Count() && data.listLines.Count() > 0)
                {
                    data.dataIndex = data.listLines.Count() - 1;
                    nDisTop = 1;
                }

                bool bChg = false;
                if (nDisTop > 0)
                {
                    while (nDisTop > 0)
                    {
                        if (data.dataIndex > 0)
                        {
                            nDisTop -= getHeight(data.listLines[data.dataIndex - 1]);

                            data.dataIndex--;
                            bChg = true;
                        }
                        else
                        {
                            setDataIndex(0);
                            nDisTop = 0;
                            break;
                        }
                    }
                }
                else
                {
                    // In the opposite case, while the first line is fully above the top its height
                    // is added back and dataIndex moves on; running off the end leaves the last
                    // line above the top for the rule below to limit.
                    while (nDisTop <= -1*getHeight(data.listLines[data.dataIndex]))
                    {
                        nDisTop += data.listLines[data.dataIndex].height;
                        data.dataIndex++;
                        if (data.listLines.Count() > data.dataIndex)
                        {
                            bChg = true;
                        }
                        else
                        {
                            setDataIndex(data.listLines.Count() - 1);
                            nDisTop -= data.listLines[data.dataIndex].height;
                            break;
                        }
                    }
                }
                // When the last line is first, it is top-aligned if shorter than the height minus
                // two empty lines; a taller one may scroll only until its bottom reaches
                // mid-height, so height 400 and a 600 px line floor nDisTop at -400.
                if (data.dataIndex == data.listLines.Count() - 1)
                {
                    // 当前数据行，占用高度小于编辑控件高度
                    if (data.listLines[data.dataIndex].height <= this.Height - getLineHeight()*2) 
                    {
                        // 让数据顶部和编辑控件顶部对齐
                        nDisTop = 0; 
                    }
                    // 当前数据行，占用高度大于编辑控件高度
                    else if (nDisTop < this.Height/2 - data.listLines[data.dataIndex].height)
                    {
                        nDisTop = this.Height / 2 - data.listLines[data.dataIndex].height;
                    }
                }
                // A moved dataIndex changes which data line each slot should show, so the controls
                // are remapped.
                if (bChg)
                {
                    setCtrData();
                }

                // The stored selection range is reapplied to the focused line's control when that
                // line is in view.
                if (data.dataForcusIndex != -1)
                {
                    int index = data.dataForcusIndex - data.dataIndex;
                    if (index >= 0 && index < listCtrLine.Count())
                    {
                        listCtrLine[index].textBox1Select(data.dataForcusStart, data.dataForcusLen);
                    }
                }
            }
            else
            {
                nDisTop = 0; 
            }
        }

        /// <summary>
        /// 跳转顶部
        /// </summary>
        public void goTop()
        {
            nDisTop = 0;
            setDataIndex(0);
            setCtrData();
            resizeComponents();
        }

        /// <summary>
        /// 跳转到最低端
        /// </summary>
        public void goEnd()
        {
            setDataIndex(Math.Max(data.listLines.Count() - 1, 0));
            // Puts the last line's bottom one empty-line height below the top; when that line
            // fits, the next scrollData resets nDisTop to 0 and shows it from its top.
            nDisTop = data.listLines.Count() > 0 ? getLineHeight() - getHeight(data.listLines[data.dataIndex]) : 0;
            setCtrData();
            resizeComponents();
        }
        /// <summary>
        /// Out-of-range lines are ignored; the target becomes the first shown line and takes the
        /// focus index.
        /// </summary>
        public void goLine(int nLine)
        {
            if (nLine >= 0 && nLine < data.listLines.Count())
            {
                nDisTop = 0;
                data.dataIndex = nLine;
                data.dataForcusIndex = nLine;
                setCtrData();
                resizeComponents();
            }
        }

        /// <summary>
        /// 获取行高
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private int getHeight(DataLine line)
        {
            // A height of 0 means not measured yet; the spare control measures the text at the
            // current font size and the result is cached on the line.
            if (line.height == 0)
            {
                m_EditorLineControl.setContentFontSize(ModelData.setting.contentFontSize);
                m_EditorLineControl.Text = line.text;
                line.height = m_EditorLineControl.getHeight();
            }
            return line.height;
        }
        private int  getLineHeight()
        {
            // Height of a line with no text, used as the unit for margins.
            return getHeight(new DataLine());
        }
        /// <summary>
        /// 确定聚焦能显示
        /// </summary>
        public void assureFocusShow()
        {
            // nSum ends as the bottom of the focused line, counting an empty-line height for any
            // index past the data.
            int nSum = nDisTop;
            for (int i = 0; i <= data.dataForcusIndex - data.dataIndex; i++)
            {
                if (data.dataIndex + i < data.listLines.Count())
                {
                    nSum += getHeight(data.listLines[data.dataIndex + i]);
                }
                else
                {
                    nSum += getHeight(new DataLine());
                }
            }

            // 超出主控件显示范围，提升相应高度
            if (this.Height - m_labelBottomEdge.Height - nSum < 0)
            {
                // An overflow past the area above the bottom edge label raises the content by
                // exactly that amount; Height 300, label 10 and nSum 320 add -30 to nDisTop.
                nDisTop += this.Height - m_labelBottomEdge.Height - nSum;
            }
            // Focus at or above the first shown line sets nDisTop to the heights between them, so
            // scrollData walks back and top-aligns it; dataIndex 10, focus 8 and heights of 20
            // give 40 and end at dataIndex 8 with nDisTop 0.
            if (data.dataForcusIndex <= data.dataIndex)
            {
                nDisTop = 0;
                for (int i = data.dataIndex -1; i >= data.dataForcusIndex && i >=0; i--)
                {
                    nDisTop += getHeight(data.listLines[i]);
                }
            }
        }
        /// <summary>
        /// 确定y能显示
        /// 如果超过底部，则底部对齐，返回 true
        /// 否则 return false
        /// </summary>
        /// <param name="y"></param>
        /// <returns></returns>
        public bool assureYShow(int y)
        {
            // The caller must run resizeComponents for the shift to show.
            bool bRet = false;
            // 超出主控件显示范围，提升相应高度
            if (this.Height - m_labelBottomEdge.Height - y < 0)
            {
                nDisTop += this.Height - m_labelBottomEdge.Height - y;
                bRet = true;
            }
            return bRet;
        }
    }
}
