/*
 * Stores one text file per key in a per-user folder under the application-data directory, and adds
 * small conversions used when saving and sending data. getPath works out the folder from
 * ModelData.appConf.userKey on every call, so changing userKey sends all later reads and writes to
 * another folder. Reading, writing and deleting share one lock so they do not interleave within
 * this process. The class also converts colours to and from #RRGGBB and builds URL-encoded form
 * bodies from an object's public fields.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using jallaza.project.jyq.Models;

namespace jallaza.project.jyq.Tools
{
    /// <summary>
    /// 本地文件存储。每个内容一个文件，放在
    /// &lt;ApplicationData&gt;/jallaza.project.jyq/&lt;userKey 或 local&gt;/&lt;key&gt;
    /// </summary>
    public class CSerialize
    {
        /// <summary>
        /// Serializes file access between threads of this process only. Other processes are not
        /// held back by it.
        /// </summary>
        static object s_lock = new object();

        // 所有用户共用的目录
        public static string getRootPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "jallaza.project.jyq");
        }

        /// <summary>
        /// 当前用户的目录，随 ModelData.appConf.userKey 变化（userKey 可以是 /bak/key/time 这样的路径）
        /// </summary>
        public static string getPath()
        {
            // appConf may still be null early in startup, in which case the shared local folder is
            // used.
            string userKey = (ModelData.appConf == null) ? null : ModelData.appConf.userKey;
            string path = getRootPath();
            if (string.IsNullOrEmpty(userKey))
            {
                path = Path.Combine(path, "local");
            }
            else
            {
                char[] invalid = Path.GetInvalidFileNameChars();
                // Empty segments are dropped, so a leading or doubled slash adds no level. Invalid
                // file-name characters become '_'. On Windows, for example, /bak/a:b/1 gives the
                // folders bak, a_b and 1.
                foreach (string part in userKey.Split('/').Where(m => m.Length > 0))
                {
                    path = Path.Combine(path, new string(part.Select(c => invalid.Contains(c) ? '_' : c).ToArray()));
                }
            }
            // Created on every call so callers can write without checking first. It does nothing
            // when the folder already exists.
            Directory.CreateDirectory(path);
            return path;
        }

        public static string readContent(string key)
        {
            lock (s_lock)
            {
                string file = Path.Combine(getPath(), key);
                // A missing file reads as an empty string, which the CSaveData readers treat as no
                // data.
                return File.Exists(file) ? File.ReadAllText(file, Encoding.UTF8) : string.Empty;
            }
        }

        public static void WriteContent(string key, string content)
        {
            lock (s_lock)
            {
                string file = Path.Combine(getPath(), key);
                // 先写临时文件再替换，写到一半不会损坏原文件
                File.WriteAllText(file + ".tmp", content ?? string.Empty, new UTF8Encoding(false));
                // File.Move throws when the target already exists, so the old file is deleted
                // before the temporary file is moved into its place.
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
                File.Move(file + ".tmp", file);
            }
        }

        public static void delFile(string key)
        {
            lock (s_lock)
            {
                string file = Path.Combine(getPath(), key);
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
        }

        // #RRGGBB
        public static string colorToString(Color color)
        {
            // Alpha is dropped. For example, Color.FromArgb(10, 200, 255) becomes #0AC8FF.
            return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }

        public static Color strToColor(string str)
        {
            try
            {
                // Text that ColorTranslator cannot parse falls back to black instead of throwing.
                return ColorTranslator.FromHtml(str);
            }
            catch
            {
                return Color.Black;
            }
        }

        /// <summary>
        /// 对象的公有字段连成表单数据 a=1&amp;b=2
        /// </summary>
        public static string connFields<T>(T obj)
        {
            StringBuilder sb = new StringBuilder();
            // Uses the static type T, not the runtime type, so fields that exist only in a
            // subclass are left out. Field order follows reflection, which does not promise any
            // particular order.
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object val = field.GetValue(obj);
                // A bool is lower-cased so it is sent as "true" rather than "True", and a null
                // value becomes an empty string. For example, fields a=1, b=true and c=null give
                // a=1&b=true&c=.
                string str = (val is bool) ? val.ToString().ToLower() : Convert.ToString(val);
                if (sb.Length > 0)
                {
                    sb.Append('&');
                }
                sb.Append(Uri.EscapeDataString(field.Name)).Append('=').Append(Uri.EscapeDataString(str ?? string.Empty));
            }
            return sb.ToString();
        }
    }
}
