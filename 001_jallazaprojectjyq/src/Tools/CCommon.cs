using System;
using System.Collections.Generic;

namespace jallaza.project.jyq.Tools
{
    class CCommon
    {
        /// <summary>
        /// Shared counter for CreateId; it goes from 0 to 999 and then wraps to 0.
        /// </summary>
        static int s_IdLast;
        /// <summary>
        /// Example: counter 7 gives "TEMP" + timestamp + "007". Ids made close together differ only
        /// through the counter, which repeats after 1000 calls.
        /// </summary>
        static public string CreateId()
        {
            string strId = "TEMP";
            string strTime = DateTime.Now.ToString("yyyyMMddHHmmsss");
            if (s_IdLast >= 1000)
            {
                s_IdLast = 0;
            }
            string strNum = string.Format ("{0:000}", s_IdLast++);
            strId = strId + strTime + strNum;
            return strId;
        }
        /// <summary>
        /// 是否为临时ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        static public bool isTempId(string id)
        {
            // Needs more than four characters, so "TEMP" alone counts as not temporary.
            bool bTemp = false;
            if (!string.IsNullOrEmpty(id))
            {
                if(id.Length > 4)
                {
                    if(id.Substring(0,4) == "TEMP")
                    {
                        bTemp = true;
                    }
                }
            }
            return bTemp;
        }
        /// <summary>
        /// 获取超链接
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        static public Dictionary<int,int> getHypeLink(string text)
        {
            Dictionary<int, int> dic = new Dictionary<int, int>();
            int nCount = 0;
            while (true)
            {
                int index = text.IndexOf("http://", nCount, System.StringComparison.CurrentCultureIgnoreCase);
                
                if (index == -1)
                {
                    break;
                }
                int end = text.IndexOf(" ", index, System.StringComparison.CurrentCultureIgnoreCase);
                end = end == -1 ? text.Length : end;
                dic.Add(index, end - index);
                // Searching resumes at the space after the link, so links don't overlap.
                nCount = end;
            }
            return dic;
        }
        /// <summary>
        /// 获取调用栈
        /// </summary>
        /// <returns></returns>
        static public string stackInfo()
        {
            // Begins as null; concatenation treats null as empty, so the result starts with
            // "\r\n". If the loop never runs, null is returned.
            string info = null;
            // Built inside this method, so the first frame is stackInfo itself; file names and
            // line numbers need debug symbols.
            System.Diagnostics.StackTrace frames = new System.Diagnostics.StackTrace(true);
            System.Diagnostics.StackFrame[] stackFrames = frames.GetFrames();

            for (int i = 0; i < stackFrames.Length; i++)

            {
                info = info + ("\r\n");
                info = info + (" " + "FileName=" + stackFrames[i].GetFileName());
                info = info + (" " + "fullname=" + stackFrames[i].GetMethod().DeclaringType.FullName);
                info = info + (" " + "function=" + stackFrames[i].GetMethod().Name);
                info = info + (" " + "FileLineNumber=" + stackFrames[i].GetFileLineNumber());

            }
            return info;
        }
    }
}
