/*
 * Implements a popup panel that collects due reminders in the list m_data and shows one at a time:
 * a count header, the item's group label, and up to four wrapped lines of its text. init builds
 * the list from model reminders that are already due and hooks onAlarm to the alarm sources.
 * onAlarm appends newly fired items, shows the panel, and may start sound, icon animation and
 * auto-hide timers. m_index is the shared cursor into m_data; the navigation, complete, delete and
 * delay handlers move or clamp it, then call updateButtonStatus to refresh the arrows and the
 * delay button. Whenever the control becomes invisible, ctr_VisibleChanged stops the sound and
 * icon animation.
 */
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.Core;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Resources;
using jallaza.project.jyq.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// The constructor places children at fixed unscaled pixel coordinates and then has
    /// CWidgetScale scale the built tree, while paint code scales its own literals through
    /// CWidgetScale.getScale.
    /// </summary>
    public class CMsg:UserControl
    {
        /// <summary>
        /// One reminder entry, as held in m_data and as serialized through the data contract. id
        /// and idClass locate the line in ModelData.modelMain, text and textClass are what the
        /// panel shows, and dtAlarm orders entries in init.
        /// </summary>
        [DataContract]
        public class CMsgData
        {
            /// <summary>
            /// Starting the display strings empty means an entry built without them, such as the
            /// empty one OnPaint creates, still has non-null text.
            /// </summary>
            public CMsgData() { text = string.Empty; textClass = string.Empty; }
            [DataMember]
            public string id;
            [DataMember]
            public string idClass;
            [DataMember]
            public string text;
            [DataMember]
            public string textClass;
            [DataMember]
            public DateTime dtAlarm;
            /// <summary>
            /// Reads the stored content under the key "msgData" and deserializes it; when that
            /// yields null the caller gets an empty list instead, so callers need no null check.
            /// </summary>
            public static List<CMsgData> readFromFile()
            {
                List<CMsgData> l = null;
                string str = CSerialize.readContent("msgData");
                l = CSaveData<List<CMsgData>>.getDataOnly(str);
                l = l == null ? new List<CMsgData>() : l;
                return l;
            }
            public static void saveToFile(List<CMsgData> dataIn)
            {
            }
        }
        /// <summary>
        /// Cursor into m_data for the entry on display. It is clamped to 0 when the list empties,
        /// so readers compare it with m_data.Count() before indexing.
        /// </summary>
        private int m_index ;
        /// <summary>
        /// Newly fired reminders are appended at the end, and Show always selects the last entry.
        /// </summary>
        public  List<CMsgData> m_data = new List<CMsgData>();
        /// <summary>
        /// Created once by init; removeById, removeByClassId, reminderChanged and clear all call
        /// into it, so they need init to have run first.
        /// </summary>
        public CAlarm m_alarm;
        public CCtrMsgDetail.ADataItem m_itemData = CCtrMsgDetail.ADataItem.getData();
        /// <summary>
        /// Delay options keyed by minutes: 30, 60, one day (1440) and one week (10080). The
        /// constructor turns each into a menu item whose Tag holds the key, and buttonDelay_Click
        /// and buttonDelay_Sel branch on that number.
        /// </summary>
        private Dictionary<int, string> m_dicDelay = new Dictionary<int, string>() { {30,"30分钟" },
        { 60,"60分钟" },{ 24*60,"明天" },{7*24*60,"下周" } };
        /// <summary>
        /// Entries for the "more" menu, keyed by the command string that buttonMore_Sel switches
        /// on.
        /// </summary>
        private Dictionary<string, string> m_dicMore = new Dictionary<string, string>() {
            { "compDel","完成删除" }
        };
        /////////////////////////////////////////////////////////
        CLabel m_labelClass;
        CLabel m_buttonPre;
        CLabel m_buttonNext;
        CLabel m_buttonDelay;
        CLabel m_buttonMore;

        Image m_icon;
        ContextMenuStrip m_cmsDelay;
        ContextMenuStrip m_cmsMore;
        private IContainer components;
        /// <summary>
        /// Stored unscaled here and replaced with scaled values by scaleOnece in the constructor;
        /// OnPaint reads these two directly, while the raw literals it uses go through
        /// CWidgetScale.getScale.
        /// </summary>
        Padding m_padding = new Padding(10);
        int m_TitleHeight = 35;

        /// <summary>
        /// Builds every child label at fixed unscaled coordinates for a 300 by 200 panel and wires
        /// their click handlers and the two dropdown menus. Only then does it scale the layout
        /// fields and the whole widget tree.
        /// </summary>
        public CMsg()
        {
            #region CLabel
            CLabel labelDetail = new CLabel();
            labelDetail.Location = new Point(220,5);
            labelDetail.Size = new Size(60, 25);
            labelDetail.Text = "查看详情";
            labelDetail.setWhiteBlack();
            this.Controls.Add(labelDetail);
            labelDetail.Click += buttonDetail_Click;


            // The group label whose text and width setClass later updates for the current entry.
            labelDetail = new CLabel();
            labelDetail.Location = new Point(20, 50);
            labelDetail.Size = new Size(80, 22);
            labelDetail.Text = "";
            labelDetail.setSelected();
            labelDetail.BackColor = CGloable.colorTextDisabled;
            this.Controls.Add(labelDetail);
            m_labelClass = labelDetail;
            this.Size = new Size(300, 200);
            #endregion
            // m_padding is still the unscaled 10 here, so the action row sits at y = 160 before
            // CWidgetScale scales the children.
            int iY = 170 - m_padding.Bottom;

            #region pre next
            labelDetail = new CLabel();
            labelDetail.Location = new Point(218, 50);
            labelDetail.Size = new Size(28, 22);
            labelDetail.BackgroundImage = Resource1.msg_left;
            this.Controls.Add(labelDetail);
            labelDetail.Click += buttonPre_Click;
            m_buttonPre = labelDetail;

            labelDetail = new CLabel();
            labelDetail.Location = new Point(250, 50);
            labelDetail.Size = new Size(28, 22);
            labelDetail.BackgroundImage = Resource1.msg_right;
            this.Controls.Add(labelDetail);
            labelDetail.Click += buttonNext_Click;
            m_buttonNext = labelDetail;
            #endregion
            #region 操作
            // Four action labels 65 wide, placed every 70 pixels from x = 10: complete, delete,
            // delay and more.
            labelDetail = new CLabel();
            labelDetail.Location = new Point(10, iY);
            labelDetail.Size = new Size(65, 32);
            labelDetail.Text = "已完成";
            labelDetail.setWhiteBlack();
            this.Controls.Add(labelDetail);
            labelDetail.Click += buttonComplete_Click;

            labelDetail = new CLabel();
            labelDetail.Location = new Point(10+ 70, iY);
            labelDetail.Size = new Size(65, 32);
            labelDetail.Text = "删除";
            labelDetail.setWhiteBlack();
            this.Controls.Add(labelDetail);
            labelDetail.Click += buttonDel_Click;

            labelDetail = new CLabel();
            labelDetail.Location = new Point(10+ 140, iY);
            labelDetail.Size = new Size(65, 32);
            labelDetail.Text = "延时";
            labelDetail.setWhiteBlack();
            labelDetail.setList();
            this.Controls.Add(labelDetail);
            labelDetail.Click += buttonDelay_Click;
            m_buttonDelay = labelDetail;


            labelDetail = new CLabel();
            labelDetail.Location = new Point(10 + 210, iY);
            labelDetail.Size = new Size(65, 32);
            labelDetail.Text = "更多";
            labelDetail.setWhiteBlack();
            labelDetail.setList();
            this.Controls.Add(labelDetail);
            labelDetail.Click += buttonMore_Click;
            m_buttonMore = labelDetail;


            // Each delay item carries its minute count in Tag. buttonDelay_Click and
            // buttonDelay_Sel unbox it with an int cast, so the Tag must stay an int.
            m_cmsDelay = new ContextMenuStrip();
            ToolStripMenuItem it;
            foreach(var entry in m_dicDelay)
            {
                it = new ToolStripMenuItem();
                it.Text = entry.Value;
                it.Click += buttonDelay_Sel;
                it.Tag = entry.Key;
                m_cmsDelay.Items.Add(it);
            }

            // The command string goes in Tag for buttonMore_Sel to switch on.
            m_cmsMore = new ContextMenuStrip();
            foreach (var entry in m_dicMore)
            {
                it = new ToolStripMenuItem();
                it.Text = entry.Value;
                it.Click += buttonMore_Sel;
                it.Tag = entry.Key;
                m_cmsMore.Items.Add(it);
            }
            #endregion
                         m_icon = Resource1.editor_msg;
            // Hooking visibility lets every path that hides the panel also stop the music and icon
            // animation.
            this.VisibleChanged += ctr_VisibleChanged;
            this.BackColor = FormSkin.s_colorFixed;
            // The two layout fields are scaled here, once; later code treats them as already
            // scaled.
            scaleOnece();
            CWidgetScale.scaleWidget(this);
        }

        /// <summary>
        /// Adds an extended window style bit to the parameters used when the window handle is
        /// created.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams par = base.CreateParams;
                par.ExStyle |= 0x02000000;
                return par;
            }
        }

        void scaleOnece()
        {
            m_TitleHeight = CWidgetScale.getScale(m_TitleHeight);
            m_padding = CWidgetScale.getScale(m_padding);
        }
               
        /// <summary>
        /// Draws the header as three pieces placed left to right: a leading phrase, the entry count
        /// in a larger red font, then a trailing phrase, each x advanced by the measured width with
        /// small scaled overlaps. Below that come a white rounded box 105 scaled pixels high and
        /// the control's Text wrapped into at most four lines.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            {
                CMsgData data;
                // When m_index is past the end, as with an empty list, a new empty entry is used
                // instead of indexing m_data.
                if (m_data.Count() <= m_index)
                {
                    data = new CMsgData();
                }
                else 
                     data = m_data[m_index];
                Graphics g = e.Graphics;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                int x = m_padding.Left;
                g.DrawImage(m_icon, new Point(x, CWidgetScale.getScale(8)));
                x += m_icon.Width + CWidgetScale.getScale(3);
                Font fFont = new Font("Arial", CWidgetScale.getScale(14), FontStyle.Regular, GraphicsUnit.Pixel);
                string s = "您有";
                SizeF size = g.MeasureString(s,fFont);
                SolidBrush bBlack = new SolidBrush(Color.Black);
                g.DrawString(s, fFont, bBlack, new PointF(x, CWidgetScale.getScale(11)));
                // Subtracting a scaled 7 pulls the count closer to the phrase before it than the
                // measured width alone would.
                x += (int)size.Width - CWidgetScale.getScale(7);
                s =  m_data.Count().ToString();
                Font fontCount = new Font("Arial", CWidgetScale.getScale(18), FontStyle.Regular, GraphicsUnit.Pixel);
                size = g.MeasureString(s, fontCount);
                SolidBrush bCount = new SolidBrush(Color.FromArgb(255,57,54));
                g.DrawString(s, fontCount, bCount, new PointF(x, CWidgetScale.getScale(7)));
                x += (int)size.Width - CWidgetScale.getScale(5);
                s = "条消息提醒";
                size = g.MeasureString(s, fFont);
                g.DrawString(s, fFont, bBlack, new PointF(x, CWidgetScale.getScale(11)));
                x += (int)size.Width;      
                SolidBrush bg = new SolidBrush(Color.FromArgb(244, 244, 244));
                // The box spans the panel width minus left and right padding and starts just below
                // the title height plus top padding.
                CDraw.fillRRect(new Rectangle(m_padding.Left, m_TitleHeight + m_padding.Top,
                    this.Width - m_padding.Left - m_padding.Right, CWidgetScale.getScale(105)),
                    e.Graphics, CWidgetScale.getScale(10), Color.White, 0);
                // Text colour comes from the remindTextColor setting string, read again on each
                // paint.
                Color col = CSerialize.strToColor(ModelData.setting.remindTextColor);
                SolidBrush bText = new SolidBrush(col);
                // x1 is the character offset into Text already drawn; the loop stops after four
                // lines or once every character is used.
                for (int i = 0, x1=0; i < 4&& x1 < Text.Length; i++)
                {
                    string s1 = Text.Substring(x1, Text.Length - x1);
               
                    // Measures the remaining text in a box of the usable width and 1.5 line
                    // heights. c receives the number of characters that fit, and that count
                    // becomes this line's content.
                    g.MeasureString(s1, this.Font, 
                        new SizeF(this.Width - m_padding.Left-m_padding.Right-CWidgetScale.getScale(20),
                        Font.GetHeight() * 1.5f), StringFormat.GenericTypographic,out int c, out int l);
                    s1 = Text.Substring(x1,c);
                    // On the fourth line with text still left, the last getScale(2) characters are
                    // dropped and an ellipsis appended. For example, at a scale of 1, a
                    // 20-character line becomes 18 characters plus "...".
                    if(i==3 && x1 + c < Text.Length)
                    {
                        s1 = s1.Substring(0, s1.Length - CWidgetScale.getScale(2)) + "...";
                    }
                    // Line i is drawn i times the font height plus a scaled 3 below a start just
                    // under the class label.
                    g.DrawString(s1, this.Font, bText,
                        new PointF(m_padding.Left + CWidgetScale.getScale(10), m_padding.Top + m_TitleHeight + m_labelClass.Height + CWidgetScale.getScale(12) + (Font.GetHeight()+ CWidgetScale.getScale(3))*i - 5));
                    x1 += c;
                }
                // Every paint creates a new set of fonts and brushes, so all of them are released
                // here.
                fFont.Dispose();
                fontCount.Dispose();
                bg.Dispose();
                bBlack.Dispose();
                bCount.Dispose();
                bText.Dispose();
            }
        }

        /// <summary>
        /// Hides the panel and, when m_index points at an entry, asks the main editor to navigate
        /// to that item by group id and item id, then raises the editor.
        /// </summary>
        void buttonDetail_Click(Object sender, EventArgs arg)
        {
            this.Hide();
            if (m_data.Count() > m_index && m_index >= 0)
            {
                FormFactory.getMainForm().mainEditor.goItem(m_data[m_index].idClass, m_data[m_index].id);
                FormFactory.getMainForm().mainEditor.BringToFront();
            }
        }

        /// <summary>
        /// Sets the group label text and resizes the label to the measured text width plus 10
        /// pixels, so long group names fit.
        /// </summary>
        void setClass(string strClass)
        {
            m_labelClass.Text = strClass;
            using (Graphics g = m_labelClass.CreateGraphics())
            {
                m_labelClass.Width = (int)g.MeasureString(strClass, m_labelClass.Font).Width + 10;
            }
        }

        /// <summary>
        /// Steps the cursor back one entry and redraws. At the first entry nothing moves, but the
        /// arrow images are still refreshed.
        /// </summary>
        void buttonPre_Click(Object sender, EventArgs arg)
        {
            int cout = m_data.Count();
            
            if (cout > 0 && m_index - 1 >= 0)
            {
                m_index--;
                setClass(m_data[m_index].textClass);
                Text = m_data[m_index].text;
                Invalidate();
            }
            updateButtonStatus();
        }

        /// <summary>
        /// Steps forward; the test m_index + 1 &lt; cout stops at the last entry, for example index
        /// 2 of 3 entries.
        /// </summary>
        void buttonNext_Click(Object sender, EventArgs arg)
        {
            int cout = m_data.Count();

            if (cout > 0 && m_index + 1 < cout)
            {
                m_index++;
                setClass(m_data[m_index].textClass);
                Text = m_data[m_index].text;
                Invalidate();
            }
            updateButtonStatus();
        }

        /// <summary>
        /// Marks the current reminder complete in the model, then drops it from the list with false
        /// as the second argument, so its wifi alarm is left in place.
        /// </summary>
        void buttonComplete_Click(Object sender, EventArgs arg)
        {
            if (m_index < m_data.Count())
            {
                string id = m_data[m_index].id;
                ModelData.modelMain.completeReminder(m_data[m_index].idClass, m_data[m_index].id);
                removeById(id, false);
            }
            updateButtonStatus();
            // Sound and icon animation stop on every action, and the panel hides once no entries
            // remain.
            CCtrCommon.stopIconAni();
            CPlayMusic.stop();
            if (m_data.Count() == 0)
                this.Hide();
        }

        /// <summary>
        /// Deletes the current item through CUpdateWinAndServ, then picks the entry to show. If
        /// m_index equals the count it steps back; if it falls below 0, the label and text are
        /// cleared and the index is clamped to 0.
        /// </summary>
        void buttonDel_Click(Object sender, EventArgs arg)
        {
            if (m_index < m_data.Count())
            {
                CUpdateWinAndServ.delItem(m_data[m_index].idClass, m_data[m_index].id);
                if (m_index == m_data.Count())
                    m_index--;
                if (m_index >= 0)
                {
                    setClass(m_data[m_index].textClass);
                    Text = m_data[m_index].text;
                }
                else
                {
                    setClass(string.Empty);
                    Text = string.Empty;
                }
                m_index = m_index < 0 ? 0 : m_index;
                Invalidate();
                // The logo's message badge mirrors m_data.Count() after every list change.
                FormFactory.getMainForm().toolsCtr.logoControl.msgCount = m_data.Count();
                this.Invalidate();
                CMsgData.saveToFile(m_data);
            }
            updateButtonStatus();
            CCtrCommon.stopIconAni();
            CPlayMusic.stop();
            if (m_data.Count() == 0)
                this.Hide();
        }
            /// <summary>
            /// Opens the delay menu under the delay button, first enabling only options whose new
            /// time would come before the reminder's next scheduled alarm. Nothing opens unless the
            /// current line still exists in the model with a non-empty remindRealDateTime.
            /// </summary>
            void buttonDelay_Click(Object sender, EventArgs arg)
        {
            //拿到这个盒子的左下角
            //用熊管理延时菜单，以左下角为坐标显示延时菜单
            if(m_index < m_data.Count() && m_index >= 0)
            {
                DataLine di = ModelData.modelMain.getLineItem(m_data[m_index].idClass, m_data[m_index].id);
                if (di != null && di.remindSetting != null && !string.IsNullOrEmpty( di.remindSetting.remindRealDateTime)
                    && m_index < m_data.Count())
                {
                    Point pCms = m_buttonDelay.PointToScreen(new Point(0, m_buttonDelay.Height));
                    if (di != null && di.remindSetting != null && !string.IsNullOrEmpty(di.remindSetting.remindRealDateTime))
                    {
                        // A MinValue result means no next alarm; mapping it to MaxValue leaves
                        // every option enabled.
                        DateTime next = CAlarm.getNextAlarm(di);
                        if (next == DateTime.MinValue)
                            next = DateTime.MaxValue;
                        DateTime dtToday = di.remindSetting.getTimeRealToday();
                        DateTime dtReal = di.remindSetting.getRealTime();
                        foreach (var it in m_cmsDelay.Items)
                        {
                            ToolStripItem tis = (ToolStripItem)it;
                            int mins = (int)tis.Tag;
                            // Options shorter than a day count from now; the one-day and one-week
                            // options count from today's occurrence of the reminder time.
                            DateTime delayMin = mins< 24*60? DateTime.Now: dtToday;
                            if( mins == 60*24*7)
                            {
                                // Shifts the base back 0 to 6 days onto the weekday of the
                                // reminder's real time, since C# % keeps the sign of the negative
                                // left side. Example: real time on Monday (1), base on Wednesday
                                // (3): (1 - 3 - 7) % 7 = -2, so two days back to Monday, and
                                // adding 10080 minutes gives the next Monday.
                                delayMin = delayMin.AddDays((((int)dtReal.DayOfWeek- (int)delayMin.DayOfWeek - 7)%7));
                            }
                            // Example: next alarm tomorrow 09:00, now 10:00, reminder time 09:00.
                            // The 30-minute option gives 10:30 and stays enabled, while the
                            // one-day option gives tomorrow 09:00, which is not earlier, so it is
                            // disabled.
                            tis.Enabled = delayMin.AddMinutes(mins)< next;
                        }

                        m_cmsDelay.Show(pCms);
                    }
                }
            }
            updateButtonStatus();
            CCtrCommon.stopIconAni();
            CPlayMusic.stop();
            if (m_data.Count() == 0)
                this.Hide();
        }
        /// <summary>
        /// Opens the more menu under its button when the current entry still has a line with a
        /// reminder setting in the model.
        /// </summary>
        void buttonMore_Click(Object sender, EventArgs arg)
        {
            if (m_index < m_data.Count())
            {
                Point pCms = m_buttonMore.PointToScreen(new Point(0, m_buttonMore.Height));
                DataLine di = ModelData.modelMain.getLineItem(m_data[m_index].idClass, m_data[m_index].id);
                if (di != null && di.remindSetting != null)
                {
                    m_cmsMore.Show(pCms);
                }
            }
            updateButtonStatus();
            CCtrCommon.stopIconAni();
            CPlayMusic.stop();
            if (m_data.Count() == 0)
                this.Hide();
        }

        /// <summary>
        /// Applies the chosen delay. Short options use now plus the minutes, the day option uses
        /// today's reminder time plus one day, and longer options use the real reminder time plus
        /// one week. The time goes to the model as a string in the current culture's DateTime
        /// format, and the entry leaves the list even when its model line was not found.
        /// </summary>
        void buttonDelay_Sel(Object sender, EventArgs arg)
        {
            ToolStripMenuItem it =(ToolStripMenuItem)sender;
            int mins = (int)it.Tag;
            if (m_index < m_data.Count())
            {
                string id = m_data[m_index].id;
                DataLine di = ModelData.modelMain.getLineItem(m_data[m_index].idClass, m_data[m_index].id);
                if (di != null && di.remindSetting != null)
                {
                    DateTime dtToday = DateTime.Now;
                    if (mins == 24*60)
                    {
                        dtToday = di.remindSetting.getTimeRealToday();
                    }else if(mins > 24*60)
                    {
                        dtToday = di.remindSetting.getRealTime();
                    }
                    
                    ModelData.modelMain.delayReminder(m_data[m_index].idClass, m_data[m_index].id, dtToday.AddMinutes(mins).ToString());
                }
                removeById(id, false);
            }
            updateButtonStatus();
            CCtrCommon.stopIconAni();
            CPlayMusic.stop();
            if (m_data.Count() == 0)
                this.Hide();
        }
        /// <summary>
        /// For "compDel", the current item is recorded through addCompOfDelItem and then removed by
        /// the delete button's path, which ignores its sender and arguments, so nulls are passed.
        /// Any other Tag does nothing.
        /// </summary>
        void buttonMore_Sel(Object sender, EventArgs arg)
        {
            ToolStripMenuItem it = (ToolStripMenuItem)sender;
            string ty  =(string)it.Tag;
            switch(ty)
            {
                case "compDel":
                    if (m_index < m_data.Count())
                    {
                        ModelData.modelMain.addCompOfDelItem(m_data[m_index].idClass, m_data[m_index].id);
                    }
                    buttonDel_Click(null, null);
                    break;
                default:
                    return;
            }

        }
        /// <summary>
        /// Drops the entry with this id from the alarm source and from m_data while keeping m_index
        /// on a valid entry. bDelAlarmWifi goes on to m_alarm.delById; the complete and delay
        /// handlers pass false, reminderChanged passes true.
        /// </summary>
        public void removeById(string id, bool bDelAlarmWifi = true)
        {
            Console.WriteLine("cMsg del " + id);
            m_alarm.delById(id, bDelAlarmWifi);
            // Only the first entry with this id is removed.
            int index = m_data.FindIndex(m => m.id == id);
            if (index >= 0)
            {
                m_data.RemoveAt(index);
                // If the shown entry was removed, the cursor keeps its index, which now holds the
                // following entry, or steps back if it was the last. If an earlier entry was
                // removed, the cursor is decremented to stay on the same entry. Example: [A, B, C]
                // with C shown at 2: removing A makes it 1, still C; removing C leaves 2 equal to
                // the count, so it becomes 1 and shows B.
                if (index == m_index)
                {
                    if (m_index == m_data.Count())
                        m_index--;
                    if (m_index >= 0)
                    {
                        setClass(m_data[m_index].textClass);
                        Text = m_data[m_index].text;
                    }
                    else
                    {
                        setClass(string.Empty);
                        Text = string.Empty;
                    }
                    m_index = m_index < 0 ? 0 : m_index;
                    Invalidate();
                    CMsgData.saveToFile(m_data);
                }
                else if (index < m_index)
                    m_index--;

                FormFactory.getMainForm().toolsCtr.logoControl.msgCount = m_data.Count();
                this.Invalidate();
            }
            if (m_data.Count() == 0)
                this.Hide();
        }

        /// <summary>
        /// Removes every entry of one group from the alarm source and the list, then jumps to the
        /// last remaining entry rather than keeping the old position. An empty list leaves m_index
        /// at 0 and hides the panel.
        /// </summary>
        public void removeByClassId(string id)
        {
            Console.WriteLine("cMsg removeByClassId " + id);
            m_alarm.removeByClassId(id);
            m_data.RemoveAll(m => m.idClass == id);
            m_index = m_data.Count() - 1;
            if (m_index >= 0)
            {
                setClass(m_data[m_index].textClass);
                Text = m_data[m_index].text;
            }
            m_index = m_index < 0 ? 0 : m_index;
            FormFactory.getMainForm().toolsCtr.logoControl.msgCount = m_data.Count();
            Invalidate();
            if (m_data.Count() == 0)
                this.Hide();
        }

        /// <summary>
        /// For each changed reminder, its list entry and alarm, wifi alarm included, are removed
        /// first. The item is then registered again with its group id and group text, so the alarm
        /// is rebuilt from the new data.
        /// </summary>
        public void reminderChanged( List<CUpdateWinNoMain.CRemider> listRemiders)
        {
            foreach(var reminder in listRemiders)
            {
                removeById(reminder.item.id, true);
                m_alarm.Add(reminder.item, reminder.idClass, reminder.textClass);
            }
        }

        /// <summary>
        /// Alarm callback, subscribed in init to both m_alarm and the static CAlarmWifi event. Each
        /// fired item replaces any entry with the same id and is appended at the end, the position
        /// Show selects.
        /// </summary>
        private void onAlarm(List<CRemindEvent> listIn)
        {
            foreach(var item in listIn)
            {

                int index = m_data.FindIndex(m => m.id == item.id);
                if (index != -1)
                {
                    m_data.RemoveAt(index);
                }
                m_data.Add(new CMsgData()
                {
                    id = item.id,
                    idClass = item.idClass,
                    text = item.text,
                    textClass = item.textClass,
                    dtAlarm = item.dtClock
                });

            }

            CMsgData.saveToFile(m_data);

            FormFactory.getMainForm().toolsCtr.logoControl.msgCount = m_data.Count();
            Invalidate();  

            // With the remindTop setting on, the main window is raised first.
            if (ModelData.setting.remindTop)
            {
                FormFactory.getMainForm().setWinGoTop();
            }
            FormFactory.s_CMsg.Show();

            // Sound plays only when remindTypes contains "2" and init is not running; the music
            // timer then limits how long it plays. The icon animation and the auto-hide timer
            // start whenever entries exist.
            if (0 < m_data.Count())
            {
                //播放声音
                if (ModelData.setting != null && ModelData.setting.remindTypes != null
                    && ModelData.setting.remindTypes.Contains("2") && !m_bOnInit)
                {
                    //音频路径
                    CPlayMusic.play(ModelData.setting.getRemindMusicPath(),
                        ModelData.setting.remindSoundVolume, ModelData.setting.remindSoundKeepSecond);
                    initTimerStopMus();
                }

                CCtrCommon.startIconAni();
                initTimerCloseWin();
            }
        }

        /// <summary>
        /// Raises and shows the panel like onAlarm but leaves m_data unchanged; it handles the
        /// urgent-alarm event hooked in init.
        /// </summary>
        private void urgentAlarm()
        {
            if (ModelData.setting.remindTop)
            {
                FormFactory.getMainForm().setWinGoTop();
            }
            FormFactory.s_CMsg.Show();

            if (0 < m_data.Count())
            {
                //播放声音
                if (ModelData.setting != null && ModelData.setting.remindTypes != null
                    && ModelData.setting.remindTypes.Contains("2") && !m_bOnInit)
                {
                    //音频路径
                    CPlayMusic.play(ModelData.setting.getRemindMusicPath(), ModelData.setting.remindSoundVolume, ModelData.setting.remindSoundKeepSecond);
                    initTimerStopMus();
                }

                CCtrCommon.startIconAni();
                initTimerCloseWin();
            }
        }
        /// <summary>
        /// True only while init runs, from its first statement to its finally block, so alarms
        /// arriving in that span show the panel without sound.
        /// </summary>
        bool m_bOnInit = false;
        /// <summary>
        /// Rebuilds m_data from the model and starts the alarm source. Repeat calls are handled
        /// because the alarm object and its event subscriptions are created only on the first call.
        /// </summary>
        public void init()
        {
            m_bOnInit = true;
            try
            {
                m_data.Clear();
                // The cutoff is half a second ahead of now, so a reminder due at this moment or
                // within the next 500 ms is included.
                DateTime dtTimeHas = DateTime.Now.AddMilliseconds(500);
                if (ModelData.modelMain != null && ModelData.modelMain.data.Count() > 0)
                {
                    foreach (var tagData in ModelData.modelMain.data)
                    {
                        // Time-based candidates: lines with a reminder setting, not marked for
                        // deletion, and with a real date time.
                        List<DataLine> listLine = tagData.data.listLines.Where(m => m.remindSetting != null && m.remindSetting.actionType != (int)CHttp.eActionType.delete &&
                        !string.IsNullOrEmpty(m.remindSetting.remindRealDateTime)).ToList();
                        foreach (var it in listLine)
                        {
                            // DateTime.Parse throws on a malformed string, and the catch below
                            // rethrows, so one such line ends init with an exception.
                            if (DateTime.Parse(it.remindSetting.remindRealDateTime) < dtTimeHas)
                            {
                                DateTime dtdelay = it.remindSetting.getDelayTime();
                                // A delayed reminder is taken only once its delay time has also
                                // passed; MinValue means no delay is set.
                                if (dtdelay == DateTime.MinValue || dtdelay < dtTimeHas)
                                {
                                    CMsgData msgData = new CMsgData();
                                    msgData.idClass = tagData.tag.id;
                                    msgData.textClass = tagData.tag.text;
                                    msgData.id = it.id;
                                    msgData.text = it.text;
                                    msgData.dtAlarm = DateTime.Parse(it.remindSetting.remindRealDateTime);
                                    m_data.Add(msgData);
                                }
                            }
                        }
                        // Wifi-bound reminders whose wifi status equals RM_WF_ST_RM are taken
                        // regardless of time.
                        listLine = tagData.data.listLines.Where(m => m.remindSetting != null && m.remindSetting.actionType != (int)CHttp.eActionType.delete &&
                        !string.IsNullOrEmpty(m.remindSetting.connectWifiIds) && m.remindSetting.remindWifiStatus == CRetUserItemDetail.RM_WF_ST_RM).ToList();
                        foreach (var it in listLine)
                        {
                            CMsgData msgData = new CMsgData();
                            msgData.idClass = tagData.tag.id;
                            msgData.textClass = tagData.tag.text;
                            msgData.id = it.id;
                            msgData.text = it.text;
                            msgData.dtAlarm = DateTime.MinValue;
                            // TryParse leaves dtAlarm at DateTime.MinValue when the wifi time does
                            // not parse, which sorts the entry first.
                            if (DateTime.TryParse(it.remindSetting.remindWifiDateTime, out msgData.dtAlarm))
                            { }

                            m_data.Add(msgData);
                        }
                    }
                    // Sorting by dtAlarm ascending puts the latest reminder last, where Show
                    // starts.
                    m_data = m_data.OrderBy(m => m.dtAlarm).ToList();
                }

                // Created and subscribed only once, so repeated init calls do not attach onAlarm
                // several times.
                if (m_alarm == null)
                {
                    m_alarm = new CAlarm();
                    m_alarm.eventAlarm += onAlarm;
                    m_alarm.m_cAlarmUrgent.eventUgentAlarm += urgentAlarm;
                    CAlarmWifi.eventAlarm += onAlarm;
                }
                m_alarm.init();
                FormFactory.getMainForm().toolsCtr.logoControl.msgCount = m_data.Count();
                Invalidate();
            }
            catch(Exception e)
            {
                // The error is logged with its stack trace and rethrown; the finally block still
                // resets m_bOnInit.
                Log.Error("Cmsg init", e.Message+"          "+e.StackTrace);
                throw;
            }
            finally
            {
                m_bOnInit = false;
            }
        }

        /// <summary>
        /// Forwards to the alarm source, so init must have created m_alarm first.
        /// </summary>
        public void clear()
        {
            m_alarm.clear();
        }

        /// <summary>
        /// Shows the last entry, or a fixed "no reminders" message with the class label hidden when
        /// the list is empty. It then centres and raises the panel but keeps the lock and login
        /// forms above it when they are visible, before the base Show and the button refresh.
        /// </summary>
        public void Show()
        {
            if(0 < m_data.Count())
            {
                m_index = m_data.Count() - 1;
                setClass(m_data[m_index].textClass);
                Text = m_data[m_index].text;
                m_labelClass.Show();
            }
            else
            {
                Text = "当前无任何提醒事项";
                m_labelClass.Hide();
            }
            altLocation();
            this.BringToFront();
            if (FormFactory.s_FormLock != null && FormFactory.s_FormLock.Visible)
            {
                FormFactory.s_FormLock.BringToFront();
            }

            if (FormFactory.s_FormLogin != null && FormFactory.s_FormLogin.Visible)
            {
                FormFactory.s_FormLogin.BringToFront();
            }
            base.Show();
            updateButtonStatus();
        }

        /// <summary>
        /// Runs on every visibility change but acts only when the panel becomes hidden.
        /// </summary>
        public void ctr_VisibleChanged(Object sender, EventArgs e)
        {
            if (!Visible)
            {
                CCtrCommon.stopIconAni();
                CPlayMusic.stop();
            }
        }


        /// <summary>
        /// Auto-hide timer, created on first use and reused afterwards; its tick hides the panel.
        /// </summary>
        Timer m_timerCloseWin;
        /// <summary>
        /// The interval is remindKeepSecond seconds when that is at least 5, else 15; a setting of
        /// 0 leaves the timer stopped, so the panel stays open. Examples: 3 gives 15 s, 20 gives 20
        /// s.
        /// </summary>
        public void initTimerCloseWin()
        {
            if (m_timerCloseWin == null)
            {
                m_timerCloseWin = new Timer();
                m_timerCloseWin.Tick += new EventHandler(cbTimeOutCloseWin);
            }
            int timeInter = 15;
            try
            {
                // If reading the setting throws, the default of 15 seconds is kept.
                timeInter = ModelData.setting.remindKeepSecond >= 5 ? ModelData.setting.remindKeepSecond : timeInter;
            }
            catch { }
            m_timerCloseWin.Interval = 1000 * timeInter;
            if (ModelData.setting.remindKeepSecond != 0)
            {
                m_timerCloseWin.Start();
            }
        }

        /// <summary>
        /// Stops the timer so it fires once per start, then hides the panel and silences it.
        /// </summary>
        private void cbTimeOutCloseWin(Object sender, EventArgs e)
        {
            m_timerCloseWin.Stop();
            Hide();
            CPlayMusic.stop();
            CCtrCommon.stopIconAni();
        }

        /// <summary>
        /// Works like the auto-hide timer but reads remindSoundKeepSecond, and its tick only stops
        /// the music and icon animation, leaving the panel open.
        /// </summary>
        Timer m_timerStopMus;
        public void initTimerStopMus()
        {
            if (m_timerStopMus == null)
            {
                m_timerStopMus = new Timer();
                m_timerStopMus.Tick += new EventHandler(cbTimeOutStopMus);
            }
            int timeInter = 15;
            try
            {
                timeInter = ModelData.setting.remindSoundKeepSecond >= 5 ? ModelData.setting.remindSoundKeepSecond : timeInter;
            }
            catch { }
            m_timerStopMus.Interval = 1000 * timeInter;
            if (ModelData.setting.remindSoundKeepSecond != 0)
            {
                m_timerStopMus.Start();
            }
        }

        private void cbTimeOutStopMus(Object sender, EventArgs e)
        {
            m_timerStopMus.Stop();
            CPlayMusic.stop();
            CCtrCommon.stopIconAni();
        }

        /// <summary>
        /// Centres the panel horizontally over the main editor and pins it to the top edge, reading
        /// the editor width on each call.
        /// </summary>
        public void altLocation()
        {
            this.Location = new Point((FormFactory.getMainForm().mainEditor.Width - this.Width) / 2, 0);
        }


        /// <summary>
        /// Refreshes the arrow images from m_index. The delay button is enabled only when the
        /// current line has a real reminder time and the first delay option would land before its
        /// next alarm.
        /// </summary>
        private void updateButtonStatus()
        {
            // The >= test also covers the empty list, where Count() - 1 is -1.
            if (m_index >= m_data.Count() - 1)
            {
                m_buttonNext.BackgroundImage = Resource1.msg_right_disable;
            }
            else
            {
                m_buttonNext.BackgroundImage = Resource1.msg_right;
            }

            // Index 0 disables the previous arrow, including when the list is empty.
            if (m_index == 0)
            {
                m_buttonPre.BackgroundImage = Resource1.msg_left_disable;
            }
            else
            {
                m_buttonPre.BackgroundImage = Resource1.msg_left;
            }

            if (m_index >= 0 && m_index < m_data.Count())
            {
                DataLine di = ModelData.modelMain.getLineItem(m_data[m_index].idClass, m_data[m_index].id);
                if (di != null && di.remindSetting != null)
                {
                    bool bDis = false;
                    if (!string.IsNullOrEmpty(di.remindSetting.remindRealDateTime))
                    {
                        Point pCms = m_buttonDelay.PointToScreen(new Point(0, m_buttonDelay.Height));
                        if (di != null && di.remindSetting != null && !string.IsNullOrEmpty(di.remindSetting.remindRealDateTime))
                        {
                            DateTime next = CAlarm.getNextAlarm(di);
                            if (next == DateTime.MinValue)
                                next = DateTime.MaxValue;
                            // Only the first entry enumerated from m_dicDelay is checked. If that
                            // is the 30-minute option and the next alarm is 20 minutes away, now
                            // plus 30 is not earlier, so the delay button is disabled.
                            int mins = m_dicDelay.First().Key;
                            bDis = DateTime.Now.AddMinutes(mins) < next;
                        }
                    }

                    // bDis stays false, disabling the button, when the line has no real reminder
                    // time.
                    if(bDis == false)
                    {
                        m_buttonDelay.setDisable();
                    }
                    else
                    {
                        m_buttonDelay.setWhiteBlack();
                    }
                }
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CMsg
            // 
            this.Name = "CMsg";
            this.ResumeLayout(false);

        }
    }
}
