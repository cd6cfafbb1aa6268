/*
 * Draws a toolbar button icon centered and scaled, with an optional tint, a gray disabled look and
 * a skin-colored background on hover. It also animates a cloud sync icon: a 30 ms timer moves an
 * overlay's offset through a range, and each paint composes a fresh bitmap with combinIcon.
 * Setting BackgroundImage during an animation lets it run 30 more ticks. Then a one-second timer
 * shows the success or fail icon before the button returns to its plain image. m_imgShow is what
 * gets painted, while m_bgImg keeps the untinted source for tinting, hover and disabled drawing.
 */
using jallaza.project.jyq.Models;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using jallaza.project.jyq.Tools;
using System.Drawing.Drawing2D; 

namespace jallaza.project.jyq.JyqControls
{
    public class CToolBarItem : UserControl
    {
        /// <summary>
        /// Range of the overlay's vertical offset; the offset cycles from m_offsetBottom up to
        /// m_offsetTop - 1.
        /// </summary>
        int m_offsetBottom = -5;
        int m_offsetTop = 8;
        Image m_bgImg;
        /// <summary>
        /// Icon shown after an animation ends; altIconColor replaces it with a tinted copy and
        /// resetIcon restores it.
        /// </summary>
        Image m_bgSuccImg = Resources.Resource1.tools_cloud_success;
        Color m_colorIcon = Color.White;
        /// <summary>
        /// Non-null while an animation runs. setAnimation starts only when it is null, and
        /// cbTimerAni clears it when the animation ends.
        /// </summary>
        Image m_imgAnimation;
        bool m_directUp;
        /// <summary>
        /// Set while the upload/download animation runs or its success icon shows. Only cbTimerSucc
        /// clears it, so setUpDownLoad is ignored until then.
        /// </summary>
        bool m_bUpdownLoad = false;
        bool m_hove;
        bool m_disableStyle;
        bool m_stopAnim; // 暂停动画的标准 
        int m_nCountAfterStop; // 数数 看看动画是否已经执行了 
        System.Windows.Forms.Timer m_timerAni;
        int m_offset;
        System.Windows.Forms.Timer m_timerHideSucc;
        bool m_showSuccIcon = false;

        public CToolBarItem()
        {
            this.SetStyle(ControlStyles.UserPaint |
                         ControlStyles.ResizeRedraw |
                         ControlStyles.SupportsTransparentBackColor |
                         ControlStyles.AllPaintingInWmPaint |
                         ControlStyles.OptimizedDoubleBuffer, true);
            Cursor = Cursors.Hand;
        }
        /// <summary>
        /// The getter returns the image shown: the animation image while one runs, else the image
        /// last set, untinted, or a blank one before any is set, so callers can compare it.
        /// OnPaint draws m_imgShow, which the base class does not hold, so it paints no image
        /// itself. Setting a new image also asks any running animation to finish.
        /// </summary>
        static readonly Image s_imgNone = new Bitmap(1, 1);
        Image m_imgShow;
        public override Image BackgroundImage
        {
            get
            {
                return m_imgAnimation ?? m_bgImg ?? s_imgNone;
            }
            set
            {
                m_imgShow = value;
                Invalidate();
                // m_bgImg is set before tinting because altIconColor reads it. A non-white tint is
                // reapplied, which replaces m_imgShow with a tinted copy.
                m_bgImg = value;
                if (m_colorIcon != Color.White)
                {
                    altIconColor(m_colorIcon);
                }
                // Starts the countdown in cbTimerAni. With no animation running nothing happens,
                // and a later initTimer clears the flag again.
                m_stopAnim = true;
                m_nCountAfterStop = 0; //30 次后关闭动画 
            }
        }
        public void resetIcon()
        {
            // Drops the tint: the plain image shows again, and white and the untinted success icon
            // are restored, so a later image is not tinted.
            m_imgShow = m_bgImg;
            Invalidate();
            m_colorIcon = Color.White;
            m_bgSuccImg = Resources.Resource1.tools_cloud_success;
        }
        public void altIconColor(Color color)
        {
            m_colorIcon = color;
            m_imgShow = altIconColor(color, m_bgImg);
            Invalidate();
            m_bgSuccImg = altIconColor(color, Resources.Resource1.tools_cloud_success);
        }
        public static Bitmap altIconColor(Color color, Image bgImg)
        {
            unsafe
            {
                // Returns null for a null image; otherwise the caller gets a new copy.
                Bitmap result = bgImg == null ? null : new Bitmap(bgImg);
                if (bgImg == null)
                {
                    return result;
                }
                System.Drawing.Imaging.BitmapData bmpData = result.LockBits(new Rectangle(0, 0, result.Width, result.Height)
                        , System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                // The pixels are walked as one run of ints. At 32 bits per pixel each row is
                // exactly Width ints, so there is no row padding to skip.
                int* p1 = (int*)bmpData.Scan0;
                for (int y = 0; y < result.Height; y++)
                {
                    for (int x = 0; x < result.Width; x++)
                    {
                        // Any non-zero pixel keeps its alpha byte and takes the color's RGB:
                        // 0x80FF0000 tinted with 0xFF00FF00 becomes 0x8000FF00. Pixels that are
                        // all zero stay transparent.
                        if (*p1 != 0)
                         *p1 = ((*p1) & unchecked((int)0xff000000)) | 0x00ffffff & (color.ToArgb() & 0x00ffffff);  // 转换为 透明数据  相加 
                        p1++;
                    }
                }
                result.UnlockBits(bmpData);
                return result;
            }
        }
        public static Bitmap combinIcon(Image bgImg,Image addImg,int offset)
        {
            unsafe
            {
                Bitmap result = new Bitmap(bgImg);
                if (bgImg == null)
                {
                    return result;
                }
                System.Drawing.Imaging.BitmapData bmpData = result.LockBits(new Rectangle(0, 0, result.Width, result.Height)
                        , System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                var bmpAdd = new Bitmap(addImg);
                // The overlay is locked with the background's width and height and its rows are
                // indexed with result.Width, so it must be at least as large as the background.
                System.Drawing.Imaging.BitmapData bmpDataAdd = bmpAdd.LockBits(new Rectangle(0, 0, result.Width, result.Height)
                       , System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                int* p1 = (int*)bmpData.Scan0;
                int* pAdd = (int*)bmpDataAdd.Scan0;
                // A positive offset shifts rows up and a negative one shifts them down, and
                // columns move right by 1. With offset 3 and a 20-row overlay, rows 3..19 land on
                // 0..16; with offset -5, rows 0..14 land on 5..19.
                int i = offset > 0 ? offset : 0;
                for (; i < (offset > 0 ? addImg.Height : addImg.Height + offset); i++)
                {
                    for (int j = 0; j < addImg.Width - 1; j++)
                    {
                        // Only overlay pixels that are exactly 0 are copied. The overlay's fully
                        // transparent pixels therefore cut transparent holes into the background,
                        // and its other pixels are not drawn.
                        if (pAdd[i * result.Width + j] == 0)
                        {
                            p1[(i - offset) * result.Width + j + 1] = pAdd[i * result.Width + j];
                        }
                    }
                }
                result.UnlockBits(bmpData);
                bmpAdd.UnlockBits(bmpDataAdd);
                bmpAdd.Dispose();
                return result;
            }
        }
        public static Bitmap combinIcon(Image bgImg, Image addImg,int offsetTop,int offsetLeft)
        {
            unsafe
            {
                Bitmap result = new Bitmap(bgImg);
                if (bgImg == null)
                {
                    return result;
                }
                System.Drawing.Imaging.BitmapData bmpData = result.LockBits(new Rectangle(0, 0, result.Width, result.Height)
                        , System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                var bmpAdd = new Bitmap(addImg);
                System.Drawing.Imaging.BitmapData bmpDataAdd = bmpAdd.LockBits(new Rectangle(0, 0, result.Width, result.Height)
                       , System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                int* p1 = (int*)bmpData.Scan0;
                int* pAdd = (int*)bmpDataAdd.Scan0;
                int i = offsetTop > 0 ? offsetTop : 0;
                for (; i < (offsetTop > 0 ? addImg.Height : addImg.Height + offsetTop); i++)
                {
                    // Columns shift like rows, plus one: offsetLeft 2 maps columns 2..w-1 to
                    // 1..w-2, and offsetLeft -2 maps columns 0..w-4 to 3..w-1.
                    int j = offsetLeft > 0 ? offsetLeft : 0;
                    for (; j < (offsetLeft > 0 ? addImg.Width : addImg.Width + offsetLeft - 1); j++)
                    {
                        if (pAdd[i * result.Width + j] == 0)
                        {
                            p1[(i - offsetTop) * result.Width + j - offsetLeft + 1] = pAdd[i * result.Width + j];
                        }
                    }
                }
                result.UnlockBits(bmpData);
                bmpAdd.UnlockBits(bmpDataAdd);
                bmpAdd.Dispose();
                return result;
            }
        }
        // 设置图标动画 
        public void setAnimation(Image addImg, int offsetBottom = -5, int offsetTop = 8, bool directUp = true)
        {
            // A running animation is neither restarted nor changed. The offset starts at the
            // bottom when moving up and at the top when moving down.
            if (m_imgAnimation == null)
            {
                m_imgAnimation = addImg;
                m_offsetTop = offsetTop;
                m_offsetBottom = offsetBottom;
                m_offset = directUp ? offsetBottom : offsetTop;
                m_directUp = directUp;
                initTimer();
            }
        }
        public void setUpDownLoad()
        {
            if (m_bUpdownLoad == false)
            {
                m_bUpdownLoad = true;
                m_imgAnimation = Resources.Resource1.tools_cloud_upload1;
                // Cloud with two arrows; the offset cycles over 0..16.
                m_offsetTop = 17;
                m_offsetBottom = 0;
                m_offset = m_offsetBottom;
                m_directUp = true;
                initTimer();
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighQuality;
            Image imgBg = m_imgShow;
            if (m_imgShow != null)
            {
                if (m_disableStyle)
                {
                    Color color = Color.FromArgb(217, 217, 217);
                    // The disabled style grays the untinted image, overriding any tint.
                    imgBg = altIconColor(color, m_bgImg);
                }
                else
                {
                    if (m_hove)
                    {
                        if (ModelData.setting != null)
                        {
                            if (!string.IsNullOrEmpty(ModelData.setting.skinProperty) && ModelData.setting.skinProperty.Length > 1)
                            {
                                if(FormSkin.listColorSolid.ContainsKey(ModelData.setting.skinProperty))
                                    g.Clear(FormSkin.listColorSolid[ModelData.setting.skinProperty].colorWinBack); // 修改surface域的颜色会导致 
                                else if(FormSkin.dicSkinImag.ContainsKey(ModelData.setting.skinProperty))
                                    g.Clear(FormSkin.dicSkinImag[ModelData.setting.skinProperty].colorWinBack); // 修改surface域的颜色会导致 
                            }
                        }
                        imgBg = m_bgImg;
                    }
                }

                if (m_imgAnimation != null)
                {
                    if(m_bUpdownLoad)
                    {
                        // The two arrows move against each other: at m_offset 0 the upload arrow
                        // gets top offset -5 and the download arrow 17; at m_offset 10 they get 5
                        // and 7.
                        Image imgUp = combinIcon(Resources.Resource1.tools_cloud, Resources.Resource1.tools_cloud_upload1, m_offset - 5, 2);
                        imgBg = combinIcon(imgUp, Resources.Resource1.tools_cloud_download1, 17 - m_offset, -2);
                        imgUp.Dispose();
                    }
                    else
                    {
                        imgBg = combinIcon(Resources.Resource1.tools_cloud, m_imgAnimation, m_offset);
                    }
                }
                else
                {
                    if (m_showSuccIcon)
                    {
                        // After an animation, the server connection state chooses between the
                        // success and fail icons, shown for about a second.
                        imgBg = ModelData.appConf.isConnServ() ? m_bgSuccImg : Resources.Resource1.tools_cloud_fail;
                    }
                }
                // The image is scaled with CWidgetScale and centered, and the source rectangle is
                // the full image.
                Size sizeRect = CWidgetScale.getScaleSize(imgBg.Size);
                PointF pointImag = new PointF((this.Width - sizeRect.Width)/ 2, (this.Height - sizeRect.Height) / 2);
                g.DrawImage(imgBg, new RectangleF(pointImag, sizeRect), 
                        new RectangleF(Point.Empty, imgBg.Size), GraphicsUnit.Pixel);
                if (m_imgAnimation != null)
                {
                    // Only the per-frame composite is disposed; the other cases draw stored images
                    // that are used again.
                    imgBg.Dispose();
                }
            }
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            m_hove = true;
            Invalidate();
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            m_hove = false;
            Invalidate();
        }
        public void setDisableStyle(bool disableStyle)
        {
            // No repaint is requested here, so the change shows on the next paint.
            m_disableStyle = disableStyle;
        }
        #region 动画功能 
        void initTimer()
        {
            if (m_timerAni == null)
            {
                m_timerAni = new System.Windows.Forms.Timer();
                m_timerAni.Interval = 30;
                m_timerAni.Tick += cbTimerAni;
            }
            m_stopAnim = false;
            m_timerAni.Start();
        }
        void cbTimerAni(object sender, EventArgs arg)
        {
            // 循环减法 得到 min max min 
            m_offset = ((m_offset - m_offsetBottom) + (m_directUp? 1: -1) + (m_offsetTop - m_offsetBottom)) % (m_offsetTop - m_offsetBottom) + m_offsetBottom;
            Invalidate();
            if(m_stopAnim)
            {
                m_nCountAfterStop++;
                // At 30 ms per tick, the animation ends about 30 ticks after an image is set, and
                // the success icon takes over.
                if(m_nCountAfterStop >= 30)
                {
                    m_imgAnimation = null;
                    initTimerShowSucc();
                    m_nCountAfterStop = 0;
                    m_timerAni.Stop();
                }
            }
        }
        void initTimerShowSucc()
        {
            if (m_timerHideSucc == null)
            {
                m_timerHideSucc = new System.Windows.Forms.Timer();
                m_timerHideSucc.Interval = 1000;
                m_timerHideSucc.Tick += cbTimerSucc;
            }
            // Stopping before starting restarts the one-second interval when the success icon is
            // already showing.
            m_timerHideSucc.Stop();
            m_showSuccIcon = true;
            m_imgAnimation = null;
            m_timerHideSucc.Start();
        }
        void cbTimerSucc(object sender, EventArgs arg)
        {
            m_showSuccIcon = false;
            m_timerHideSucc.Stop();
            Invalidate();
            // Clearing the flag lets setUpDownLoad start the next upload animation.
            m_bUpdownLoad = false;
        }
        #endregion
    }
}
