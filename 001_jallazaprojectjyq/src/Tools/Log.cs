/*
 * Prints tagged messages, debug ones to standard output and errors to standard error, each only
 * when the shared static level is high enough.
 */
using System;

namespace jallaza.project.jyq.Tools
{
    /// <summary>
    /// 日志，输出到控制台
    /// </summary>
    public class Log
    {
        public const int LOGL_NONE = 0;
        public const int LOGL_ERROR = 1;
        public const int LOGL_DEBUG = 2;
        /// <summary>
        /// Defaults to errors only; setting 2 shows Debug output, and 0 silences both.
        /// </summary>
        public static int LOG_LEVENL = LOGL_ERROR;

        public static void Debug(string tag, object msg)
        {
            if (LOG_LEVENL >= LOGL_DEBUG)
            {
                Console.WriteLine("[D] " + tag + " " + msg);
            }
        }

        public static void Error(string tag, string msg)
        {
            if (LOG_LEVENL >= LOGL_ERROR)
            {
                Console.Error.WriteLine("[E] " + tag + " " + msg);
            }
        }
    }
}
