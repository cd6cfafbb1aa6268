/*
 * Image helpers that each draw the input into a new Bitmap, which the caller then owns. Null input
 * returns null.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace jallaza.project.jyq.Bussiness
{
    /// <summary>
    /// 图片处理
    /// </summary>
    public class CImage
    {
        /// <summary>
        /// 保留透明度，把颜色全部变成黑色
        /// </summary>
        public static Image maskBlack(Image img)
        {
            if (img == null)
            {
                return null;
            }
            // Rows for R, G and B are all zero and there is no offset, so every pixel becomes
            // black. The 1 in the alpha row keeps each pixel's original transparency.
            ColorMatrix cm = new ColorMatrix(new float[][] {
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 1, 0 },
                new float[] { 0, 0, 0, 0, 1 } });
            ImageAttributes ia = new ImageAttributes();
            ia.SetColorMatrix(cm);
            // Drawn at the same size; the input image is left unchanged and not disposed.
            Bitmap bmp = new Bitmap(img.Width, img.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.DrawImage(img, new Rectangle(0, 0, img.Width, img.Height), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, ia);
            }
            return bmp;
        }

        /// <summary>
        /// 在左边/上边留出 dx/dy 的透明空白，图片整体右移/下移
        /// </summary>
        public static Image offset(Image img, int dx, int dy)
        {
            if (img == null)
            {
                return null;
            }
            // The canvas grows by dx and dy and the image is drawn at that offset. For example,
            // 16x16 with dx=2, dy=0 gives 18x16 with the image at x 2 to 17.
            Bitmap bmp = new Bitmap(img.Width + dx, img.Height + dy);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.DrawImage(img, new Rectangle(dx, dy, img.Width, img.Height));
            }
            return bmp;
        }
    }
}
