/*
 * Shows a grid of numbered day cells, seven to a row, and keeps the user's picks in a sorted set
 * that getValue joins with commas. setType decides how many cells exist and clears the picks, so
 * setValue must come after setType. Otherwise numbers above the old count are dropped. A click
 * toggles one cell and repaints, and the control hides itself when the type has no cells.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using jallaza.project.jyq.Bussiness;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 重复的具体日子：类型 2 每月几号，3 农历每月初几，4 每周几（1 是周一），0、1 不用选。
    /// 值是选中的数字，逗号分隔
    /// </summary>
    public class CTimeSel : UserControl
    {
        const int COLS = 7;
        const int CELL_W = 36;
        const int CELL_H = 24;
        static readonly string[] s_strWeek = { "一", "二", "三", "四", "五", "六", "日" };
        int m_type;
        int m_count;
        SortedSet<int> m_setSel = new SortedSet<int>();

        public CTimeSel()
        {
            this.DoubleBuffered = true;
            this.Width = COLS * CELL_W;
            this.Cursor = Cursors.Hand;
            setType(0);
        }

        public void setType(int type)
        {
            m_type = type;
            m_setSel.Clear();
            // Type 2 gives 31 cells, 3 gives 30, 4 gives 7, and any other value gives 0.
            m_count = type == 2 ? 31 : (type == 3 ? 30 : (type == 4 ? 7 : 0));
            // Rows are rounded up: 31 cells need (31+6)/7 = 5 rows, so the height is 120, and 7
            // cells need one row of 24.
            this.Height = (m_count + COLS - 1) / COLS * CELL_H;
            this.Visible = m_count > 0;
            Invalidate();
        }

        public void setValue(string strValue)
        {
            m_setSel.Clear();
            // Null becomes empty. Entries that are not numbers or fall outside 1..m_count are
            // skipped, and the set drops duplicates.
            foreach (string s in (strValue ?? string.Empty).Split(','))
            {
                int v;
                if (int.TryParse(s, out v) && v > 0 && v <= m_count)
                {
                    m_setSel.Add(v);
                }
            }
            Invalidate();
        }

        public string getValue()
        {
            // The sorted set gives ascending output whatever the click order; picking 15 and then
            // 3 yields "3,15".
            return string.Join(",", m_setSel);
        }

        string getText(int v)
        {
            // Weekday values index the name table from 1, so value 1 shows the first entry and 7
            // the last.
            if (m_type == 4) return "周" + s_strWeek[v - 1];
            if (m_type == 3) return CAlarm.getLunarDayStr(v);
            return v.ToString();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Color colorSel = Color.FromArgb(86, 147, 160);
            for (int v = 1; v <= m_count; v++)
            {
                // Cell v sits in column (v-1)%7 and row (v-1)/7 with a one-pixel gap on each side;
                // value 9 lands at (37,25).
                Rectangle rt = new Rectangle((v - 1) % COLS * CELL_W + 1, (v - 1) / COLS * CELL_H + 1, CELL_W - 2, CELL_H - 2);
                bool bSel = m_setSel.Contains(v);
                e.Graphics.FillRectangle(new SolidBrush(bSel ? colorSel : Color.White), rt);
                TextRenderer.DrawText(e.Graphics, getText(v), this.Font, rt, bSel ? Color.White : Color.Black,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Inverts the cell layout: a click at (80,30) is row 1, column 2, which is value 10.
            int v = e.Y / CELL_H * COLS + e.X / CELL_W + 1;
            // The X check rejects clicks to the right of the grid, where the column would
            // otherwise spill into the next row's numbers.
            if (v >= 1 && v <= m_count && e.X < COLS * CELL_W)
            {
                // Remove returns false when the value was not picked, so one click adds it and the
                // next removes it.
                if (!m_setSel.Remove(v))
                {
                    m_setSel.Add(v);
                }
                Invalidate();
            }
        }
    }
}
