/*
 * Builds a fixed column of settings controls from the top down with a running y cursor and fills
 * them from ModelData.setting. Every user change becomes an immediate local update followed by a
 * delayed upload. Each checkbox, radio button, combo box and colour swatch, and the volume bar on
 * mouse-up, leads to changed. m_bUpdating is raised while update writes the saved values, so those
 * writes are not taken as user edits. The integer combo boxes keep their keys in Tag, in the same
 * order as their items, which lets setComboKey and getComboKey convert between a selected index
 * and a setting value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;
using Newtonsoft.Json;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 系统设置面板：每改一项立即经 CSetting.updateSetting(2) 生效并存到本地，稍后再上传服务器（updateSetting(3)）
    /// </summary>
    public class FormSetting : CWinBase
    {
        /// <summary>
        /// 重要提醒间隔（分钟）及其说明，添加提醒面板也用它作为重要事件的名称
        /// </summary>
        public static IDictionary<int, string> m_dicUgentInterval = new Dictionary<int, string>()
        {
            {1, "重要事件（每1分钟提醒）"},
            {3, "重要事件（每3分钟提醒）"},
            {5, "重要事件（每5分钟提醒）"},
            {10, "重要事件（每10分钟提醒）"},
            {15, "重要事件（每15分钟提醒）"},
            {30, "重要事件（每30分钟提醒）"},
            {60, "重要事件（每60分钟提醒）"}
        };
        /// <summary>
        /// The key is the font size stored in the setting and the value is its label.
        /// </summary>
        private static Dictionary<int, string> s_dicFontSize = new Dictionary<int, string>()
        {
            {12, "12"}, {13, "13"}, {14, "14"}, {15, "15"}, {16, "16"}, {18, "18"}, {20, "20"}, {24, "24"}
        };
        /// <summary>
        /// 0 means the reminder window is not closed automatically.
        /// </summary>
        private static Dictionary<int, string> s_dicKeepSecond = new Dictionary<int, string>()
        {
            {0, "不自动关闭"}, {5, "5秒"}, {10, "10秒"}, {15, "15秒"}, {30, "30秒"}, {60, "60秒"}
        };
        private static Dictionary<int, string> s_dicSoundSecond = new Dictionary<int, string>()
        {
            {5, "5秒"}, {10, "10秒"}, {15, "15秒"}, {30, "30秒"}, {60, "60秒"}
        };
        /// <summary>
        /// Preset reminder text colours; the chosen hex string is what is stored in
        /// remindTextColor.
        /// </summary>
        private static string[] s_textColors = { "#000000", "#E53935", "#1E88E5", "#43A047", "#FB8C00", "#8E24AA" };
        /// <summary>
        /// The last entry of the sound list; picking it opens a file dialog, and the chosen path is
        /// kept in m_strSoundPath.
        /// </summary>
        private const string SOUND_CUSTOM = "自定义";

        private CheckBox m_cbWindowTop;
        private CheckBox m_cbAutoStart;
        private CheckBox m_cbHyperlink;
        private CheckBox m_cbRemindTop;
        private CheckBox m_cbDesktopKeep;
        private RadioButton m_rbEnter;
        private RadioButton m_rbCtrlEnter;
        private ComboBox m_cbFontSize;
        private CheckBox m_cbRemindType1;
        private CheckBox m_cbRemindType2;
        private ComboBox m_cbKeepSecond;
        private List<CRButtonSolidColor> m_listTextColor = new List<CRButtonSolidColor>();
        /// <summary>
        /// Can hold a colour that is not among the presets, in which case no swatch shows as
        /// selected.
        /// </summary>
        private string m_strTextColor;
        private ComboBox m_cbSound;
        private Label m_labelSoundPath;
        private string m_strSoundPath = string.Empty;
        private ComboBox m_cbSoundSecond;
        private CTrackBar m_trackVolume;
        private Label m_labelVolume;
        private ComboBox m_cbUgentInterval;
        private Timer m_timerUpload;
        /// <summary>
        /// True while update writes saved values into the controls, so that their change events do
        /// not save again.
        /// </summary>
        private bool m_bUpdating = false;
        /// <summary>
        /// Layout cursor: the left margin and the y of the row being built. nextRow and addHeader
        /// move m_nY down as the constructor adds rows.
        /// </summary>
        private int m_marginLeft = 30;
        private int m_nY = 20;

        public FormSetting()
        {
            this.SuspendLayout();
            addHeader("常规设置");
            m_cbWindowTop = addCheck("窗口置顶", m_marginLeft);
            m_cbAutoStart = addCheck("开机启动", m_marginLeft + 120);
            nextRow();
            m_cbHyperlink = addCheck("识别网址", m_marginLeft);
            m_cbDesktopKeep = addCheck("贴在桌面", m_marginLeft + 120);
            nextRow();
            addLabel("新建一条：", m_marginLeft);
            m_rbEnter = addRadio("Enter", m_marginLeft + 75, 65);
            m_rbCtrlEnter = addRadio("Ctrl+Enter", m_marginLeft + 145, 100);
            nextRow();
            addLabel("字体大小：", m_marginLeft);
            m_cbFontSize = addCombo(s_dicFontSize, m_marginLeft + 75, 80);
            nextRow();

            // An extra 10 pixels separate the second section from the first.
            m_nY += 10;
            addHeader("提醒设置");
            addLabel("显示提醒：", m_marginLeft);
            m_cbRemindType1 = addCheck("指定时间", m_marginLeft + 75);
            m_cbRemindType2 = addCheck("重要提醒", m_marginLeft + 160);
            nextRow();
            m_cbRemindTop = addCheck("提醒时窗口前端显示", m_marginLeft);
            nextRow();
            addLabel("自动关闭：", m_marginLeft);
            m_cbKeepSecond = addCombo(s_dicKeepSecond, m_marginLeft + 75, 120);
            nextRow();
            addLabel("文字颜色：", m_marginLeft);
            for (int i = 0; i < s_textColors.Length; i++)
            {
                CRButtonSolidColor button = new CRButtonSolidColor();
                button.Location = new Point(m_marginLeft + 75 + i * 28, m_nY);
                button.Size = new Size(22, 22);
                button.BackColor = CSerialize.strToColor(s_textColors[i]);
                button.Tag = s_textColors[i];
                button.Click += textColor_Click;
                m_listTextColor.Add(button);
                this.Controls.Add(button);
            }
            nextRow();
            addLabel("提醒声音：", m_marginLeft);
            m_cbSound = new ComboBox();
            m_cbSound.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cbSound.Location = new Point(m_marginLeft + 75, m_nY);
            m_cbSound.Width = 160;
            m_cbSound.SelectedIndexChanged += sound_Changed;
            this.Controls.Add(m_cbSound);
            nextRow();
            // The file name of a custom sound is shown on its own row under the sound list.
            m_labelSoundPath = addLabel("", m_marginLeft + 75);
            m_labelSoundPath.AutoSize = false;
            m_labelSoundPath.AutoEllipsis = true;
            m_labelSoundPath.Size = new Size(190, 20);
            m_labelSoundPath.ForeColor = Color.Gray;
            nextRow();
            addLabel("声音时长：", m_marginLeft);
            m_cbSoundSecond = addCombo(s_dicSoundSecond, m_marginLeft + 75, 120);
            nextRow();
            addLabel("声音大小：", m_marginLeft);
            m_trackVolume = new CTrackBar();
            m_trackVolume.Location = new Point(m_marginLeft + 75, m_nY);
            m_trackVolume.Size = new Size(150, 22);
            // Dragging updates only the number label; the setting is saved once, when the mouse
            // button is released.
            m_trackVolume.valChanged += volume_Changed;
            m_trackVolume.MouseUp += (s, e) => changed(s, e);
            this.Controls.Add(m_trackVolume);
            m_labelVolume = addLabel("", m_marginLeft + 230);
            nextRow();
            addLabel("重要提醒：", m_marginLeft);
            m_cbUgentInterval = addCombo(m_dicUgentInterval, m_marginLeft + 75, 180);
            nextRow();

            // The height follows the final cursor, so every row added above makes the panel
            // taller.
            this.Size = new Size(300, m_nY + 20);
            m_timerUpload = new Timer();
            // The upload waits for one second without changes after the last edit.
            m_timerUpload.Interval = 1000;
            m_timerUpload.Tick += timerUpload_Tick;
            this.ResumeLayout(false);

            // Values are filled only after all controls exist, and m_bUpdating keeps this from
            // saving. The raw coordinates used above are then passed, with the whole panel, to
            // CWidgetScale.scaleWidget.
            update(ModelData.setting);
            ModelData.setting.setBackColor(this);
            CWidgetScale.scaleWidget(this, false, 3);
        }

        #region 布局
        private void nextRow()
        {
            m_nY += 30;
        }

        private void addHeader(string strText)
        {
            CLabel label = new CLabel();
            label.Location = new Point(17, m_nY);
            label.Size = new Size(75, 23);
            label.BackColor = Color.FromArgb(0xff, 0xff, 0xad, 0x3b);
            label.ForeColor = Color.White;
            label.Text = strText;
            this.Controls.Add(label);
            // A header takes 35 pixels, compared with 30 for a normal row.
            m_nY += 35;
        }

        private Label addLabel(string strText, int x)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.BackColor = Color.Transparent;
            // Labels sit 4 pixels below the row top, next to the controls placed at the row top.
            label.Location = new Point(x, m_nY + 4);
            label.Text = strText;
            this.Controls.Add(label);
            return label;
        }

        private CheckBox addCheck(string strText, int x)
        {
            CheckBox cb = new CheckBox();
            cb.AutoSize = true;
            cb.BackColor = Color.Transparent;
            cb.Location = new Point(x, m_nY);
            cb.Text = strText;
            cb.CheckedChanged += changed;
            this.Controls.Add(cb);
            return cb;
        }

        private RadioButton addRadio(string strText, int x, int width)
        {
            RadioButton rb = new RadioButton();
            rb.Width = width;
            rb.BackColor = Color.Transparent;
            rb.Location = new Point(x, m_nY);
            rb.Text = strText;
            rb.CheckedChanged += (s, e) =>
            {
                // Only the radio button that became checked reports a change, so switching between
                // the two saves once rather than twice.
                if (((RadioButton)s).Checked)
                {
                    changed(s, e);
                }
            };
            this.Controls.Add(rb);
            return rb;
        }

        private ComboBox addCombo(IDictionary<int, string> dic, int x, int width)
        {
            ComboBox cb = new ComboBox();
            cb.DropDownStyle = ComboBoxStyle.DropDownList;
            cb.Location = new Point(x, m_nY);
            cb.Width = width;
            cb.Items.AddRange(dic.Values.ToArray());
            // Keys and Values of one dictionary enumerate in matching order, so item index i
            // corresponds to key i in this list.
            cb.Tag = dic.Keys.ToList();
            cb.SelectedIndexChanged += changed;
            this.Controls.Add(cb);
            return cb;
        }

        private static void setComboKey(ComboBox cb, int key)
        {
            List<int> keys = (List<int>)cb.Tag;
            int index = keys.IndexOf(key);
            // A key that is not in the list selects the first item, and an empty list clears the
            // selection. Example: a saved font size of 17 is not listed, so the combo shows 12.
            cb.SelectedIndex = index >= 0 ? index : keys.Count > 0 ? 0 : -1;
        }

        private static int getComboKey(ComboBox cb, int keyDefault)
        {
            List<int> keys = (List<int>)cb.Tag;
            // With nothing selected, the caller's current value is returned unchanged.
            return cb.SelectedIndex >= 0 ? keys[cb.SelectedIndex] : keyDefault;
        }
        #endregion

        /// <summary>
        /// 内置声音：sound/sys 下的 mp3/wav 文件名
        /// </summary>
        private static List<string> getSysSounds()
        {
            List<string> list = new List<string>();
            if (Directory.Exists("sound/sys"))
            {
                // Only names ending in lowercase .mp3 or .wav count. A name present in both
                // formats appears once, and the list is sorted. The relative path is resolved
                // against the process's current directory.
                list = Directory.GetFiles("sound/sys").Where(m => m.EndsWith(".mp3") || m.EndsWith(".wav"))
                    .Select(m => Path.GetFileNameWithoutExtension(m)).Distinct().OrderBy(m => m).ToList();
            }
            return list;
        }

        /// <summary>
        /// 按 setting 显示各项，不触发修改
        /// </summary>
        public void update(CSetting setting)
        {
            m_bUpdating = true;
            m_cbWindowTop.Checked = setting.windowTop;
            m_cbAutoStart.Checked = setting.autoStart;
            m_cbHyperlink.Checked = setting.hyperlinkDistinguish;
            m_cbRemindTop.Checked = setting.remindTop;
            m_cbDesktopKeep.Checked = setting.desktopKeep;
            // Any shortcut value other than 1 shows Enter as selected.
            m_rbEnter.Checked = setting.shortcutOperation != 1;
            m_rbCtrlEnter.Checked = setting.shortcutOperation == 1;
            setComboKey(m_cbFontSize, setting.contentFontSize);
            string strTypes = setting.remindTypes ?? string.Empty;
            // remindTypes is a comma-separated list: 1 ticks the timed reminder box and 2 the
            // important reminder box; a null value ticks neither.
            m_cbRemindType1.Checked = strTypes.Split(',').Contains("1");
            m_cbRemindType2.Checked = strTypes.Split(',').Contains("2");
            setComboKey(m_cbKeepSecond, setting.remindKeepSecond);
            m_strTextColor = setting.remindTextColor;
            foreach (CRButtonSolidColor button in m_listTextColor)
            {
                button.setSelected(string.Equals((string)button.Tag, m_strTextColor, StringComparison.OrdinalIgnoreCase));
            }
            List<string> sounds = getSysSounds();
            // A saved sound that is no longer in the system folder is kept as the first item, so
            // the saved choice still shows. Example: a saved name "bell" missing from the folder
            // gives bell, then the system sounds, then the custom entry.
            if (!string.IsNullOrEmpty(setting.remindSoundName) && !sounds.Contains(setting.remindSoundName) && setting.remindSoundName != SOUND_CUSTOM)
            {
                sounds.Insert(0, setting.remindSoundName);
            }
            sounds.Add(SOUND_CUSTOM);
            m_cbSound.Items.Clear();
            m_cbSound.Items.AddRange(sounds.ToArray());
            // Setting the selection raises SelectedIndexChanged, which sound_Changed ignores while
            // m_bUpdating is set.
            m_cbSound.SelectedItem = setting.remindSoundName;
            m_strSoundPath = setting.remindSoundPath ?? string.Empty;
            // The path label is shown only when the saved sound is the custom one.
            m_labelSoundPath.Text = setting.remindSoundName == SOUND_CUSTOM ? Path.GetFileName(m_strSoundPath) : string.Empty;
            setComboKey(m_cbSoundSecond, setting.remindSoundKeepSecond);
            m_trackVolume.Value = setting.remindSoundVolume;
            m_trackVolume.Invalidate();
            // The label is written directly here as well as in volume_Changed.
            m_labelVolume.Text = setting.remindSoundVolume.ToString();
            setComboKey(m_cbUgentInterval, setting.importantRemindInterval);
            m_bUpdating = false;
        }

        /// <summary>
        /// 当前设置加上面板上的各项（面板上没有的项保持不变）
        /// </summary>
        public CSetting getData()
        {
            // A JSON round trip gives a separate CSetting filled from the current one. Fields that
            // the panel does not show keep their values, and ModelData.setting itself is not
            // modified here.
            CSetting setting = JsonConvert.DeserializeObject<CSetting>(JsonConvert.SerializeObject(ModelData.setting));
            setting.windowTop = m_cbWindowTop.Checked;
            setting.autoStart = m_cbAutoStart.Checked;
            setting.hyperlinkDistinguish = m_cbHyperlink.Checked;
            setting.remindTop = m_cbRemindTop.Checked;
            setting.desktopKeep = m_cbDesktopKeep.Checked;
            setting.shortcutOperation = m_rbCtrlEnter.Checked ? 1 : 0;
            setting.contentFontSize = getComboKey(m_cbFontSize, setting.contentFontSize);
            List<string> types = new List<string>();
            if (m_cbRemindType1.Checked)
            {
                types.Add("1");
            }
            if (m_cbRemindType2.Checked)
            {
                types.Add("2");
            }
            // Unchecking both boxes stores an empty string.
            setting.remindTypes = string.Join(",", types);
            setting.remindKeepSecond = getComboKey(m_cbKeepSecond, setting.remindKeepSecond);
            setting.remindTextColor = m_strTextColor;
            // With no sound selected, the current name is kept.
            if (m_cbSound.SelectedItem != null)
            {
                setting.remindSoundName = (string)m_cbSound.SelectedItem;
            }
            setting.remindSoundPath = m_strSoundPath;
            setting.remindSoundKeepSecond = getComboKey(m_cbSoundSecond, setting.remindSoundKeepSecond);
            setting.remindSoundVolume = m_trackVolume.Value;
            setting.importantRemindInterval = getComboKey(m_cbUgentInterval, setting.importantRemindInterval);
            return setting;
        }

        #region 修改
        private void changed(object sender, EventArgs e)
        {
            if (m_bUpdating)
            {
                return;
            }
            // The panel's values take effect locally at once through the FROM_UI flag.
            CSetting.updateSetting((int)SETTING_UPDATE_FLAG.FROM_UI);
            // Stop and then Start restart the countdown: three changes half a second apart cause
            // one upload a second after the third.
            m_timerUpload.Stop();
            m_timerUpload.Start();
        }

        private void timerUpload_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first so that each burst of changes uploads only once.
            m_timerUpload.Stop();
            CSetting.updateSetting(3);
        }

        private void textColor_Click(object sender, EventArgs e)
        {
            CRButtonSolidColor button = (CRButtonSolidColor)sender;
            foreach (CRButtonSolidColor b in m_listTextColor)
            {
                // Exactly one swatch stays selected, the one that was clicked.
                b.setSelected(b == button);
            }
            m_strTextColor = (string)button.Tag;
            changed(sender, e);
        }

        private void volume_Changed(int nValue)
        {
            m_labelVolume.Text = nValue.ToString();
        }

        /// <summary>
        /// 选自定义时选择声音文件，取消则回到原来的声音
        /// </summary>
        private void sound_Changed(object sender, EventArgs e)
        {
            if (m_bUpdating)
            {
                return;
            }
            if ((string)m_cbSound.SelectedItem == SOUND_CUSTOM)
            {
                // Choosing the custom entry, even again, always asks for a file.
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "声音文件|*.mp3;*.wav";
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    // Cancelling reloads every control from the saved setting, which puts the
                    // previous sound back in the list; nothing is saved.
                    update(ModelData.setting);
                    return;
                }
                // The full path is kept for getData; only the file name is shown.
                m_strSoundPath = dlg.FileName;
                m_labelSoundPath.Text = Path.GetFileName(m_strSoundPath);
            }
            else
            {
                m_labelSoundPath.Text = string.Empty;
            }
            // A custom file and a built-in sound are both saved through the same changed path.
            changed(sender, e);
        }
        #endregion
    }
}
