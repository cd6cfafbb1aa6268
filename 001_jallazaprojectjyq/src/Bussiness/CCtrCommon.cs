/*
 * Blinks the main form's tray icon by swapping it every 500 ms between the form's own icon and a
 * blank 16x16 icon; stopping restores the normal icon.
 */
using System.Drawing;
using System.Windows.Forms;
using jallaza.project.jyq.JyqControls;

namespace jallaza.project.jyq.Bussiness
{
    /// <summary>
    /// 托盘图标闪烁：有提醒等待时图标在正常和空白之间切换
    /// </summary>
    public class CCtrCommon
    {
        /// <summary>
        /// Created once on the first start and reused, so repeated starts do not add more Tick
        /// handlers.
        /// </summary>
        private static Timer s_timerAni;
        private static bool s_bShowIcon = true;
        private static Icon s_iconBlank;

        public static void startIconAni()
        {
            if (s_timerAni == null)
            {
                s_timerAni = new Timer();
                s_timerAni.Interval = 500;
                s_timerAni.Tick += (sender, e) =>
                {
                    s_bShowIcon = !s_bShowIcon;
                    setIcon(s_bShowIcon);
                };
            }
            s_timerAni.Start();
        }

        public static void stopIconAni()
        {
            if (s_timerAni != null)
            {
                s_timerAni.Stop();
            }
            // Reset so the next blink cycle begins from the shown state.
            s_bShowIcon = true;
            setIcon(true);
        }

        private static void setIcon(bool bShow)
        {
            MainForm form = FormFactory.getMainForm();
            if (form == null || form.notifyIcon == null)
            {
                // With no main form or tray icon, the change is skipped silently.
                return;
            }
            if (s_iconBlank == null)
            {
                // The blank icon is built once from an empty bitmap and cached for every later
                // swap.
                s_iconBlank = Icon.FromHandle(new Bitmap(16, 16).GetHicon());
            }
            form.notifyIcon.Icon = bShow ? form.Icon : s_iconBlank;
        }
    }
}
