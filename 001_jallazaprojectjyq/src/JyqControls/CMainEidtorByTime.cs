/*
 * Shows editor lines read-only and gives each one a right-click menu to copy its text, go to it in
 * the main editor, mark it complete or delete it. m_listClassIds runs index-for-index with
 * data.listLines, and removeById and orderReverse change both lists together. A right-click stores
 * the row's class id, line id and text, and the menu handlers act on those stored values. The menu
 * is built when the first child control is added, and derived editors change which items show by
 * overriding contextMenuStrip1_Opening.
 */
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.Tools;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using jallaza.project.jyq.Resources; 

namespace jallaza.project.jyq.JyqControls
{
    class CMainEidtorByTime : MainEditorControl
    {
        /// <summary>
        /// Class id, line id and text of the row last right-clicked; the menu handlers read these.
        /// </summary>
        string m_text;
        string m_classifyid;
        string m_id;
        /// <summary>
        /// Class id of each line, at the same index as data.listLines; the right-click lookup
        /// indexes it with data.dataIndex plus the row number.
        /// </summary>
        protected List<string> m_listClassIds = new List<string>();
        System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_copy;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_goItem;
        protected System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_complete;
        protected System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem_del;
        public CMainEidtorByTime()
        {
        }
        /// <summary>
        /// Every child control gets the main form's drag handlers plus the right-click handler; the
        /// menu is built with the first added control.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            Control con = e.Control;
            // The line controls receive the mouse events, so the main form's drag handlers and the
            // row-picking handler are attached to each child.
            con.MouseDown += FormFactory.getMainForm().panelCenter_MouseDown;
            con.MouseUp += FormFactory.getMainForm().panelCenter_MouseUp;
            con.MouseMove += FormFactory.getMainForm().panelCenter_MouseMove;
            con.MouseDown += ctrLine_MouseDown;
            if (contextMenuStrip1 == null)
                InitializeMenu();
        }
        // new Keyboard shortcut
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool ret = false;
            switch (keyData)
            {
                case Keys.Up:
                    // Returning true marks Up and Down as handled so they are not passed on; each
                    // press moves nDisTop by 30 and lays the lines out again.
                    nDisTop += 30;
                    resizeComponents();
                    ret = true;
                    break;
                case Keys.Down:
                    nDisTop -= 30;
                    resizeComponents();
                    ret = true;
                    break;
                default:
                    ret = base.ProcessCmdKey(ref msg, keyData);
                    break;
            }
            return ret;
        }
        protected override int addCtrLine(int posY, string strText, string strTimer, int index)
        {
            int endpos = base.addCtrLine(posY, strText,strTimer, index);
            // Relies on the base call having appended the new line at the end of listCtrLine.
            int lastIndex = listCtrLine.Count() - 1;
            listCtrLine[lastIndex].setReadonly();
            return endpos;
        }
        /// <summary>
        /// 设置数据，需要和数据的class位置对应 
        /// </summary>
        /// <param name="dataIn"></param>
        /// <param name="listClassIds"></param>
        public void setDataWithClass(DataMainEditor dataIn, List<string> listClassIds)
        {
            // The list is stored by reference, so later changes made by this control also change
            // the caller's list.
            m_listClassIds = listClassIds;
            setData(dataIn);
        }
        // 没有缓存，只能用跳过
        public void removeById(string id)
        {
            // The class ids are filtered first, by index against data.listLines, while both lists
            // still line up. For example, lines [a,b,a] with ids [c1,c2,c3], removing id a, leave
            // [c2] and [b]. Every line with the id is removed, not just the first.
            m_listClassIds = m_listClassIds.Where((m, i) => data.listLines[i].id != id).ToList();
            data.listLines.RemoveAll(m => m.id == id);
            invalidAllLine();
            setCtrData(); //skip 功能
            resizeComponents();
        }
        #region 界面
        private void ctrLine_MouseDown(object sender, EventArgs args)
        {
            if (Control.MouseButtons == MouseButtons.Right)
            {
                // 计算当前位置在哪个行 坐标 
                Point point = this.PointToClient(Control.MousePosition);
                int posY = point.Y;
                int nIndex = listCtrLine.Count() - 1;
                for (int i = 0; i < listCtrLine.Count(); i++)
                {
                    if (listCtrLine[i].Location.Y > posY)
                    {
                        nIndex = i - 1;
                        break;
                    }
                }
                // A click above the first line's top gives -1, which is clamped to row 0.
                if (nIndex < 0)
                    nIndex = 0;
                // Rows are offset by data.dataIndex into the full lists, and the menu opens only
                // when that index has a class id.
                if (data.dataIndex + nIndex < m_listClassIds.Count)
                {
                    m_classifyid = (m_listClassIds[data.dataIndex + nIndex]);
                    m_id = (data.listLines[data.dataIndex + nIndex].id);
                    m_text = data.listLines[data.dataIndex + nIndex].text;
                    contextMenuStrip1.Show(Control.MousePosition);
                }
            }
        }
        /// <summary>
        /// Built once, on the first added child, and kept afterwards. The Opening handler is
        /// virtual so derived editors can change which items show.
        /// </summary>
        private void InitializeMenu()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ToolStripMenuItem_copy= new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_goItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_complete = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem_del = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItem_copy,
            this.ToolStripMenuItem_goItem,
            this.ToolStripMenuItem_complete,
            this.ToolStripMenuItem_del});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(153, 70);
            this.contextMenuStrip1.Opening += contextMenuStrip1_Opening;
            // 
            // ToolStripMenuItem_copy
            // 
            this.ToolStripMenuItem_copy.Name = "ToolStripMenuItem_copy";
            this.ToolStripMenuItem_copy.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_copy.Text = "复制";
            this.ToolStripMenuItem_copy.Click += this.ToolStripMenuItem_copy_Click;
            // 
            // ToolStripMenuItem_goItem
            // 
            this.ToolStripMenuItem_goItem.Name = "ToolStripMenuItem_goItem";
            this.ToolStripMenuItem_goItem.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_goItem.Text = "定位";
            this.ToolStripMenuItem_goItem.Click += ToolStripMenuItem_goItem_Click;
            // 
            // ToolStripMenuItem_complete
            // 
            this.ToolStripMenuItem_complete.Name = "ToolStripMenuItem_goItem";
            this.ToolStripMenuItem_complete.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_complete.Text = "已完成";
            this.ToolStripMenuItem_complete.Click += ToolStripMenuItem_complete_Click;
            //
            this.ToolStripMenuItem_del.Name = "ToolStripMenuItem_goItem";
            this.ToolStripMenuItem_del.Size = new System.Drawing.Size(152, 22);
            this.ToolStripMenuItem_del.Text = "删除本条";
            this.ToolStripMenuItem_del.Click += ToolStripMenuItem_del_Click;
            // LabelLogLineControl
            // 
            this.Name = "LabelLogLineControl";
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        private void ToolStripMenuItem_copy_Click(object sender, EventArgs e)
        {
            // Clipboard.SetText throws on a null or empty string, so an empty line copies nothing.
            if (!string.IsNullOrEmpty(m_text))
                Clipboard.SetText(m_text);
        }
        private void ToolStripMenuItem_goItem_Click(object sender, EventArgs e)
        {
            // Moves the main editor to the item's class and line, then hides the current form.
            FormFactory.getMainForm().mainEditor.goItem(m_classifyid, m_id);
            FormFactory.hideCurForm();
        }
        private void ToolStripMenuItem_complete_Click(object sender, EventArgs e)
        {
            // Passes false as the third argument, then refreshes the reminder view through
            // FormLogDateLine.updateRemind.
            ModelData.modelMain.completeReminder(m_classifyid, m_id,false);
            FormLogDateLine.updateRemind();
        }
        private void ToolStripMenuItem_del_Click(object sender, EventArgs e)
        {
            // Deletes the item through CUpdateWinAndServ and refreshes the same view.
            CUpdateWinAndServ.delItem(m_classifyid,m_id);
            FormLogDateLine.updateRemind();
        }
        protected virtual void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // goItem is enabled only when the class id matches a tag in the main model and the
            // line id is found in that class's lines.
            bool bShowMenu = false;
            if (!string.IsNullOrEmpty(m_classifyid) && !string.IsNullOrEmpty(m_id))
            {
                int nIndex = ModelData.modelMain.data.FindIndex(m => m.tag.id == m_classifyid);
                if (nIndex != -1)
                {
                    int nLineId = ModelData.modelMain.data[nIndex].data.listLines.FindIndex(m => m.id == m_id);
                    if (nLineId != -1)
                    { // 查看这个数据里是否有数据 
                        bShowMenu = true;
                    }
                }
            }
            if(bShowMenu)
                ToolStripMenuItem_goItem.Enabled = true;
            else
                ToolStripMenuItem_goItem.Enabled = false;
        }
        #endregion
        public override void orderReverse()
        {
            // Lines with a remind time are expected to come first, and only that leading run is
            // reversed. With [t1,t2,t3,n1,n2] the first empty time is at index 3, so the result is
            // [t3,t2,t1,n1,n2]. With no empty time, the whole list is reversed.
            int nIndex = data.listLines.FindIndex(m => string.IsNullOrEmpty(m.remindSetting.remindDateTime));
            if (nIndex == -1)
                nIndex = data.listLines.Count;
            data.listLines.Reverse(0, nIndex);
            // The same range of class ids is reversed so they stay aligned with the lines.
            m_listClassIds.Reverse(0, nIndex);
            // The data index is reset to 0 before setData redraws.
            setDataIndex(0);
            setData(data);
        }
    }
}
