using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.JyqControls
{
    public class FormAddTimer : UserControl
    {
        public void setDt(String strDt,CDTPicker dtCtr)
        {
            if (!String.IsNullOrEmpty(strDt))
            {
                DateTime dt;
                if (DateTime.TryParse(strDt, out dt))
                {
                    dtCtr.setDt(dt);
                }
            }
            else
            {
                dtCtr.setDt(DateTime.MinValue);
            }
            dtCtr.Text = strDt;
        }

        public void init(CRetMainContentTimer cRetMainContentTimer)
        {
            this.radioEveComm.Text = radioEveComm.Text = 
                FormSetting.m_dicUgentInterval.ContainsKey(ModelData.setting.importantRemindInterval) ?
                FormSetting.m_dicUgentInterval[ModelData.setting.importantRemindInterval] :
                FormSetting.m_dicUgentInterval.First().Value;

            CCtrData.reloadClassify(this.cbClassify,false);
            Int32 iClassify = ModelData.modelMain.data.FindIndex(m => m.tag.select == true);
            this.cbClassify.SelectedValue = ModelData.modelMain.data[iClassify].tag.id;
            if(this.s_FormAddTimerWiFi!=null)
                this.s_FormAddTimerWiFi.clearSel();
            if (cRetMainContentTimer != null && cRetMainContentTimer.actionType != (int)CHttp.eActionType.delete)
            {
                if (String.IsNullOrEmpty(cRetMainContentTimer.connectWifiIds))
                {
                    label5_Click(null, null);
                    this.radioGregorian.Checked = (cRetMainContentTimer.remindDateType == 0);
                    this.radioLunar.Checked = (cRetMainContentTimer.remindDateType == 1);

                    setDt(cRetMainContentTimer.remindRealDateTime,this.dtCtrStart);
                    setDt(cRetMainContentTimer.remindEndTime,this.dtCtrEnd);
                    this.dtCtrEnd.Enabled = cRetMainContentTimer.remindCycleType==0?false:true;
                    this.cbRepeat.SelectedValue = cRetMainContentTimer.remindCycleType;

                    repeate_itmeChanged(this.cbRepeat.SelectedValue.ToString());
                    this.textBoxRepeatInterval.Text = cRetMainContentTimer.remindCycleInterval.ToString();

                    this.m_CTimeSel.setValue(cRetMainContentTimer.remindCycleSpecific);
                    this.radioEveComm.Checked = cRetMainContentTimer.remindRType == 1;
                    label5_Click(null, null);
                }
                else
                {
                    labelWifi_Click(null, null);
                    this.s_FormAddTimerWiFi.setData(cRetMainContentTimer.connectWifiIds, 
                        cRetMainContentTimer.connectWifiType==0 ? true : false);
                }
            }
            else
            {
                this.radioGregorian.Checked = true;
                this.radioLunar.Checked = false;
                setDt(string.Empty,this.dtCtrStart);
                setDt(string.Empty, this.dtCtrEnd);
                this.dtCtrEnd.Enabled = false;
                this.textBoxRepeatInterval.Text = "1";
                this.cbRepeat.SelectedValue = "0";

                repeate_itmeChanged(this.cbRepeat.SelectedValue.ToString());

                this.radioEveComm.Checked = false;
                label5_Click(null, null);
            }
        }

        public FormAddTimer()
        {
            InitializeComponent();

            this.panelRepeat.BackColor = Color.Transparent;
            initCbRepeat();

            this.dtCtrStart.TextChanged += new Action<object, EventArgs>(dtCtrStart_TextChanged);
            radioEveComm.Enabled = false;
            this.buttonSure.Click += new EventHandler(buttonSure_Click);
            this.buttonSure.setSelected(0,12);
            this.buttonDel.Click += new EventHandler(buttonDel_Click);
            this.buttonDel.setSelected(0, 12);
            this.radioGregorian.Checked = true;
            this.buttonSure.Size = new System.Drawing.Size(60, 30);
            this.buttonDel.Size = new System.Drawing.Size(60, 30);
            this.cbRepeat.itmeChanged += new Action<string>(repeate_itmeChanged);
            m_CTimeSel = new CTimeSel();
            this.Controls.Add(m_CTimeSel);
            this.BackColor = s_colorBack;
            this.labelWifi.ForeColor = Color.White;
            this.ForeColor = Color.FromArgb(-10000538);
            this.panelRepeat.Hide();
            this.labelWifi.BackColor = s_colorBackWifi;
            this.panelBottom.BackColor = Color.Transparent;
            panelRepeat.BackColor = Color.Empty;
            foreach (Control ctr in this.Controls)
            {
                if (ctr.GetType() == typeof(Label))
                {
                    ((Label)ctr).BackColor = Color.Transparent;
                }
            }
            textBoxRepeatInterval.TextAlign = HorizontalAlignment.Center;
            this.SizeChanged += new EventHandler(ctr_SizeChanged);
            this.VisibleChanged += new EventHandler(ctr_VisibleChanged);
            scaleOnce();
            CWidgetScale.scaleWidget(this, true, 3);
        }

        public void scaleOnce()
        {
            m_pointBottom = CWidgetScale.getScale(m_pointBottom);
        }

        public void ctr_VisibleChanged(Object sender, EventArgs arg)
        {
            buttonSure.BackColor = ModelData.setting.getTitleBackCol();
            buttonDel.BackColor = ModelData.setting.getTitleBackCol();
        }

        public void ctr_SizeChanged(Object sender, EventArgs arg)
        { 
        }

        public override Image BackgroundImage
        {
            get { return base.BackgroundImage; }
            set
            {
                base.BackgroundImage = CImage.offset(CImage.maskBlack(value),42,0);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            int iRadius = CWidgetScale.getScale(10);
            int iSpace = CWidgetScale.getScale(5);
            Graphics graphics = e.Graphics; graphics.SmoothingMode = SmoothingMode.AntiAlias;

            /*圆角底部*/
            Rectangle rectangle = new Rectangle(0, 0, this.Width, this.Height);
            Color colorBackground = Color.FromArgb(-2434342);
            graphics.FillPath(new SolidBrush(colorBackground), CDraw.GetFilletRect(rectangle, iRadius, iRadius, iRadius, iRadius));
            /*圆角边*/
            Rectangle rectOutline = new Rectangle(
                iSpace, iSpace,
                (this.Width - iRadius),
                (this.Height - iRadius));
            var colorTitle = ModelData.setting.getTitleBackCol();
            graphics.DrawPath(new Pen(colorTitle, CWidgetScale.getScale(2)), CDraw.GetFilletRect(rectOutline,
                iRadius, iRadius, iRadius, iRadius));

            int iSpaceLeft = iSpace;
            if (m_bShowWifi == false)
            {
                iSpaceLeft = this.Width / 2;
            }
            Rectangle rectWifi = new Rectangle(
                iSpaceLeft, iSpace,
                (this.Width - iRadius)/2, CWidgetScale.getScale(32));
            if (m_bShowWifi == false)
            {
                graphics.FillPath(new SolidBrush(colorTitle),
                CDraw.GetFilletRect(rectWifi,
                0, iRadius,
                0, 0));
            }
            else
            {
                graphics.FillPath(new SolidBrush(colorTitle),
                CDraw.GetFilletRect(rectWifi,
                iRadius, 0,
                0, 0));
            }
        }

        private void initCbRepeat()
        {
            Dictionary<int, string> dicWork = new Dictionary<int, string>();
            int i = 0;
            dicWork.Add(i++, "永不");
            dicWork.Add(i++, "按天");
            dicWork.Add(i++, "按周");
            dicWork.Add(i++, "按月");
            dicWork.Add(i++, "按季度");
            dicWork.Add(i++, "按年");
            this.cbRepeat.setData(dicWork);
        }

        private void dateTime_MouseDown(Object sender,EventArgs e)
        {
            string strErr = string.Empty;
        }

        private void buttonSure_Click(Object sender, EventArgs e)
        {
            CRetMainContentTimer cRetMainContentTimer = null;
            if (!String.IsNullOrEmpty(this.dtCtrStart.Text))
            {
                cRetMainContentTimer = new CRetMainContentTimer();
                //提醒日期类型
                cRetMainContentTimer.remindDateType = this.radioGregorian.Checked == true ? 0 : 1;
                Int32 iInterval;
                cRetMainContentTimer.remindCycleInterval = Int32.TryParse(textBoxRepeatInterval.Text, out iInterval) ?
                    iInterval : 1;
                cRetMainContentTimer.remindCycleSpecific = m_CTimeSel==null ? String.Empty : m_CTimeSel.getValue();
                cRetMainContentTimer.remindCycleType = (Int32)this.cbRepeat.SelectedValue;
                cRetMainContentTimer.remindDateTime = this.dtCtrStart.Text;
                cRetMainContentTimer.remindRealDateTime = cRetMainContentTimer.remindDateTime;
                cRetMainContentTimer.remindTimeNotOutdate = cRetMainContentTimer.remindDateTime;
                cRetMainContentTimer.remindEndTime = this.dtCtrEnd.Text;
                cRetMainContentTimer.remindRType = radioEveComm.Checked ? 1 : 0;
            }

            Int32 iClassify = ModelData.modelMain.data.FindIndex(m => m.tag.select == true);
            if (this.cbClassify.SelectedValue.ToString() != ModelData.modelMain.data[iClassify].tag.id)
            {
                DataLine cDataLine = ModelData.modelMain.data[iClassify].data.listLines[m_ctrLine.IndexInParent];
                cDataLine.setRemindSetting(cRetMainContentTimer);
                ModelData.modelMain.data[iClassify].data.listLines.RemoveAt(m_ctrLine.IndexInParent);
                Int32 iClassifyNew = ModelData.modelMain.data.FindIndex(m => m.tag.id == this.cbClassify.SelectedValue.ToString());
                ModelData.modelMain.data[iClassifyNew].data.listLines.Add(cDataLine);

                ModelData.modelMain.data[iClassify].tag.select = false;
                ModelData.modelMain.data[iClassifyNew].tag.select = true;
                FormFactory.getMainForm().tagsControl.setSel(iClassifyNew);
                ModelData.modelMain.data[iClassifyNew].data.dataForcusIndex = ModelData.modelMain.data[iClassifyNew].data.listLines.Count()-1;
                FormFactory.getMainForm().mainEditor.setData(ModelData.modelMain.data[iClassifyNew].data);
                MainEditorControl mainEditor = FormFactory.getMainForm().mainEditor;
                {
                    ModelData.modelMain.listAlterIds.Add(cDataLine.id);
                    for (Int32 iBreak = m_ctrLine.IndexInParent - 1; iBreak >= 0; iBreak--)
                    {
                        if (iBreak >= ModelData.modelMain.data[iClassify].data.listLines.Count())
                            continue;
                        if (!String.IsNullOrEmpty(ModelData.modelMain.data[iClassify].data.listLines[iBreak].text))
                        {
                            if (!ModelData.modelMain.listAlterIds.Contains(ModelData.modelMain.data[iClassify].data.listLines[iBreak].id))
                            {
                                ModelData.modelMain.listAlterIds.Add(ModelData.modelMain.data[iClassify].data.listLines[iBreak].id);
                                break;
                            }
                        }
                    }
                    for (Int32 iBreak = ModelData.modelMain.data[iClassifyNew].data.listLines.Count()-2; iBreak >= 0 ; iBreak--)
                    {
                        if (!String.IsNullOrEmpty(ModelData.modelMain.data[iClassifyNew].data.listLines[iBreak].text))
                        {
                            if (!ModelData.modelMain.listAlterIds.Contains(ModelData.modelMain.data[iClassifyNew].data.listLines[iBreak].id))
                            {
                                ModelData.modelMain.listAlterIds.Add(ModelData.modelMain.data[iClassifyNew].data.listLines[iBreak].id);
                                break;
                            }
                        }
                    }
                    List<MainEditorControl.CItemAlter> listCItemAlter = new List<MainEditorControl.CItemAlter>();
                    listCItemAlter.Add(new MainEditorControl.CItemAlter
                    {
                        type = 1,
                        id = cDataLine.id,
                        data = cDataLine.text,
                    });
                    mainEditor.itemsAltered(listCItemAlter);
                    if (!string.IsNullOrEmpty(this.dtCtrStart.Text))
                    {
                        ModelTag modelTag = ModelData.modelMain.data[iClassifyNew].tag;
                        mainEditor.reminderAltered(cDataLine, modelTag.id, modelTag.text, true);
                    }
                }
            }
            else
            {
                if (cRetMainContentTimer == null)
                {
                    m_ctrLine.clearDateTimer();
                }
                else
                {
                    m_ctrLine.setDateTimer(cRetMainContentTimer, false);
                }
            }
            hideWindow();
            m_ctrLine.showDtButton();
        }

        public void hideWindow()
        {
            if (this.Parent != FormFactory.getMainForm().mainEditor
                && this.Parent != FormFactory.getMainForm().panelCenter)
            {
                // 隐藏内容即以 OK 关闭对话框（CFormDialog.ctr_VisibleChanged），直接隐藏模态窗体在 Mono 下主窗口会一直不可用
                this.Hide();
            }
            else
            {
                this.Hide();
            }
        }

        private void buttonDel_Click(Object sender, EventArgs e)
        {
            hideWindow();
            m_ctrLine.showDtButton();
        }

        private void showDtEndOrUrg(Boolean bShowDtEnd)
        {
            if (bShowDtEnd)
            {
                this.dtCtrEnd.Show();
                this.dtCtrEnd.Enabled = true;
                this.labelDtEnd.Show();
            }
            else
            {
                this.dtCtrEnd.Enabled = false;
                labelEveType.Show();
                radioEveComm.Show();
            }
        }

        private void repeate_itmeChanged(string e)
        {
            this.textBoxRepeatInterval.Text = "1";
            if (e != "0")
            {
                this.showDtEndOrUrg(true);
                this.labelRepeatSuffix.Text = (new string[] { String.Empty, "天", "周", "个月", "季度", "年" })[Int32.Parse(e)];
                this.panelRepeat.Show();
            }
            else
            {
                this.panelRepeat.Hide();
                this.showDtEndOrUrg(false);
            }

            switch (e)
            {
                case "1":
                    {
                        m_CTimeSel.setType(0);
                        break;
                    }
                case "2":
                    {
                        m_CTimeSel.setType(4);
                        break;
                    }
                case "3":
                    {
                        m_CTimeSel.setType(this.radioGregorian.Checked ? 2 : 3);
                        break;
                    }
                case "4":
                    {
                        m_CTimeSel.setType(0);
                        break;
                    }
                case "5":
                    {
                        m_CTimeSel.setType(1);
                        break;
                    }
                default:
                    {
                        m_CTimeSel.setType(0);
                        break;
                    }
            }
            Int32 iSpace = CWidgetScale.getScale(10);
            this.m_CTimeSel.Location = m_pointBottom + new Size(iSpace,0);
            this.panelBottom.Location = m_pointBottom;
            if (m_CTimeSel.Height > 0)
            {
                this.m_CTimeSel.BringToFront();
                this.m_CTimeSel.Show();
                panelBottom.Location = this.m_CTimeSel.Location + new Size(0,m_CTimeSel.Height + iSpace);
            }
            else
            {
                this.panelBottom.BringToFront();
            }
            this.Height = CWidgetScale.getScale(349) + (m_CTimeSel.Height > 0 ? (m_CTimeSel.Height + iSpace): 0);
            ctlCommFun.altHeightNotOutScreen(FormFactory.s_FormAddTimer);

        }

        private void radioGregorian_CheckedChanged(object sender, EventArgs e)
        {
            if (m_CTimeSel != null && m_CTimeSel.Visible)
            {
                if ((Int32)this.cbRepeat.SelectedValue == 3)
                {
                    m_CTimeSel.setType(2);
                }
            }
        }

        private void radioLunar_CheckedChanged(object sender, EventArgs e)
        {
            this.dtCtrEnd.Type = this.dtCtrStart.Type = radioLunar.Checked ? 1 : 0;
            if (m_CTimeSel != null && m_CTimeSel.Visible)
            {
                if ((Int32)this.cbRepeat.SelectedValue == 3)
                {
                    m_CTimeSel.setType(3);
                }
            }
        }

        private void label5_Click(object sender, EventArgs e)
        {
            this.m_bShowWifi = false;
            this.labelWifi.ForeColor = Color.White;
            this.label5.ForeColor = ForeColor;
            if (s_FormAddTimerWiFi != null)
            {
                s_FormAddTimerWiFi.Hide();
            }
            if (s_FormAddWifi != null)
            {
                s_FormAddWifi.Hide();
            }
            this.Height = CWidgetScale.getScale(349) + (m_CTimeSel.Height > 0 ? (m_CTimeSel.Height + CWidgetScale.getScale(10)) : 0);
        }

        public void labelWifi_Click(object sender, EventArgs e)
        {
            Int32 iSpace2 = CWidgetScale.getScale(35);
            this.m_bShowWifi = true;
            this.labelWifi.ForeColor = ForeColor;
            this.label5.ForeColor = Color.White;

            ctlCommFun.showWin<FormAddTimerWiFi>(this, ref s_FormAddTimerWiFi,new Point(0, iSpace2));

            this.Height = s_FormAddTimerWiFi.Height + iSpace2;
            ctlCommFun.altHeightNotOutScreen(FormFactory.s_FormAddTimer);
        }

        public void showAddWifi()
        {
            Int32 iSpace2 = CWidgetScale.getScale(35);
            ctlCommFun.showWin<FormAddWifi>(
                this,ref s_FormAddWifi,new Point(0,iSpace2)
                );
            s_FormAddWifi.clear();
            this.Height = s_FormAddWifi.Height + iSpace2;

        }

        private void radioUrgent_CheckedChanged(object sender, EventArgs e)
        {
        }

        public void updateWifiList()
        {
            if (s_FormAddTimerWiFi != null)
            {
                s_FormAddTimerWiFi.updateWifiList();
            }
        }

        private void dtCtrStart_TextChanged(object sender, EventArgs e)
        {
            radioEveComm.Enabled = !String.IsNullOrEmpty(dtCtrStart.Text);
        }

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labelDtEnd = new System.Windows.Forms.Label();
            this.radioGregorian = new System.Windows.Forms.RadioButton();
            this.radioLunar = new System.Windows.Forms.RadioButton();
            this.label5 = new System.Windows.Forms.Label();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.radioEveComm = new System.Windows.Forms.CheckBox();
            this.labelEveType = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.panelRepeat = new System.Windows.Forms.Panel();
            this.textBoxRepeatInterval = new System.Windows.Forms.TextBox();
            this.labelRepeatSuffix = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.labelWifi = new System.Windows.Forms.Label();
            this.cbRepeat = new jallaza.project.jyq.JyqControls.CComboBox();
            this.buttonDel = new jallaza.project.jyq.JyqControls.CLabel();
            this.cbClassify = new jallaza.project.jyq.JyqControls.CComboBox();
            this.buttonSure = new jallaza.project.jyq.JyqControls.CLabel();
            this.dtCtrEnd = new jallaza.project.jyq.JyqControls.CDTPicker();
            this.dtCtrStart = new jallaza.project.jyq.JyqControls.CDTPicker();
            this.panelBottom.SuspendLayout();
            this.panelRepeat.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 53);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 12);
            this.label1.TabIndex = 4;
            this.label1.Text = "日期类型：";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 85);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 12);
            this.label2.TabIndex = 5;
            this.label2.Text = "提醒时间：";
            // 
            // labelDtEnd
            // 
            this.labelDtEnd.AutoSize = true;
            this.labelDtEnd.Location = new System.Drawing.Point(11, 8);
            this.labelDtEnd.Name = "labelDtEnd";
            this.labelDtEnd.Size = new System.Drawing.Size(65, 12);
            this.labelDtEnd.TabIndex = 7;
            this.labelDtEnd.Text = "结束时间：";
            // 
            // radioGregorian
            // 
            this.radioGregorian.AutoSize = true;
            this.radioGregorian.BackColor = System.Drawing.Color.Transparent;
            this.radioGregorian.Location = new System.Drawing.Point(92, 51);
            this.radioGregorian.Name = "radioGregorian";
            this.radioGregorian.Size = new System.Drawing.Size(47, 16);
            this.radioGregorian.TabIndex = 10;
            this.radioGregorian.Text = "公历";
            this.radioGregorian.UseVisualStyleBackColor = false;
            this.radioGregorian.CheckedChanged += new System.EventHandler(this.radioGregorian_CheckedChanged);
            // 
            // radioLunar
            // 
            this.radioLunar.AutoSize = true;
            this.radioLunar.BackColor = System.Drawing.Color.Transparent;
            this.radioLunar.Location = new System.Drawing.Point(176, 51);
            this.radioLunar.Name = "radioLunar";
            this.radioLunar.Size = new System.Drawing.Size(47, 16);
            this.radioLunar.TabIndex = 11;
            this.radioLunar.Text = "农历";
            this.radioLunar.UseVisualStyleBackColor = false;
            this.radioLunar.CheckedChanged += new System.EventHandler(this.radioLunar_CheckedChanged);
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("宋体", 10F);
            this.label5.Location = new System.Drawing.Point(0, 5);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(139, 30);
            this.label5.TabIndex = 4;
            this.label5.Text = "到达指定日期";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label5.Click += new System.EventHandler(this.label5_Click);
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.radioEveComm);
            this.panelBottom.Controls.Add(this.buttonDel);
            this.panelBottom.Controls.Add(this.labelEveType);
            this.panelBottom.Controls.Add(this.label8);
            this.panelBottom.Controls.Add(this.cbClassify);
            this.panelBottom.Controls.Add(this.labelDtEnd);
            this.panelBottom.Controls.Add(this.buttonSure);
            this.panelBottom.Controls.Add(this.dtCtrEnd);
            this.panelBottom.Location = new System.Drawing.Point(3, 148);
            this.panelBottom.Margin = new System.Windows.Forms.Padding(0);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(274, 174);
            this.panelBottom.TabIndex = 19;
            // 
            // radioEveComm
            // 
            this.radioEveComm.AutoSize = true;
            this.radioEveComm.BackColor = System.Drawing.Color.Transparent;
            this.radioEveComm.Location = new System.Drawing.Point(91, 46);
            this.radioEveComm.Name = "radioEveComm";
            this.radioEveComm.Size = new System.Drawing.Size(72, 16);
            this.radioEveComm.TabIndex = 22;
            this.radioEveComm.Text = "普通事件";
            this.radioEveComm.UseVisualStyleBackColor = false;
            this.radioEveComm.CheckedChanged += new System.EventHandler(this.radioUrgent_CheckedChanged);
            // 
            // labelEveType
            // 
            this.labelEveType.AutoSize = true;
            this.labelEveType.Location = new System.Drawing.Point(11, 48);
            this.labelEveType.Name = "labelEveType";
            this.labelEveType.Size = new System.Drawing.Size(65, 12);
            this.labelEveType.TabIndex = 7;
            this.labelEveType.Text = "重要事项：";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(13, 84);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(65, 12);
            this.label8.TabIndex = 7;
            this.label8.Text = "移动分类：";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 118);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 12);
            this.label3.TabIndex = 20;
            this.label3.Text = "重复提醒：";
            // 
            // panelRepeat
            // 
            this.panelRepeat.Controls.Add(this.textBoxRepeatInterval);
            this.panelRepeat.Controls.Add(this.labelRepeatSuffix);
            this.panelRepeat.Controls.Add(this.label6);
            this.panelRepeat.Location = new System.Drawing.Point(172, 108);
            this.panelRepeat.Name = "panelRepeat";
            this.panelRepeat.Size = new System.Drawing.Size(94, 31);
            this.panelRepeat.TabIndex = 22;
            // 
            // textBoxRepeatInterval
            // 
            this.textBoxRepeatInterval.Location = new System.Drawing.Point(23, 6);
            this.textBoxRepeatInterval.Name = "textBoxRepeatInterval";
            this.textBoxRepeatInterval.Size = new System.Drawing.Size(28, 21);
            this.textBoxRepeatInterval.TabIndex = 1;
            // 
            // labelRepeatSuffix
            // 
            this.labelRepeatSuffix.AutoSize = true;
            this.labelRepeatSuffix.Location = new System.Drawing.Point(62, 10);
            this.labelRepeatSuffix.Name = "labelRepeatSuffix";
            this.labelRepeatSuffix.Size = new System.Drawing.Size(17, 12);
            this.labelRepeatSuffix.TabIndex = 0;
            this.labelRepeatSuffix.Text = "每";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(3, 10);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(17, 12);
            this.label6.TabIndex = 0;
            this.label6.Text = "每";
            // 
            // labelWifi
            // 
            this.labelWifi.Font = new System.Drawing.Font("宋体", 10F);
            this.labelWifi.Location = new System.Drawing.Point(151, 5);
            this.labelWifi.Name = "labelWifi";
            this.labelWifi.Size = new System.Drawing.Size(129, 30);
            this.labelWifi.TabIndex = 4;
            this.labelWifi.Text = "连接到WiFi时";
            this.labelWifi.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelWifi.Click += new System.EventHandler(this.labelWifi_Click);
            // 
            // cbRepeat
            // 
            this.cbRepeat.ForeColor = System.Drawing.Color.Black;
            this.cbRepeat.Location = new System.Drawing.Point(94, 115);
            this.cbRepeat.Name = "cbRepeat";
            this.cbRepeat.SelectedText = "";
            this.cbRepeat.SelectedValue = "";
            this.cbRepeat.Size = new System.Drawing.Size(74, 20);
            this.cbRepeat.TabIndex = 21;
            // 
            // buttonDel
            // 
            this.buttonDel.AutoSize = true;
            this.buttonDel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonDel.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonDel.Location = new System.Drawing.Point(190, 135);
            this.buttonDel.Name = "buttonDel";
            this.buttonDel.Size = new System.Drawing.Size(29, 12);
            this.buttonDel.TabIndex = 18;
            this.buttonDel.Text = "取消";
            // 
            // cbClassify
            // 
            this.cbClassify.ForeColor = System.Drawing.Color.Black;
            this.cbClassify.Location = new System.Drawing.Point(92, 79);
            this.cbClassify.Name = "cbClassify";
            this.cbClassify.SelectedText = "";
            this.cbClassify.SelectedValue = "";
            this.cbClassify.Size = new System.Drawing.Size(156, 25);
            this.cbClassify.TabIndex = 21;
            // 
            // buttonSure
            // 
            this.buttonSure.AutoSize = true;
            this.buttonSure.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonSure.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonSure.Location = new System.Drawing.Point(128, 135);
            this.buttonSure.Name = "buttonSure";
            this.buttonSure.Size = new System.Drawing.Size(29, 12);
            this.buttonSure.TabIndex = 18;
            this.buttonSure.Text = "确定";
            // 
            // dtCtrEnd
            // 
            this.dtCtrEnd.Location = new System.Drawing.Point(89, 4);
            this.dtCtrEnd.Name = "dtCtrEnd";
            this.dtCtrEnd.Size = new System.Drawing.Size(158, 21);
            this.dtCtrEnd.TabIndex = 17;
            // 
            // dtCtrStart
            // 
            this.dtCtrStart.Location = new System.Drawing.Point(92, 81);
            this.dtCtrStart.Name = "dtCtrStart";
            this.dtCtrStart.Size = new System.Drawing.Size(158, 21);
            this.dtCtrStart.TabIndex = 17;
            // 
            // FormAddTimer
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Info;
            this.Controls.Add(this.panelRepeat);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cbRepeat);
            this.Controls.Add(this.panelBottom);
            this.Controls.Add(this.dtCtrStart);
            this.Controls.Add(this.radioLunar);
            this.Controls.Add(this.radioGregorian);
            this.Controls.Add(this.labelWifi);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "FormAddTimer";
            this.Size = new System.Drawing.Size(280, 357);
            this.panelBottom.ResumeLayout(false);
            this.panelBottom.PerformLayout();
            this.panelRepeat.ResumeLayout(false);
            this.panelRepeat.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        Point m_pointBottom = new Point(0, 150);
        #endregion
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        CTimeSel m_CTimeSel;
        Boolean m_bShowWifi;
        public EditorLineControl m_ctrLine;
        private System.Windows.Forms.Label labelDtEnd;
        private System.Windows.Forms.RadioButton radioGregorian;
        private System.Windows.Forms.RadioButton radioLunar;
        private CDTPicker dtCtrStart;
        private CDTPicker dtCtrEnd;
        private System.Windows.Forms.Label label5;
        private CLabel buttonSure;
        private CLabel buttonDel;
        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Label label3;
        private CComboBox cbRepeat;
        public static Color s_colorBack = Color.Transparent;
        public static Color s_colorBackWifi = Color.FromArgb(0x80,86,147,160);
        public static Color s_colorFore = Color.FromArgb(225, 248, 248);
        private System.Windows.Forms.Panel panelRepeat;
        private System.Windows.Forms.TextBox textBoxRepeatInterval;
        private System.Windows.Forms.Label labelRepeatSuffix;
        private System.Windows.Forms.Label label6;
        private Label labelWifi;
        public FormAddTimerWiFi s_FormAddTimerWiFi;
        public FormAddWifi s_FormAddWifi;
        private Label label8;
        private CComboBox cbClassify;
        private CheckBox radioEveComm;
        private Label labelEveType;
    }
}
