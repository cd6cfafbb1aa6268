/*
 * Builds the vertical list of toolbar buttons shown in the "more" drop-down, one row per entry of
 * the static listData. initComponent must be called to create the buttons. Each click first hides
 * the hosting form and then runs that entry's ToolsControl handler. The control's height is the
 * row count times MainForm.toolsHeight, and its parent is kept at the same size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using jallaza.project.jyq.Resources;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 工具栏“更多”下拉框的内容：窗口变窄时放不下的按钮（皮肤、设置、强制更新、教程），
    /// 顺序与 ToolsControl.m_listToolItemCanHide 相同，每行一个。
    /// </summary>
    public class ToolsSubControl : UserControl
    {
        // 提示文字、图标、点击处理
        public static List<Tuple<string, Image, EventHandler>> listData = new List<Tuple<string, Image, EventHandler>>()
        {
            Tuple.Create<string, Image, EventHandler>("皮肤", Resource1.tools_skin, ToolsControl.buttonSkin_Click),
            Tuple.Create<string, Image, EventHandler>("软件设置", Resource1.tools_setting, ToolsControl.buttonSetting_Click),
            Tuple.Create<string, Image, EventHandler>("强制更新", Resource1.tools_synicForce, ToolsControl.buttonSyncForce_Click),
            Tuple.Create<string, Image, EventHandler>("软件教程", Resource1.tools_help, ToolsControl.buttonHelp_Click),
        };

        /// <summary>
        /// Filled by initComponent in listData order, so index i matches listData[i].
        /// </summary>
        public List<CToolBarItem> listCtr = new List<CToolBarItem>();
        private ToolTip m_toolTip = new ToolTip();

        public ToolsSubControl()
        {
            this.Margin = new Padding(0);
            this.BackColor = Color.FromArgb(80, 80, 80);
            // Height is the row count times MainForm.toolsHeight; with the four entries in
            // listData that is four rows.
            this.Size = new Size(32, MainForm.toolsHeight * listData.Count);
        }

        public void initComponent()
        {
            for (int i = 0; i < listData.Count; i++)
            {
                CToolBarItem item = new CToolBarItem();
                item.BackgroundImage = listData[i].Item2;
                item.BackgroundImageLayout = ImageLayout.Center;
                item.Size = new Size(32, MainForm.toolsHeight);
                item.Location = new Point(0, MainForm.toolsHeight * i);
                // The two handlers run in subscription order, so the drop-down is hidden before
                // the entry's action runs.
                item.Click += new EventHandler(item_Click);
                item.Click += listData[i].Item3;
                m_toolTip.SetToolTip(item, listData[i].Item1);
                listCtr.Add(item);
                this.Controls.Add(item);
            }
        }

        // 下拉框窗体跟随内容的大小（显示的行数）
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (this.Parent != null)
            {
                // Keeps the hosting form the same size as this control whenever the control is
                // resized; before it has a parent nothing is changed.
                this.Parent.Size = this.Size;
            }
        }

        // 点击后收起下拉框
        private void item_Click(object sender, EventArgs e)
        {
            Form form = this.FindForm();
            if (form != null)
            {
                form.Hide();
            }
        }
    }
}
