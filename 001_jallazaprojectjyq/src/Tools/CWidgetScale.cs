/*
 * Scales pixel sizes laid out for 96 DPI to the screen's horizontal DPI. The factor is read once,
 * when the class is first used. The getScale overloads apply that factor to numbers, paddings,
 * points and sizes. scaleWidget walks a control tree to resize controls and move their children.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace jallaza.project.jyq.Tools
{
    /// <summary>
    /// 按屏幕 DPI 缩放界面尺寸。缩放比例为屏幕 DPI 与 96 之比，首次使用时取一次。
    /// </summary>
    public class CWidgetScale
    {
        /// <summary>
        /// Example: a 144 DPI screen gives 1.5, so a value of 20 becomes 30. DPI changes after this
        /// point are not picked up.
        /// </summary>
        private static double s_scale = getScreenDpi() / 96.0;

        private static float getScreenDpi()
        {
            // A Graphics made for window handle zero (the desktop) reports the screen's DPI.
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                return g.DpiX;
            }
        }

        public static int getScale(int nVal)
        {
            // The cast truncates toward zero. For example, 15 at scale 1.25 gives 18.75, which
            // becomes 18.
            return (int)(nVal * s_scale);
        }
        public static Padding getScale(Padding pad)
        {
            return new Padding(getScale(pad.Left), getScale(pad.Top), getScale(pad.Right), getScale(pad.Bottom));
        }
        public static Point getScale(Point pt)
        {
            return new Point(getScale(pt.X), getScale(pt.Y));
        }
        public static Size getScaleSize(Size size)
        {
            return new Size(getScale(size.Width), getScale(size.Height));
        }

        public static void scaleWidget(Control ctr)
        {
            scaleWidget(ctr, true, 0);
        }
        /// <summary>
        /// 缩放控件；bSelf 为 false 时不改变控件自身的大小，nDepth 为向下缩放子控件的层数
        /// </summary>
        public static void scaleWidget(Control ctr, bool bSelf, int nDepth)
        {
            // At exactly 96 DPI the factor is 1.0, so nothing changes and the tree is not walked.
            if (s_scale == 1.0)
            {
                return;
            }
            if (bSelf)
            {
                // Only the size is scaled here. A child's location is scaled by its parent's loop
                // below, so the control passed at the top keeps its own location.
                ctr.Size = getScaleSize(ctr.Size);
            }
            if (nDepth > 0)
            {
                foreach (Control child in ctr.Controls)
                {
                    child.Location = getScale(child.Location);
                    // Each level down uses up one unit of nDepth. The short overload passes 0, so
                    // it only scales the control's own size.
                    scaleWidget(child, true, nDepth - 1);
                }
            }
        }

        /// <summary>
        /// 升级窗口的位置：主窗体的左上角
        /// </summary>
        public static Point getPosUpdate()
        {
            Form form = JyqControls.FormFactory.getMainForm();
            // Point.Empty, which is (0,0), is returned when there is no main form yet.
            return form == null ? Point.Empty : form.Location;
        }
        public static double getScreenScale()
        {
            return s_scale;
        }
    }
}
