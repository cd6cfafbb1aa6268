/*
 * Supplies each icon the program uses as a named bitmap that is generated on first request and
 * cached in a shared dictionary. Later reads of the same name return the identical object, so
 * images can be compared by reference. Each property only passes a name, a size and sometimes a
 * fill colour to get. get either fills the whole image with that colour or draws a white border on
 * a transparent 32-bit ARGB canvas. The lock makes sure a name is created once even when several
 * threads ask for it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace jallaza.project.jyq.Resources
{
    /// <summary>
    /// 程序用到的图标。图片素材不在此处，每个名字对应一张占位图（透明底加一个边框），
    /// 第一次读取时生成并缓存，所以同名的两次读取是同一个对象，可以用 Equals 比较。
    /// </summary>
    public static class Resource1
    {
        /// <summary>
        /// Cache keyed by image name. Entries are never removed, so each bitmap lives for the whole
        /// process and should not be disposed by callers who share it.
        /// </summary>
        private static Dictionary<string, Bitmap> s_dicImg = new Dictionary<string, Bitmap>();

        /// <summary>
        /// 占位图：透明底加一个边框，fill 不为空时整张填充该颜色
        /// </summary>
        internal static Bitmap get(string name, int w, int h, Color? fill = null)
        {
            // Locking the dictionary keeps the lookup and the insert together. Without the lock,
            // two threads could each create a bitmap for the same name, or write to the Dictionary
            // at the same time.
            lock (s_dicImg)
            {
                Bitmap bmp;
                // Width, height and fill only matter the first time a name is seen. A later call
                // with the same name but another size returns the original bitmap unchanged.
                if (!s_dicImg.TryGetValue(name, out bmp))
                {
                    // A new Format32bppArgb bitmap starts fully transparent, which is why unfilled
                    // images show only their border.
                    bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb);
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        if (fill != null)
                        {
                            g.Clear(fill.Value);
                        }
                        else
                        {
                            // The rectangle starts at (1,1) and spans w-3 by h-3, so its far edges
                            // land at w-2 and h-2 and a one-pixel margin stays clear on every
                            // side. For a 20x20 icon the border runs from pixel 1 to pixel 18.
                            g.DrawRectangle(Pens.White, 1, 1, w - 3, h - 3);
                        }
                    }
                    s_dicImg[name] = bmp;
                }
                return bmp;
            }
        }

        /// <summary>
        /// Sizes differ by group: editor icons are 14 or 16, tag and tool icons are 20, message
        /// arrows and platform marks are 12, and login marks are 16 or 24.
        /// </summary>
        public static Bitmap editor_pin { get { return get("editor_pin", 14, 14); } }
        public static Bitmap editor_setTime { get { return get("editor_setTime", 16, 16); } }
        public static Bitmap editor_msg { get { return get("editor_msg", 16, 16); } }
        public static Bitmap tag_add { get { return get("tag_add", 20, 20); } }
        public static Bitmap tag_logTime { get { return get("tag_logTime", 20, 20); } }
        /// <summary>
        /// The only filled icon in this list: a 42x2 strip of black at alpha 60, which is
        /// translucent, instead of a bordered box.
        /// </summary>
        public static Bitmap tag_edge { get { return get("tag_edge", 42, 2, Color.FromArgb(60, 0, 0, 0)); } }
        public static Bitmap msg_left { get { return get("msg_left", 12, 12); } }
        public static Bitmap msg_right { get { return get("msg_right", 12, 12); } }
        public static Bitmap msg_left_disable { get { return get("msg_left_disable", 12, 12); } }
        public static Bitmap msg_right_disable { get { return get("msg_right_disable", 12, 12); } }
        public static Bitmap login_userName { get { return get("login_userName", 16, 16); } }
        public static Bitmap login_pwd { get { return get("login_pwd", 16, 16); } }
        public static Bitmap login_qq { get { return get("login_qq", 24, 24); } }
        public static Bitmap login_wx { get { return get("login_wx", 24, 24); } }
        public static Bitmap login_notLogin { get { return get("login_notLogin", 24, 24); } }
        public static Bitmap tools_more { get { return get("tools_more", 20, 20); } }
        public static Bitmap tools_close { get { return get("tools_close", 20, 20); } }
        public static Bitmap tools_unlock { get { return get("tools_unlock", 20, 20); } }
        public static Bitmap Tools_lock { get { return get("Tools_lock", 20, 20); } }
        public static Bitmap tools_login { get { return get("tools_login", 20, 20); } }
        public static Bitmap tools_search { get { return get("tools_search", 20, 20); } }
        public static Bitmap tools_setting { get { return get("tools_setting", 20, 20); } }
        public static Bitmap tools_synicForce { get { return get("tools_synicForce", 20, 20); } }
        public static Bitmap tools_help { get { return get("tools_help", 20, 20); } }
        public static Bitmap tools_skin { get { return get("tools_skin", 20, 20); } }
        public static Bitmap tools_toggle { get { return get("tools_toggle", 20, 20); } }
        public static Bitmap tools_toggle_close { get { return get("tools_toggle_close", 20, 20); } }
        public static Bitmap tools_cloud { get { return get("tools_cloud", 20, 20); } }
        public static Bitmap tools_cloud_notConn { get { return get("tools_cloud_notConn", 20, 20); } }
        public static Bitmap tools_cloud_upload1 { get { return get("tools_cloud_upload1", 20, 20); } }
        public static Bitmap tools_cloud_download1 { get { return get("tools_cloud_download1", 20, 20); } }
        public static Bitmap tools_cloud_success { get { return get("tools_cloud_success", 20, 20); } }
        public static Bitmap tools_cloud_fail { get { return get("tools_cloud_fail", 20, 20); } }
        public static Bitmap plateform_pc { get { return get("plateform_pc", 12, 12); } }
        public static Bitmap plateform_ios { get { return get("plateform_ios", 12, 12); } }
        public static Bitmap plateform_android { get { return get("plateform_android", 12, 12); } }
        public static Bitmap plateform_web { get { return get("plateform_web", 12, 12); } }
        public static Bitmap plateform_wap { get { return get("plateform_wap", 12, 12); } }
        public static Bitmap plateform_mac { get { return get("plateform_mac", 12, 12); } }
        public static Bitmap plateform_pad { get { return get("plateform_pad", 12, 12); } }
    }
}
