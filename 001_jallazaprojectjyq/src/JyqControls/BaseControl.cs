/*
 * Provides three hand-painted controls: a drop-down selector, a text input framed in a rounded
 * box, and a date-time picker built on that input. The selector stores its items as key-to-text
 * pairs and keeps the selected key in m_selId beside the shown Text. Its setData, SelectedValue,
 * SelectedText, setSelect and the menu's selection callback each update both together. The input
 * wraps a borderless TextBox, which resizeComponent places on load and resize inside the painted
 * frame. The picker opens one calendar window at a time, held in a static field, and writes the
 * confirmed date back into the box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// Clicking opens the CMenu created by the first setData call, and a pick in that menu comes
    /// back through menu_eveSel, which raises itmeChanged.
    /// </summary>
    class CComboBox : UserControl
    {
        /// <summary>
        /// Shared by every instance; it holds the menu of whichever combo box was clicked last.
        /// </summary>
        public static CMenu s_menuLast;
        Color m_colorBorder;
        CMenu menu;
        /// <summary>
        /// Passed as the last argument to both CDraw calls in OnPaint, so the rounded shape is
        /// drawn one way while the menu is open and the other way when it is closed.
        /// </summary>
        bool menuShow = false;
        /// <summary>
        /// The argument is the selected key, or the shown text when the key is null.
        /// </summary>
        public event Action<string> itmeChanged;       //当select改变时会被触发
        Dictionary<string, string> m_data;
        string m_selId;
        /// <summary>
        /// Set to 1 by the int-keyed setData overload and back to 0 by the others, so SelectedValue
        /// parses keys as int only for int-keyed data.
        /// </summary>
        int m_type;//0 value 类型   1 key类型
        public CComboBox()
        {
            m_BackColor = Color.White;
            this.m_colorBorder = Color.FromArgb(64, 64, 64);
            this.ForeColor = Color.Black;
        }

        private bool m_bHaveEdge;


        private Color m_BackColor;


        public object SelectedValue       //通过value，获取当前某一行文本
        {
            get
            {
                // No key is selected yet, so one is chosen on read: "0" for empty int-keyed data
                // so that int.Parse below still succeeds, an empty string for empty string-keyed
                // data, and otherwise the first entry's key.
                if (string.IsNullOrEmpty(m_selId))
                {
                    if (m_data == null || m_data.Count() == 0)
                    {
                        m_selId = m_type == 1 ? "0" : string.Empty;
                    }
                    else
                    {
                        m_selId = m_data.FirstOrDefault().Key;
                    }
                }

                // For int-keyed data the key comes back as an int, e.g. setData({3:"A"}) makes
                // this return 3, so keys set through the setter or setSelect must be numeric.
                if (m_type == 1)
                {
                    return int.Parse(m_selId);
                }

                return m_selId;
            }

            set
            {
                // A null value becomes an empty key, and an unknown key changes m_selId while the
                // previous Text stays on screen.
                m_selId = value == null ? string.Empty : value.ToString();
                if (m_data != null && m_data.ContainsKey(m_selId))
                {
                    this.Text = m_data[m_selId];
                }
                this.Invalidate();
            }
        }

        public string SelectedText       //getValue
        {
            get { return this.Text; }
            set
            {
                this.Text = value;
                if (m_data != null)
                {
                    // Finds the key by its display text, and with duplicate texts the first match
                    // wins; if nothing matches, the old key is kept while Text already shows the
                    // new value.
                    var newValue = m_data.Where(m => m.Value == this.Text);
                    if (newValue.Count() > 0)
                    {
                        m_selId = newValue.First().Key;
                    }
                    Invalidate();
                }
            }
        }

        public void setData(List<string> data)
        {
            Dictionary<string, string> ndata = new Dictionary<string, string>();
            // Each string serves as both key and text, and repeated strings are added only once.
            foreach (var item in data)
            {
                if (!ndata.ContainsKey(item)) ndata.Add(item, item);
            }
            setData(ndata);
        }

        public void setData(Dictionary<int, string> data)
        {
            var ndata = new Dictionary<string, string>();
            foreach (var kv in data)
            {
                ndata.Add(kv.Key.ToString(), kv.Value);
            }

            setData(ndata);
            // Set after the call because the string overload resets m_type to 0.
            m_type = 1;
        }

        public void setData(Dictionary<string, string> data)
        {
            m_type = 0;
            m_data = data;

            // The menu and its handlers are created once and then reused, so later calls only
            // replace its data.
            if (menu == null)
            {
                menu = new CMenu(this);
                menu.BackColor = Color.White;
                menu.Width = this.Width;
                menu.eveSel += menu_eveSel;
                menu.VisibleChanged += menu_Closed;
            }
            menu.setData(data);

            // Empty data leaves the previous key and text in place.
            if (data.Count() > 0)
            {
                KeyValuePair<string, string> first = data.First();
                m_selId = first.Key;
                this.Text = first.Value;
            }
            Invalidate();
        }

        public void setSelect(string key)
        {
            // An unknown key is still stored, but the first item's text is shown, and with no data
            // the text becomes empty.
            m_selId = key;
            string text = string.Empty;
            if (m_data != null)
            {
                if (m_data.ContainsKey(m_selId))
                {
                    text = m_data[m_selId];
                }
                else
                {
                    if (m_data.Count() > 0)
                    {
                        text = m_data.FirstOrDefault().Value;
                    }
                }
            }
            this.Text = text;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Handlers are attached here rather than in the constructor.
            this.Click += Ctr_Click;
            this.SizeChanged += Ctr_SizeChanged;
            base.OnLoad(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;     //获取GDI+ i章面
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            // 1 while the menu is open, 0 otherwise.
            int way = menuShow ? 1 : 0;
            Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);  //矩形区域
            CDraw.fillRRect(rect, e.Graphics, 10, m_BackColor, way);
            if (m_bHaveEdge) CDraw.drawRRect(rect, e.Graphics, 10, this.m_colorBorder, way);

            //绘制combobox右方下拉箭头
            int cx = this.Width - 20;
            // The arrow is a triangle 12 px wide and 8 px tall whose left corner sits 20 px from
            // the right edge, e.g. a height of 30 gives cy = 11 and tip y = 19.
            int cy = (this.Height - 8) / 2;
            using (Brush borderBrush = new SolidBrush(this.m_colorBorder))
                g.FillPolygon(borderBrush, new Point[]{ new Point(cx,cy),new Point(cx+12,cy),new Point(cx+6,cy+8) });
            //绘制文字
            Brush foreBrush = new SolidBrush(this.ForeColor);
            SizeF sizef = g.MeasureString(Text, this.Font);
            // Centers the text in the width minus the 20 px arrow area and nudges it 3 px down,
            // e.g. width 120 and text width 40 give x = (120-40-20)/2 = 30.
            int x = (int)(this.Size.Width - sizef.Width - 20) / 2;
            int y = (int)(this.Size.Height - sizef.Height) / 2;
            g.DrawString(this.Text, this.Font, foreBrush, x, y + 3);
            foreBrush.Dispose();
        }

        void menu_eveSel(string strId, string strText)
        {
            this.Text = strText;
            m_selId = strId;

            if (itmeChanged != null)
            {
                itmeChanged(m_selId == null ? this.Text : m_selId);
            }
            this.Invalidate();
        }


        private void Ctr_Click(object sender, EventArgs e)
        {
            this.PointToScreen(new Point(0, this.Height));
            // Before the first setData there is no menu, so a click does nothing.
            if (this.menu != null)
            {
                menu.Width = this.Width;
                menu.Show();
                // Set after Show, because showing raises VisibleChanged, which runs menu_Closed
                // and clears the flag.
                menuShow = true;
                s_menuLast = menu;
                this.Invalidate();
            }
        }

        private void item_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            this.Text = item.Text;
            m_selId = (string)item.Tag;
            if (itmeChanged != null)
            {
                itmeChanged(m_selId == null ? this.Text : m_selId);
            }
        }

        /// <summary>
        /// Runs on every visibility change of the menu, hiding included, so the arrow area repaints
        /// with menuShow false.
        /// </summary>
        private void menu_Closed(object sender, EventArgs e)
        {
            menuShow = false;
            Invalidate();
        }

        private void Ctr_SizeChanged(object sender, EventArgs e)
        {
            if (menu != null)
            {
                // Keeps the drop-down as wide as the control.
                menu.Width = this.Width;
            }
        }
    }

    /// <summary>
    /// Paints a rounded frame with an optional icon and hosts a borderless TextBox that
    /// resizeComponent positions inside it.
    /// </summary>
    public class CInputBase : UserControl
    {
        private Color m_ColorTip = Color.FromArgb(204, 204, 204);
        /// <summary>
        /// These statics are reassigned to the same colors by every constructor and are shared by
        /// all instances.
        /// </summary>
        private static Color s_colorBg;
        public static Color s_colorBgDisble;
        private Color m_ColorFore;
        private Color m_colorBg;
        protected TextBox m_TextBox;
        /// <summary>
        /// Receives the image given to BackgroundImage; OnPaint draws it as a left-side icon, and
        /// it shrinks the text box in resizeComponent.
        /// </summary>
        protected Image m_BackgroundImage;
        private bool m_password = false;        //是否启动密码模式

        public TextBox textBox
        {
            get
            {
                return m_TextBox;
            }
        }
        public CInputBase()
        {
            s_colorBg = Color.White;
            s_colorBgDisble = Color.FromArgb(222, 220, 220);
            m_colorBg = s_colorBg;
            m_TextBox = new TextBox();
            m_TextBox.BorderStyle = BorderStyle.None;
            m_TextBox.AutoSize = false;
            m_TextBox.TextChanged += new EventHandler(m_TextBox_TextChanged);
            this.Controls.Add(m_TextBox);
            this.Load += new EventHandler(Ctr_Load);
            this.Resize += new EventHandler(Ctr_Resize);
        }


        /// <summary>
        /// Subscribers receive the inner TextBox's text changes, with the TextBox as sender.
        /// </summary>
        public event Action<object, EventArgs> TextChanged;
        void m_TextBox_TextChanged(object obj, EventArgs e)
        {
            if (TextChanged != null)
            {
                TextChanged(obj, e);
            }
        }

        public override string Text
        {
            get
            {
                // Leading whitespace is dropped on read only, and the stored text keeps it.
                return this.m_TextBox.Text.TrimStart();
            }

            set
            {
                this.m_TextBox.Text = value;
            }
        }

        public override Color ForeColor
        {
            get
            {
                return this.m_TextBox.ForeColor;
            }

            set
            {
                this.m_ColorFore = value;
                this.m_TextBox.ForeColor = value;
            }
        }

        public override Image BackgroundImage
        {
            get
            {
                // The image is kept only in m_BackgroundImage, so reads always return null.
                return null;
            }

            set
            {
                this.m_BackgroundImage = value;
            }
        }
        private bool m_bEnable = true;
        public bool Enabled
        {
            get
            {
                return this.m_TextBox.Enabled;
            }
            set
            {
                m_bEnable = value;

                this.m_TextBox.Enabled = value;
                // Disabled, the frame and the TextBox take the grey color; enabled, the TextBox
                // back color is reset with Color.Empty and the frame goes back to white.
                m_colorBg = value ? s_colorBg : s_colorBgDisble;
                this.m_TextBox.BackColor = value ? Color.Empty : m_colorBg;
                this.Invalidate();
            }
        }
        private void Ctr_Load(object sender, EventArgs e)
        {
            this.resizeComponent();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            //设置GDI+绘图质量为高质量
            Graphics g = e.Graphics;     //获取GDI+绘图画面
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);  //矩形区域
            // A rounded rectangle with radius 10, filled with the current background and outlined
            // in gray.
            CDraw.fillRRect(rect, g, 10, m_colorBg, 0);
            CDraw.drawRRect(rect, g, 10, Color.Gray, 0);
            //如果 有图标
            if (m_BackgroundImage != null)
            {
                // The icon sits 10 px from the left and is centered vertically.
                g.DrawImage(m_BackgroundImage, new Point(10, (this.Height - m_BackgroundImage.Height) / 2));
            }
        }

        private void Ctr_Resize(object sender, EventArgs e)
        {
            resizeComponent();
        }

        protected virtual void resizeComponent()
        {
            // With an icon, a further Height is taken from the text width, e.g. Width 200 and
            // Height 30 give a 170 px box at x 15 without an icon, and with a 16 px icon a 140 px
            // box at x 15+5+16 = 36.
            int imageWidth = m_BackgroundImage == null ? 0 : this.Height;

            this.m_TextBox.Width = this.Width - this.Height - imageWidth;
            // One line of the font plus 2 px.
            m_TextBox.Height = (int)m_TextBox.Font.GetHeight() + 2;

            int cWidth = this.Height / 2;
            if (m_BackgroundImage != null)
            {
                cWidth += 5 + m_BackgroundImage.Width;
            }
            this.m_TextBox.Location = new Point(cWidth, (this.Height - m_TextBox.Font.Height) / 2 + 1);
        }

        public void setPwd(bool val = true)
        {
            this.m_password = val;
            if (this.m_password == true)
            {
                this.m_TextBox.PasswordChar = '*';
            }
            else
            {
                // '\0' turns masking off.
                this.m_TextBox.PasswordChar = '\0';
            }
        }

        public void setText(string content)
        {
            this.m_TextBox.Text = content;
        }

    }
    public class CDTPicker : CInputBase
    {
        /// <summary>
        /// DateTime.MinValue stands for no date and is shown as empty text.
        /// </summary>
        public DateTime dt = DateTime.MinValue;
        /// <summary>
        /// The calendar window of the picker last opened. Each opening makes a new one that keeps
        /// the type and disposes the old one: under Mono a modal dialog disables every top-level
        /// window that already has a handle, hidden ones too.
        /// </summary>
        static CFormMenu<CCalendar> m_calendar;
        static CDTPicker()
        {
            // Creates the first window so the Type setter has one to write to before any
            // mouse-down.
            m_calendar = new CFormMenu<CCalendar>();
        }

        public CDTPicker()
        {
            this.MouseDown += Ctr_MouseDown;
            m_TextBox.MouseDown += Ctr_MouseDown;
            m_TextBox.TextChanged += new EventHandler(textBox_TextChanged);
            m_TextBox.TextAlign = HorizontalAlignment.Right;
        }

        public void setDt(DateTime dt)
        {
            this.dt = dt;
            // Only MinValue gives empty text; any other value is shown in the same format
            // alalterDataByCalendar writes.
            this.setText(dt != DateTime.MinValue ? dt.ToString("yyyy-MM-dd HH:mm:ss") : string.Empty);
        }

        public int Type
        {
            set
            {
                // Sets the type on the current window, and Ctr_MouseDown copies it into each new
                // one.
                m_calendar.ctrChild().type = value;
            }
        }

        void Ctr_MouseDown(object sender, EventArgs e)
        {
            // This is CInputBase.Enabled, which reads the inner TextBox's Enabled.
            if (Enabled == true)
            {
                CFormMenu<CCalendar> calendar = new CFormMenu<CCalendar>();
                calendar.ctrChild().type = m_calendar.ctrChild().type;
                m_calendar.Dispose();
                m_calendar = calendar;
                if (dt != DateTime.MinValue)
                {
                    m_calendar.ctrChild().dtSelected = dt;
                }
                else
                {
                    // With no date, the calendar proposes one hour from now with seconds zeroed,
                    // e.g. 14:25:37 becomes 15:25:00.
                    DateTime dtNow = DateTime.Now.AddHours(1);
                    m_calendar.ctrChild().dtSelected = dtNow.AddSeconds(-dtNow.Second);
                }

                showCalendar();
            }
        }

        protected void showCalendar()
        {
            // The callback is registered on every opening, and setCtrParent must come before Show
            // because CFormMenu.Show places the window relative to that parent.
            m_calendar.ctrChild().setDelgate(alterDataByCalendar);
            m_calendar.Location = this.PointToScreen(new Point(m_calendar.Width - this.Width, this.Height));
            m_calendar.setCtrParent(this);
            m_calendar.TopLevel = true;
            m_calendar.TopMost = true;
            m_calendar.Show();
        }

        void alterDataByCalendar(CCalendar.EN_Type type)
        {
            string strContent = string.Empty;
            // Only Sure keeps the calendar's date; any other result clears dt and the text.
            if (type == CCalendar.EN_Type.Sure)
            {
                dt = m_calendar.ctrChild().dtSelected;
                strContent = dt.ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                dt = DateTime.MinValue;
            }
            // The handler is detached for this write so that textBox_TextChanged does not run on
            // it.
            m_TextBox.TextChanged -= new EventHandler(textBox_TextChanged);
            this.Text = strContent;
            m_TextBox.TextChanged += new EventHandler(textBox_TextChanged);
            m_calendar.Hide();
            // Under Mono the keys keep going to the focused control of a hidden window, so the
            // focus comes back to the box, as the dialog's reactivation gives it on Windows.
            m_TextBox.Focus();

            // Leaves no text selected after the focus returns.
            m_TextBox.SelectionLength = 0;
        }

        /// <summary>
        /// Puts the text back to the formatted dt after any edit, so typing cannot change the value
        /// and only the calendar can.
        /// </summary>
        void textBox_TextChanged(object sender, EventArgs e)
        {
            if (dt == DateTime.MinValue)
                this.Text = string.Empty;
            else
                this.Text = this.dt.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }

}
