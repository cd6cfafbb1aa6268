/*
 * Static helpers that keep a form's bottom inside the screen's working area and that lazily
 * create, place and raise a child control.
 */
using System.Drawing;
using System.Windows.Forms;

namespace jallaza.project.jyq.Bussiness
{
    /// <summary>
    /// 控件的公共操作
    /// </summary>
    public class ctlCommFun
    {
        // 窗体底部超出屏幕时上移
        public static void altHeightNotOutScreen(Form form)
        {
            if (form == null)
            {
                return;
            }
            Rectangle rt = Screen.GetWorkingArea(form);
            if (form.Bottom > rt.Bottom)
            {
                // Max keeps the top edge inside the working area, so a form taller than the area
                // is top-aligned and only its bottom overflows.
                form.Top = System.Math.Max(rt.Top, rt.Bottom - form.Height);
            }
        }

        // 在 owner 里 location 处显示 win，没有就新建
        public static void showWin<T>(Control owner, ref T win, Point location) where T : Control, new()
        {
            // win is passed by ref, so the caller's field keeps the new instance and later calls
            // reuse it.
            if (win == null)
            {
                win = new T();
                owner.Controls.Add(win);
            }
            win.Location = location;
            win.Show();
            win.BringToFront();
        }
    }
}
