/*
 * Describes a category tag with id, name, order, selection and colors, plus the named color
 * palette and helpers that parse a color and give a default name.
 */
using System.Collections.Generic;
using System.Drawing;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.Models
{
    /// <summary>
    /// 分类标签
    /// </summary>
    public class ModelTag
    {
        public string id = CCommon.CreateId();
        public string text = string.Empty;
        public int order;
        public bool select;
        /// <summary>
        /// Static fields are initialized before any instance, so the palette exists here.
        /// </summary>
        public Color bgColor = s_dicColors["orange"];
        public Color foreColor = Color.White;

        // 标签可选颜色
        public static Dictionary<string, Color> s_dicColors = new Dictionary<string, Color>()
        {
            {"orange", Color.FromArgb(255, 173, 59)},
            {"red", Color.FromArgb(240, 98, 98)},
            {"pink", Color.FromArgb(242, 121, 170)},
            {"purple", Color.FromArgb(167, 124, 224)},
            {"blue", Color.FromArgb(78, 152, 232)},
            {"cyan", Color.FromArgb(46, 188, 204)},
            {"green", Color.FromArgb(82, 186, 110)},
            {"gray", Color.FromArgb(140, 140, 140)}
        };

        /// <summary>
        /// 颜色名或颜色串（CSerialize.colorToString）转为颜色
        /// </summary>
        public static Color getColorByName(string name)
        {
            // Names outside the palette, including null or empty, go to CSerialize.strToColor.
            if (!string.IsNullOrEmpty(name) && s_dicColors.ContainsKey(name))
            {
                return s_dicColors[name];
            }
            return CSerialize.strToColor(name);
        }

        /// <summary>
        /// 新建分类的默认名，不超过 maxLen 个字
        /// </summary>
        public static string getTempText(int maxLen)
        {
            string str = "新分类";
            // Example: maxLen 2 keeps the first two characters; 3 or more returns the whole
            // default name.
            return (str.Length > maxLen) ? str.Substring(0, maxLen) : str;
        }
    }
}
