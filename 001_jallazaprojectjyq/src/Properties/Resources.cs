/*
 * Exposes skin images as properties in pairs: a 400x800 background filled with grey and a 77x52
 * bordered thumbnail. Each property goes through Resource1.get, so reading the same property twice
 * returns the same cached bitmap.
 */
using System.Drawing;
using jallaza.project.jyq.Resources;

namespace jallaza.project.jyq.Properties
{
    /// <summary>
    /// 皮肤图片：背景图（*_bg）和 77x52 的缩略图。素材不在此处，都是缓存的占位图。
    /// </summary>
    public static class Resources
    {
        private static Bitmap bg(string name)
        {
            // Backgrounds are filled with RGB(150,150,150) and get no border, because a fill
            // colour is passed.
            return Resource1.get(name, 400, 800, Color.FromArgb(150, 150, 150));
        }
        private static Bitmap icon(string name)
        {
            // Thumbnails pass no fill, so they get only the white border that Resource1.get draws
            // on a transparent canvas.
            return Resource1.get(name, 77, 52);
        }

        public static Bitmap pinkrose_bg { get { return bg("pinkrose_bg"); } }
        public static Bitmap pinkrose { get { return icon("pinkrose"); } }
        public static Bitmap pinkrose2_bg { get { return bg("pinkrose2_bg"); } }
        public static Bitmap pinkrose2 { get { return icon("pinkrose2"); } }
        public static Bitmap orangerose_bg { get { return bg("orangerose_bg"); } }
        public static Bitmap orangerose { get { return icon("orangerose"); } }
        public static Bitmap cyanrose_bg { get { return bg("cyanrose_bg"); } }
        public static Bitmap cyanrose { get { return icon("cyanrose"); } }
        public static Bitmap bulefolwers_bg { get { return bg("bulefolwers_bg"); } }
        public static Bitmap blueflower { get { return icon("blueflower"); } }
        public static Bitmap purplerose_bg { get { return bg("purplerose_bg"); } }
        public static Bitmap purplerose { get { return icon("purplerose"); } }
    }
}
