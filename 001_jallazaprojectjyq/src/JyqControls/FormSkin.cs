/*
 * Builds a skin picker panel with two grids of buttons, one for each entry of the solid color
 * table and one for each entry of the image skin table; each button carries its table key in Tag.
 * Clicking a button clears the selection marks in both grids, marks the clicked button, writes the
 * key and skin kind into ModelData.setting, then calls CSetting.updateSetting with the skin change
 * flag. reSel rebuilds the marks from the stored setting. The two tables are static and shared by
 * all instances. FormTagColors is a small grid of color buttons that recolors an attached
 * TagControl and stores that color in the model.
 */
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.JyqControls
{
    public class FormSkin : CWinBase
    {
        /**
         * 背景图片：主要容器
         */
        public static Dictionary<string, CImgSkin> dicSkinImag = new Dictionary<string, CImgSkin>()
        {            
            {"pinkrose",new CImgSkin(Color.FromArgb(-1023842),Color.FromArgb(-878145),Color.FromArgb(-166224),Properties.Resources.pinkrose_bg,Properties.Resources.pinkrose)},
            {"pinkrose2",new CImgSkin(Color.FromArgb(-1023842),Color.FromArgb(-878145),Color.FromArgb(-166224),Properties.Resources.pinkrose2_bg,Properties.Resources.pinkrose2)},
            {"orangerose",new CImgSkin(Color.FromArgb(-677038),Color.FromArgb(-1128812),Color.FromArgb(-347298),Properties.Resources.orangerose_bg,Properties.Resources.orangerose)},
            {"cyanrose",new CImgSkin(Color.FromArgb(-12203056),Color.FromArgb(-9839392),Color.FromArgb(-11544869),Properties.Resources.cyanrose_bg,Properties.Resources.cyanrose)},
            {"blueflower",new CImgSkin(Color.FromArgb(-9721884),Color.FromArgb(-6699534),Color.FromArgb(-8473624),Properties.Resources.bulefolwers_bg,Properties.Resources.blueflower)},
            {"purplerose",new CImgSkin(Color.FromArgb(-4421140),Color.FromArgb(-2508041),Color.FromArgb(-3696651),Properties.Resources.purplerose_bg,Properties.Resources.purplerose)}
        };
        /**
         * 纯色皮肤配色
         */
        public static Dictionary<string, CSColorSkin> listColorSolid = new Dictionary<string, CSColorSkin>()
        {
            {"green",new CSColorSkin(Color.FromArgb(-13644665),Color.FromArgb(-6624569),Color.FromArgb(-13644665))},
            {"cyan",new CSColorSkin(Color.FromArgb(-13646132),Color.FromArgb(-6559509),Color.FromArgb(-13646132))},
            {"bule1",new CSColorSkin(Color.FromArgb(-16737317),Color.FromArgb(-5777685),Color.FromArgb(-16737317))},
            {"bule2",new CSColorSkin(Color.FromArgb(-12417061),Color.FromArgb(-5847573),Color.FromArgb(-12417061))},
            {"cyandark",new CSColorSkin(Color.FromArgb(-16744038),Color.FromArgb(-14050640),Color.FromArgb(-16744038))},
            {"purple1",new CSColorSkin(Color.FromArgb(-6262020),Color.FromArgb(-2768897),Color.FromArgb(-6262020))},
            {"red1",new CSColorSkin(Color.FromArgb(-1619882),Color.FromArgb(-682851),Color.FromArgb(-1619882))},
            {"red2",new CSColorSkin(Color.FromArgb(-1744255),Color.FromArgb(-218432),Color.FromArgb(-1744255))},
            {"purple2",new CSColorSkin(Color.FromArgb(-5151841),Color.FromArgb(-2384948),Color.FromArgb(-5151841))},
            {"pink",new CSColorSkin(Color.FromArgb(-891990),Color.FromArgb(-410919),Color.FromArgb(-891990))},
            {"yellow",new CSColorSkin(Color.FromArgb(-1594827),Color.FromArgb(-402526),Color.FromArgb(-1594827))},
            {"orange",new CSColorSkin(Color.FromArgb(-1409469),Color.FromArgb(-670035),Color.FromArgb(-1409469))},
            {"orangedark",new CSColorSkin(Color.FromArgb(-10531005),Color.FromArgb(-8424856),Color.FromArgb(-10531005))},
            {"orangelight",new CSColorSkin(Color.FromArgb(-3824758),Color.FromArgb(-2507868),Color.FromArgb(-3824758))},
            {"greenlight",new CSColorSkin(Color.FromArgb(-8539255),Color.FromArgb(-6432085),Color.FromArgb(-8539255))},
            {"cyanlight",new CSColorSkin(Color.FromArgb(-11489108),Color.FromArgb(-6367273),Color.FromArgb(-11489108))},
            {"buledark",new CSColorSkin(Color.FromArgb(-10920546),Color.FromArgb(-7894334),Color.FromArgb(-10920546))},
            {"bulelight",new CSColorSkin(Color.FromArgb(-9723427),Color.FromArgb(-5780751),Color.FromArgb(-9723427))},
            {"bule3",new CSColorSkin(Color.FromArgb(-8942612),Color.FromArgb(-5326086),Color.FromArgb(-8942612))},
            {"dark",new CSColorSkin(Color.FromArgb(-12237241),Color.FromArgb(-8684419),Color.FromArgb(-10789795))}
        };
        /// <summary>
        /// Opaque color whose red, green and blue components are all equal.
        /// </summary>
        public static Color s_colorTagDefault = Color.FromArgb(0xff, 0x66, 0x66, 0x66);
        public static Color s_colorFixed = Color.FromArgb(-855824);

        /// <summary>
        /// Dispose releases this only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private CLabel label1;
        private CLabel cLabel1;

        public FormSkin()
        {
            // Must run first, because label1 and cLabel1 are created there and are used
            // immediately below.
            InitializeComponent();

            Color colorBack = Color.FromArgb(0xff, 0xff, 0xad, 0x3b);
            Color colorFore = Color.White;
            this.label1.BackColor = colorBack;
            this.label1.ForeColor = colorFore;
            this.label1.Text = "纯色皮肤";
            int tmpInd = 0;
            foreach (KeyValuePair<string, CSColorSkin> pair in listColorSolid)
            {
                CRButtonSolidColor button = new CRButtonSolidColor();
                // Five columns with a 48 px pitch, which is a 40 px button plus an 8 px gap. For
                // example, index 7 gives column 2 and row 1, so x = 30 + 96 = 126 and y = 70 + 48
                // = 118.
                button.Location = new Point(m_marginLeft + tmpInd % 5 * 48, 70 + tmpInd / 5 * 48);
                button.Size = new Size(40, 40);
                button.BackColor = pair.Value.colorTitleBack;
                button.Tag = pair.Key;
                // Only the button whose key matches the stored solid skin starts marked. With no
                // setting loaded, none are marked.
                if (ModelData.setting != null && ModelData.setting.skinType == SKIN_TYPE.SKIN_COLOR && ModelData.setting.skinProperty == pair.Key)
                {
                    button.setSelected(true);
                }
                this.m_listSolid.Add(button);
                this.Controls.Add(button);
                button.Click += solidColor_Click;
                tmpInd++;
            }

            // Overrides the designer position (17,182) with label1's position plus 300 px, which
            // gives (17,325), so the image grid starts below the solid grid.
            cLabel1.Location = label1.Location + new Size(0, 300);
            this.cLabel1.BackColor = colorBack;
            this.cLabel1.ForeColor = colorFore;
            this.cLabel1.Text = "碎花皮肤";

            {
                int tmpInd2 = 0;
                foreach (var pair in dicSkinImag)
                {
                    CRButtonSkin button = new CRButtonSkin();
                    button.Size = new Size(77,52);
                    // Three columns with an 82 px pitch (77 + 5) and a 62 px row pitch (52 + 10),
                    // starting 50 px under cLabel1. For example, index 4 gives column 1 and row 1,
                    // so x = 30 + 82 = 112 and y = 325 + 50 + 62 = 437.
                    button.Location = new Point(m_marginLeft + tmpInd2 % 3 * (button.Size.Width + 5), cLabel1.Location.Y + 50 + tmpInd2 / 3 * (button.Size.Height + m_nPaddingV));
                    button.BackgroundImage = pair.Value.iconSkin;
                    button.Tag = pair.Key;
                    if (ModelData.setting != null && ModelData.setting.skinType == SKIN_TYPE.SKIN_THEME && ModelData.setting.skinProperty == pair.Key)
                    {
                        button.setSelected(true);
                    }
                    this.m_listImg.Add(button);
                    this.Controls.Add(button);
                    button.Click += skinImg_Click;
                    tmpInd2++;
                }

                // Applies the current skin colors to the panel after all buttons exist.
                ModelData.setting.setBackColor(this);

                //根据用户控件显示区域进行缩放
                CWidgetScale.scaleWidget(this, false, 3);
            }
        }

        /// <summary>
        /// These initializers run before the constructor body, so the lists exist when the loops
        /// above add to them.
        /// </summary>
        private List<CRButtonSolidColor> m_listSolid = new List<CRButtonSolidColor>();
        private List<CRButtonSkin> m_listImg = new List<CRButtonSkin>();
        /// <summary>
        /// Left margin shared by both grids. m_nPaddingV is the vertical gap between image-skin
        /// rows only.
        /// </summary>
        private int m_marginLeft = 30;
        private int m_nPaddingV = 10;
        /// <summary>
        /// The sender's Tag holds a listColorSolid key. The setting is changed before updateSetting
        /// runs, so anything notified sees the new skin.
        /// </summary>
        private void solidColor_Click(Object sender, EventArgs eArg)
        {
            CRButtonSolidColor pButton = (CRButtonSolidColor)sender;
            clearSel();
            pButton.setSelected(true);
            string skinKey = (string)pButton.Tag;
            //修改数据内容
            ModelData.setting.alterBackColor(skinKey, Models.SKIN_TYPE.SKIN_COLOR);
            Models.CSetting.updateSetting((int)Models.SETTING_UPDATE_FLAG.SKIN_CHANGE);
        }
        /// <summary>
        /// Same flow as solidColor_Click, but the key comes from Tag.ToString() and the skin kind
        /// is SKIN_THEME.
        /// </summary>
        private void skinImg_Click(Object sender, EventArgs eArg)
        {
            CRButtonSkin pButton = (CRButtonSkin)sender;
            if (pButton != null)
            {
                clearSel();
                pButton.setSelected(true);
            }
            pButton.setSelected(true);
            //修改数据内容
            ModelData.setting.alterBackColor(pButton.Tag.ToString(), Models.SKIN_TYPE.SKIN_THEME);
            Models.CSetting.updateSetting((int)Models.SETTING_UPDATE_FLAG.SKIN_CHANGE);
        }
        /// <summary>
        /// Clears both lists so that at most one button across the two grids stays marked after a
        /// click.
        /// </summary>
        private void clearSel()
        {
            foreach (var t in m_listSolid)
            {
                t.setSelected(false);
            }
            foreach (var t in m_listImg)
            {
                t.setSelected(false);
            }
        }
        /// <summary>
        /// Recomputes the mark from ModelData.setting, for example after the setting was changed
        /// elsewhere. Any skinType other than SKIN_COLOR is searched in the image list. If no Tag
        /// equals skinProperty, nothing stays marked.
        /// </summary>
        public void reSel()
        {
            clearSel();
            if (ModelData.setting != null)
            {
                if (ModelData.setting.skinType == SKIN_TYPE.SKIN_COLOR)
                {
                    var but = m_listSolid.Where(m => (string)(m.Tag) == ModelData.setting.skinProperty).FirstOrDefault();
                    if (but != null)
                    {
                        but.setSelected(true);
                    }
                }
                else
                {
                    var but = m_listImg.Where(m => (string)(m.Tag) == ModelData.setting.skinProperty).FirstOrDefault();
                    if (but != null)
                    {
                        but.setSelected(true);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// AutoScaleMode is None, so scaling comes only from CWidgetScale in the constructor. The
        /// 300x600 size is the layout base the grid coordinates assume.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new CLabel();
            this.cLabel1 = new CLabel();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new Point(17, 25);
            this.label1.Name = "label1";
            this.label1.Size = new Size(75, 23);
            this.label1.TabIndex = 0;
            // 
            // cLabel1
            // 
            this.cLabel1.Location = new Point(17, 182);
            this.cLabel1.Name = "cLabel1";
            this.cLabel1.Size = new Size(75, 23);
            this.cLabel1.TabIndex = 0;
            // 
            // FormSkin
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.cLabel1);
            this.Controls.Add(this.label1);
            this.Name = "FormSkin";
            this.Size = new Size(300, 600);
            this.ResumeLayout(false);
        }
    }

    /**
     * 纯颜色的皮肤配色方案
     */
    public class CSColorSkin
    {
        public Color colorTitleBack;
        public Color colorWinBack;
        public Color colorButtonLock;
        /// <summary>
        /// Arguments are taken in the order title, window, button-lock. In listColorSolid, every
        /// entry except "dark" passes the same value first and third.
        /// </summary>
        public CSColorSkin(Color colorTitleBackIn, Color colorWinBackIn, Color colorButtonLockIn)
        {
            this.colorTitleBack = colorTitleBackIn;
            this.colorWinBack = colorWinBackIn;
            this.colorButtonLock = colorButtonLockIn;
        }
    }
    /**
     * 图片皮肤的配色方案
     */
    public class CImgSkin
    {
        public Color colorTitleBack;
        public Color colorWinBack;
        public Color colorButtonLock;
        /// <summary>
        /// img receives the *_bg resource, the full background. iconSkin is the thumbnail drawn on
        /// the picker button.
        /// </summary>
        public Bitmap img;
        public Bitmap iconSkin;
        public CImgSkin(Color colorTitleBackIn, Color colorWinBackIn, Color colorButtonLockIn, Bitmap winSkinIn, Bitmap iconSkinIn)
        {
            this.colorTitleBack = colorTitleBackIn;
            this.colorWinBack = colorWinBackIn;
            this.colorButtonLock = colorButtonLockIn;
            this.img = winSkinIn;
            this.iconSkin = iconSkinIn;
        }
    }

    /// <summary>
    /// Popup grid of tag colors. Each click recolors m_tag and saves that color to the tag's model
    /// entry.
    /// </summary>
    public class FormTagColors : CSubUserCtrSkin
    {
        /// <summary>
        /// Must be assigned by the owner before clicks have any effect. While it is null, clicks
        /// and focus changes do nothing.
        /// </summary>
        public TagControl m_tag = null;
        public FormTagColors()
        {
            this.Size = new Size(180, 120);
            ModelData.setting.setBackColor(this);
            int tmpInd = 0;
            foreach (Color color in ModelTag.s_dicColors.Values)
            {
                CRButtonSolidColor button = new CRButtonSolidColor();
                // Four columns with 40x30 cells. The buttons are 40 px wide, so neighbors touch
                // horizontally. For example, index 5 gives x = 12 + 40 = 52 and y = 15 + 30 = 45.
                button.Location = new Point(12 + tmpInd % 4 * 40, 15 + tmpInd / 4 * 30);
                button.Size = new Size(40, 25);
                button.BackColor = color;
                this.Controls.Add(button);
                button.Click += solidColor_Click;
                button.Enter += Ctr_Enter;
                tmpInd++;
            }
            // Called again once the buttons have been added as children.
            ModelData.setting.setBackColor(this);
        }
        private void solidColor_Click(Object sender, EventArgs eArg)
        {
            CRButtonSolidColor pButton = (CRButtonSolidColor)sender;
            if (m_tag != null)
            {
                // The color is copied onto the control first. Then the value read back from the
                // control is written to the data entry at the tag's index, so the model and the
                // control hold the same color.
                m_tag.BackColor = pButton.getBackColor();
                ModelData.modelMain.data[m_tag.getIndex()].tag.bgColor = m_tag.getBackColor();
            }
        }
        /// <summary>
        /// Sends focus back to the tag whenever a color button receives it, so the tag keeps
        /// keyboard focus while colors are picked.
        /// </summary>
        private void Ctr_Enter(object sender, EventArgs eArg)
        {
            if (m_tag != null)
            {
                m_tag.Focus();
            }
        }
    }
}
