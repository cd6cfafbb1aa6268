/*
 * Switches one panel between three lists under a row of tabs: upcoming reminders, completed items
 * and the operation history. The reminder and completed editors are created the first time their
 * tab is shown and added through addView. The history panel exists from the start, and ctr_Resize
 * gives every existing view the same body rectangle below the tabs. showView records the current
 * tab in m_nView, and updateRemind and showHistory check it before they rebuild anything. The
 * history tab first shows the locally stored time axis, then asks the server for the newest page,
 * and scrolling near the bottom appends older pages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using jallaza.project.jyq.BLL;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 时间轴：按时间排列的提醒、已完成的事项、操作历史，三页切换
    /// </summary>
    public class FormLogDateLine : CWinBase
    {
        /// <summary>
        /// Tab indexes: the constructor stores the same numbers in each tab's Tag, so the order of
        /// the tab names must match these values.
        /// </summary>
        private const int VIEW_REMIND = 0;
        private const int VIEW_COMPLETE = 1;
        private const int VIEW_HISTORY = 2;

        private List<CLabel> m_listTabs = new List<CLabel>();
        private CLabel m_buttonReverse;
        private CComboBox m_comboClass;
        private CMainEidtorByTime m_editorByTime;
        private CMainEditorComp m_editorComp;
        private Panel m_panelHistory;
        private Label m_labelEmpty;
        /// <summary>
        /// Kept while the panel is hidden, so ctr_show reopens on the same tab.
        /// </summary>
        private int m_nView = VIEW_REMIND;
        /// <summary>
        /// True means reminders are listed latest first; the flag survives rebuilds of the list.
        /// </summary>
        private bool m_bReverse = false;
        /// <summary>
        /// Set for the duration of loadHistory so that a second call made meanwhile returns at
        /// once.
        /// </summary>
        private bool m_bLoading = false;

        public FormLogDateLine()
        {
            this.Font = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            string[] tabs = new string[] { "提醒", "已完成", "历史" };
            for (int i = 0; i < tabs.Length; i++)
            {
                CLabel tab = new CLabel();
                tab.Text = tabs[i];
                tab.Size = new Size(60, 28);
                tab.Location = new Point(10 + i * 65, 10);
                // tab_Click casts this Tag back to int and passes it to showView.
                tab.Tag = i;
                tab.Click += new EventHandler(tab_Click);
                m_listTabs.Add(tab);
                this.Controls.Add(tab);
            }

            m_buttonReverse = new CLabel();
            m_buttonReverse.Text = "倒序";
            m_buttonReverse.Size = new Size(60, 28);
            m_buttonReverse.setWhiteBlack();
            m_buttonReverse.Click += new EventHandler(buttonReverse_Click);
            this.Controls.Add(m_buttonReverse);

            m_comboClass = new CComboBox();
            m_comboClass.Size = new Size(120, 28);
            m_comboClass.itmeChanged += new Action<string>(comboClass_itmeChanged);
            this.Controls.Add(m_comboClass);

            m_panelHistory = new Panel();
            m_panelHistory.AutoScroll = true;
            m_panelHistory.BackColor = Color.Transparent;
            // Scrollbar drags and the mouse wheel both check whether the list has reached its
            // bottom, which loads the next, older page.
            m_panelHistory.Scroll += new ScrollEventHandler(panelHistory_Scroll);
            m_panelHistory.MouseWheel += new MouseEventHandler(panelHistory_MouseWheel);
            this.Controls.Add(m_panelHistory);

            m_labelEmpty = new Label();
            m_labelEmpty.AutoSize = true;
            m_labelEmpty.BackColor = Color.Transparent;
            m_labelEmpty.Location = new Point(20, 60);
            this.Controls.Add(m_labelEmpty);

            initPanel(ctr_Resize);
        }

        public override void ctr_show()
        {
            fillParent();
            showView(m_nView);
        }

        private Rectangle getBodyRect()
        {
            // The body starts a scaled 10 pixels under the tabs; the height is clamped at 0 so
            // that a very small panel still gives a valid rectangle.
            int nTop = m_listTabs[0].Bottom + CWidgetScale.getScale(10);
            return new Rectangle(0, nTop, this.Width, Math.Max(0, this.Height - nTop));
        }

        private void ctr_Resize(object sender, EventArgs e)
        {
            int nRight = this.Width - CWidgetScale.getScale(10);
            m_buttonReverse.Location = new Point(nRight - m_buttonReverse.Width, m_listTabs[0].Top);
            m_comboClass.Location = new Point(nRight - m_comboClass.Width, m_listTabs[0].Top);
            Rectangle rect = getBodyRect();
            // The editors are still null when their tab has never been opened.
            foreach (Control ctr in new Control[] { m_editorByTime, m_editorComp, m_panelHistory })
            {
                if (ctr != null)
                {
                    ctr.Bounds = rect;
                }
            }
            // History rows are repositioned because their placement depends on the panel's scroll
            // offset.
            layoutHistory();
        }

        private void tab_Click(object sender, EventArgs e)
        {
            showView((int)((Control)sender).Tag);
        }

        private void showView(int nView)
        {
            m_nView = nView;
            for (int i = 0; i < m_listTabs.Count; i++)
            {
                if (i == nView)
                {
                    m_listTabs[i].setSelected();
                }
                else
                {
                    m_listTabs[i].setWhiteBlack();
                }
            }
            // Only the control that belongs to the current tab stays visible: the reverse button
            // for reminders and the category filter for completed items.
            m_buttonReverse.Visible = nView == VIEW_REMIND;
            m_comboClass.Visible = nView == VIEW_COMPLETE;
            m_panelHistory.Visible = nView == VIEW_HISTORY;
            if (m_editorByTime != null)
            {
                m_editorByTime.Visible = nView == VIEW_REMIND;
            }
            if (m_editorComp != null)
            {
                m_editorComp.Visible = nView == VIEW_COMPLETE;
            }
            switch (nView)
            {
                case VIEW_REMIND:
                    showRemind();
                    break;
                case VIEW_COMPLETE:
                    showComplete();
                    break;
                default:
                    // The history tab re-reads the time axis from the local file and shows it at
                    // once. Then loadHistory(false) asks the server for the newest page and
                    // rebuilds the list again if that succeeds.
                    ModelData.timeAxis = CTimeAxisData.readFromFile();
                    showHistory();
                    loadHistory(false);
                    break;
            }
        }

        private void addView(Control ctr)
        {
            ctr.Bounds = getBodyRect();
            this.Controls.Add(ctr);
            // The new view is raised so that it covers the other views, which occupy the same
            // rectangle.
            ctr.BringToFront();
        }

        #region 提醒
        /// <summary>
        /// 所有分类里有提醒时间的行，按提醒时间排列
        /// </summary>
        public void showRemind()
        {
            if (m_editorByTime == null)
            {
                m_editorByTime = new CMainEidtorByTime();
                addView(m_editorByTime);
            }
            List<Tuple<DateTime, DataLine, string>> listRemind = new List<Tuple<DateTime, DataLine, string>>();
            foreach (ModelTagAndData tagData in ModelData.modelMain.data)
            {
                foreach (DataLine line in tagData.data.listLines)
                {
                    DateTime dt;
                    // A line qualifies when it has a reminder that is not marked for deletion, is
                    // not completed and has a non-empty reminder time. The real reminder time is
                    // parsed first, and the plain reminder time only when the real one does not
                    // parse; a line where neither parses is left out.
                    if (line.remindSetting != null && line.remindSetting.actionType != (int)CHttp.eActionType.delete && !line.isCompleted
                        && !string.IsNullOrEmpty(line.remindSetting.remindDateTime)
                        && (DateTime.TryParse(line.remindSetting.remindRealDateTime, out dt) || DateTime.TryParse(line.remindSetting.remindDateTime, out dt)))
                    {
                        // The editor receives the copyNew result with its height reset to 0, not
                        // the stored line itself.
                        DataLine lineCopy = line.copyNew();
                        lineCopy.height = 0;
                        // The category id is carried with each line so that it can be handed to
                        // the editor in the same order.
                        listRemind.Add(Tuple.Create(dt, lineCopy, tagData.tag.id));
                    }
                }
            }
            // Sorted by ascending reminder time; OrderBy is stable, so equal times keep their
            // category and line order.
            listRemind = listRemind.OrderBy(m => m.Item1).ToList();
            DataMainEditor data = new DataMainEditor();
            data.listLines.AddRange(listRemind.ConvertAll(m => m.Item2));
            // The list of category ids lines up index for index with data.listLines.
            m_editorByTime.setDataWithClass(data, listRemind.ConvertAll(m => m.Item3));
            // A rebuilt list is always ascending, so a saved reverse choice is applied again after
            // each rebuild.
            if (m_bReverse)
            {
                m_editorByTime.orderReverse();
            }
            showEmpty(listRemind.Count == 0, "当前无任何提醒事项");
        }

        /// <summary>
        /// 提醒改变（完成、删除）后，正在显示的提醒列表重新生成
        /// </summary>
        public static void updateRemind()
        {
            FormLogDateLine form = FormFactory.s_FormLogDateLine;
            // The list is rebuilt only while it is on screen; otherwise the next showView builds
            // it anyway.
            if (form != null && form.Visible && form.m_nView == VIEW_REMIND)
            {
                form.showRemind();
            }
        }

        private void buttonReverse_Click(object sender, EventArgs e)
        {
            m_bReverse = !m_bReverse;
            // The button text names the order that the next click switches to.
            m_buttonReverse.Text = m_bReverse ? "正序" : "倒序";
            // The current list is reversed in place; if the editor has no data yet, showRemind
            // applies the flag when it builds the list.
            if (m_editorByTime != null && m_editorByTime.data != null)
            {
                m_editorByTime.orderReverse();
            }
        }
        #endregion

        #region 已完成
        private void showComplete()
        {
            Dictionary<string, string> dicClass = new Dictionary<string, string>();
            // The key -1 stands for all categories and is always the first entry.
            dicClass.Add("-1", "全部分类");
            foreach (ModelTagAndData tagData in ModelData.modelMain.data)
            {
                // When two categories share an id, the first one's name is kept.
                if (!dicClass.ContainsKey(tagData.tag.id))
                {
                    dicClass.Add(tagData.tag.id, tagData.tag.text);
                }
            }
            // The previous selection is read before setData replaces the items. It is restored if
            // its category still exists; otherwise the list falls back to -1, meaning all
            // categories.
            string strSel = m_comboClass.SelectedValue as string;
            m_comboClass.setData(dicClass);
            if (!string.IsNullOrEmpty(strSel) && dicClass.ContainsKey(strSel))
            {
                m_comboClass.setSelect(strSel);
            }
            else
            {
                strSel = "-1";
            }
            if (m_editorComp == null)
            {
                m_editorComp = new CMainEditorComp();
                addView(m_editorComp);
            }
            // The editor loads the completed items of the chosen category id, or of every category
            // for -1.
            m_editorComp.init(strSel);
            showEmpty(m_editorComp.data.listLines.Count == 0, "没有已完成的事项");
        }

        private void comboClass_itmeChanged(string strClassId)
        {
            if (m_editorComp != null)
            {
                m_editorComp.init(strClassId);
                showEmpty(m_editorComp.data.listLines.Count == 0, "没有已完成的事项");
            }
        }
        #endregion

        #region 历史
        /// <summary>
        /// 用 ModelData.timeAxis 里的记录重建历史列表
        /// </summary>
        public void showHistory()
        {
            // A call made while another tab is shown does nothing; the list is rebuilt when the
            // history tab opens.
            if (m_nView != VIEW_HISTORY)
            {
                return;
            }
            m_panelHistory.SuspendLayout();
            // Disposing a child also removes it from Controls, so the loop keeps taking index 0
            // until the panel is empty.
            while (m_panelHistory.Controls.Count > 0)
            {
                m_panelHistory.Controls[0].Dispose();
            }
            // The scroll position is reset before rows are added, so that layoutHistory places
            // them from the top.
            m_panelHistory.AutoScrollPosition = Point.Empty;
            if (ModelData.timeAxis != null)
            {
                addHistory(ModelData.timeAxis.datas);
            }
            m_panelHistory.ResumeLayout();
            showEmpty(m_panelHistory.Controls.Count == 0, "没有操作历史");
        }

        private void addHistory(IEnumerable<CTimeAxisItem> items)
        {
            foreach (CTimeAxisItem item in items)
            {
                LabelLogLineControl ctr = new LabelLogLineControl();
                ctr.Width = getHistoryWidth();
                ctr.setData(item);
                m_panelHistory.Controls.Add(ctr);
            }
            layoutHistory();
        }

        private int getHistoryWidth()
        {
            // Rows are as wide as the client area less a scrollbar, but never narrower than a
            // scaled 200. Example: a client width of 400 and a scrollbar of 17 give 383.
            return Math.Max(CWidgetScale.getScale(200), m_panelHistory.ClientSize.Width - SystemInformation.VerticalScrollBarWidth);
        }

        private void layoutHistory()
        {
            // Rows start at the current scroll offset, which is zero or negative, because child
            // locations are relative to the visible area. Example: when the panel is scrolled 300
            // down, the first row goes to y -300, and a row 40 high puts the next one at -260.
            int y = m_panelHistory.AutoScrollPosition.Y;
            foreach (Control ctr in m_panelHistory.Controls)
            {
                ctr.Location = new Point(0, y);
                y += ctr.Height;
            }
        }

        /// <summary>
        /// bNext 为 false 时从服务器取最新一页重建列表，为 true 时把更早的一页接在后面
        /// </summary>
        private void loadHistory(bool bNext)
        {
            // Nothing is fetched while a load is running, for a local user, or for a next page
            // once the server has reported the end.
            if (m_bLoading || ModelData.appConf.isLocalUser() || (bNext && ModelData.timeAxis.bEnd))
            {
                return;
            }
            m_bLoading = true;
            // The count taken before the request lets the append path add only the items after
            // those already shown. This relies on a new page being added at the end of datas.
            int nCount = ModelData.timeAxis.datas.Count;
            if (ModelData.timeAxis.getPageFromServ(bNext))
            {
                if (bNext)
                {
                    addHistory(ModelData.timeAxis.datas.Skip(nCount));
                }
                else
                {
                    // For the first page the whole list is rebuilt from the updated time axis.
                    showHistory();
                }
            }
            m_bLoading = false;
        }

        private void checkHistoryBottom()
        {
            // A load starts when the visible bottom is within 5 pixels of the end of the content.
            // Example: a scroll value of 600, a client height of 300 and a content height of 903
            // give 900 >= 898.
            if (m_panelHistory.VerticalScroll.Value + m_panelHistory.ClientSize.Height >= m_panelHistory.DisplayRectangle.Height - 5)
            {
                loadHistory(true);
            }
        }

        private void panelHistory_Scroll(object sender, ScrollEventArgs e)
        {
            checkHistoryBottom();
        }

        private void panelHistory_MouseWheel(object sender, MouseEventArgs e)
        {
            checkHistoryBottom();
        }
        #endregion

        private void showEmpty(bool bEmpty, string strText)
        {
            m_labelEmpty.Text = strText;
            m_labelEmpty.Visible = bEmpty;
            if (bEmpty)
            {
                // The placeholder is placed just below the tabs and raised above the current view,
                // which fills the same area.
                m_labelEmpty.Location = new Point(CWidgetScale.getScale(20), getBodyRect().Top + CWidgetScale.getScale(10));
                m_labelEmpty.BringToFront();
            }
        }
    }
}
