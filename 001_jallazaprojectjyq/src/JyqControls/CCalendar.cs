/*
 * A self-drawn month grid with hour and minute spinners. Painting and mouse hit tests share one
 * cell geometry: six Monday-first weeks of seven days, starting at TOP. m_month picks the shown
 * month, m_dt holds the chosen date, and dtSelected joins that date with the spinner values.
 * Clear, confirm and double-clicking a day invoke the delegate from setDelgate, and type 1 adds
 * lunar text from CAlarm.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using jallaza.project.jyq.Bussiness;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 日历弹出框：选日子和时分，确定或清空后调用 setDelgate 给的委托。
    /// type 为 1 时每天下面显示农历
    /// </summary>
    public class CCalendar : UserControl
    {
        public enum EN_Type
        {
            Sure,
            Clear
        }

        const int CELL_W = 36;
        const int CELL_H = 32;
        const int TOP = 52;
        static readonly string[] s_strWeek = { "一", "二", "三", "四", "五", "六", "日" };

        public int type;
        DateTime m_dt = DateTime.Now;
        DateTime m_month;
        Action<EN_Type> m_delegate;
        NumericUpDown m_hour;
        NumericUpDown m_minute;

        public CCalendar()
        {
            this.DoubleBuffered = true;
            this.BackColor = Color.White;
            // Width is 7 * 36 = 252, and height is TOP plus six rows plus 36 for the time row,
            // that is 52 + 192 + 36 = 280.
            this.Size = new Size(7 * CELL_W, TOP + 6 * CELL_H + 36);
            int y = TOP + 6 * CELL_H + 6;

            addButton("<", new Rectangle(4, 2, 28, 24), (s, e) => { m_month = m_month.AddMonths(-1); Invalidate(); });
            addButton(">", new Rectangle(Width - 32, 2, 28, 24), (s, e) => { m_month = m_month.AddMonths(1); Invalidate(); });
            m_hour = new NumericUpDown() { Maximum = 23, Location = new Point(4, y), Width = 42 };
            m_minute = new NumericUpDown() { Maximum = 59, Location = new Point(62, y), Width = 42 };
            this.Controls.Add(m_hour);
            this.Controls.Add(m_minute);
            this.Controls.Add(new Label() { Text = ":", Location = new Point(48, y + 3), AutoSize = true });
            addButton("清空", new Rectangle(Width - 104, y, 48, 24), (s, e) => callBack(EN_Type.Clear));
            addButton("确定", new Rectangle(Width - 52, y, 48, 24), (s, e) => callBack(EN_Type.Sure));
            // This must run after the spinners are created, because the setter writes their
            // values.
            dtSelected = DateTime.Now;
        }

        void addButton(string text, Rectangle rt, EventHandler click)
        {
            Button button = new Button() { Text = text, Bounds = rt, FlatStyle = FlatStyle.Flat };
            button.Click += click;
            this.Controls.Add(button);
        }

        /// <summary>
        /// 选中的日期和时间
        /// </summary>
        public DateTime dtSelected
        {
            get
            {
                // The time comes from the spinners and not from m_dt, so spinner edits count even
                // though they never update m_dt.
                return m_dt.Date + new TimeSpan((int)m_hour.Value, (int)m_minute.Value, 0);
            }
            set
            {
                m_dt = value;
                m_month = new DateTime(value.Year, value.Month, 1);
                m_hour.Value = value.Hour;
                m_minute.Value = value.Minute;
                Invalidate();
            }
        }

        public void setDelgate(Action<EN_Type> fun)
        {
            m_delegate = fun;
        }

        void callBack(EN_Type type)
        {
            if (m_delegate != null)
            {
                m_delegate(type);
            }
        }

        // 第一格（周一）的日期
        DateTime getFirstCell()
        {
            // DayOfWeek counts Sunday as 0, and (d + 6) % 7 turns it into a Monday-based offset; a
            // month starting on Sunday gives 6, so the grid begins six days earlier.
            return m_month.AddDays(-(((int)m_month.DayOfWeek + 6) % 7));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            string strTitle = m_month.ToString("yyyy年M月");
            if (type == 1)
            {
                // The lunar title follows the selected date m_dt, not the shown month, so browsing
                // other months keeps the selected day's lunar text.
                strTitle += " " + CAlarm.getLunarStr(m_dt);
            }
            TextRenderer.DrawText(g, strTitle, this.Font, new Rectangle(32, 2, Width - 64, 24), Color.Black,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            for (int i = 0; i < 7; i++)
            {
                TextRenderer.DrawText(g, s_strWeek[i], this.Font, new Rectangle(i * CELL_W, 28, CELL_W, 22), Color.Gray,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            Font fontSmall = new Font(this.Font.FontFamily, 7);
            DateTime dt = getFirstCell();
            // 42 cells cover six full weeks, which is enough for any month whatever weekday it
            // starts on; days of neighbouring months are drawn in silver.
            for (int i = 0; i < 42; i++, dt = dt.AddDays(1))
            {
                Rectangle rt = new Rectangle(i % 7 * CELL_W, TOP + i / 7 * CELL_H, CELL_W, CELL_H);
                Color colorText = dt.Month == m_month.Month ? Color.Black : Color.Silver;
                // dt is always midnight, so it is compared with m_dt.Date; the outline for today
                // is drawn only when today is not also the selected day.
                if (dt == m_dt.Date)
                {
                    g.FillRectangle(new SolidBrush(Color.FromArgb(86, 147, 160)), Rectangle.Inflate(rt, -1, -1));
                    colorText = Color.White;
                }
                else if (dt == DateTime.Today)
                {
                    g.DrawRectangle(Pens.SteelBlue, rt.X + 1, rt.Y + 1, rt.Width - 3, rt.Height - 3);
                }
                if (type == 1)
                {
                    TextRenderer.DrawText(g, dt.Day.ToString(), this.Font, new Rectangle(rt.X, rt.Y, rt.Width, rt.Height / 2 + 2), colorText,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.Bottom);
                    int d = CAlarm.s_lunar.GetDayOfMonth(dt);
                    // On the first lunar day the cell shows the full getLunarStr text with "初一"
                    // removed, while the other days show getLunarDayStr.
                    string strLunar = d == 1 ? CAlarm.getLunarStr(dt).Replace("初一", string.Empty) : CAlarm.getLunarDayStr(d);
                    TextRenderer.DrawText(g, strLunar, fontSmall, new Rectangle(rt.X, rt.Y + rt.Height / 2 + 1, rt.Width, rt.Height / 2 - 1), colorText,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.Top);
                }
                else
                {
                    TextRenderer.DrawText(g, dt.Day.ToString(), this.Font, rt, colorText,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
            }
            fontSmall.Dispose();
            g.DrawRectangle(Pens.Gray, 0, 0, Width - 1, Height - 1);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Only clicks inside the six grid rows count, so the title, the week header and the
            // time row are ignored here.
            if (e.Y >= TOP && e.Y < TOP + 6 * CELL_H)
            {
                // Row times 7 plus column gives the cell index; a click at (80, 120) is row (120 -
                // 52) / 32 = 2 and column 80 / 36 = 2, so it is day 16 after the first cell.
                DateTime dt = getFirstCell().AddDays((e.Y - TOP) / CELL_H * 7 + e.X / CELL_W);
                // The previous time of day is kept, and the view moves to the clicked date's
                // month, so clicking a silver neighbouring day switches months.
                m_dt = dt + m_dt.TimeOfDay;
                m_month = new DateTime(dt.Year, dt.Month, 1);
                Invalidate();
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // A double-click inside the grid confirms with the current selection.
            if (e.Y >= TOP && e.Y < TOP + 6 * CELL_H)
            {
                callBack(EN_Type.Sure);
            }
        }
    }
}
