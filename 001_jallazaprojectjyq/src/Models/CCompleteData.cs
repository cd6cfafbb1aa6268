/*
 * Keeps the completed list as pages of up to PAGE_SIZE items, each page in its own file, plus one
 * file with the highest page index and one buffer file of new completions. addNew appends to the
 * buffer under a static lock. combinServ, called on a page object, moves the buffer into that page
 * newest first and rolls to a new page when the total would pass PAGE_SIZE. combinServ deletes the
 * buffer, so the merged page stays only in memory until setDataToFile writes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.Models
{
    /// <summary>
    /// 已完成列表的一页，按页存文件 completeData_{index}，index 越大越新。
    /// 新完成的先存在 completeNew，combinServ 时并入最后一页
    /// </summary>
    public class CCompleteData
    {
        public const int PAGE_SIZE = 100;
        const string KEY_PAGE = "completeData_";
        const string KEY_NEW = "completeNew";
        const string KEY_LAST = "completeLast";

        public int index;
        public List<CCompleteItem> datas = new List<CCompleteItem>();

        static object s_lock = new object();

        public static CCompleteData getSubDataFromFile(int index)
        {
            CCompleteData ret = new CCompleteData() { index = index };
            // A negative index gives an empty page without reading any file.
            if (index >= 0)
            {
                ret.datas = CSaveData<List<CCompleteItem>>.getDataOnly(CSerialize.readContent(KEY_PAGE + index));
            }
            return ret;
        }

        static int getLastIndex()
        {
            int nLast;
            // If the file is missing or unparsable, nLast stays 0, so paging starts at page 0.
            int.TryParse(CSerialize.readContent(KEY_LAST), out nLast);
            return nLast;
        }

        public static CCompleteData getLastDataFromFile()
        {
            return getSubDataFromFile(getLastIndex());
        }

        // 记录一条新完成的
        public static void addNew(CCompleteItem item)
        {
            lock (s_lock)
            {
                List<CCompleteItem> list = CSaveData<List<CCompleteItem>>.getDataOnly(CSerialize.readContent(KEY_NEW));
                list.Add(item);
                CSerialize.WriteContent(KEY_NEW, CSaveData<List<CCompleteItem>>.stringifyOnly(list));
            }
        }

        /// <summary>
        /// 把新完成的并入本页（新的在前），本页满了另起一页。有变化返回 true
        /// </summary>
        public bool combinServ()
        {
            lock (s_lock)
            {
                List<CCompleteItem> list = CSaveData<List<CCompleteItem>>.getDataOnly(CSerialize.readContent(KEY_NEW));
                if (list.Count() == 0)
                {
                    return false;
                }
                // addNew appends oldest first; reversing puts the newest first, the order pages
                // are kept in.
                list.Reverse();
                // Example: 95 stored plus 10 new is 105, so the 95 are saved, index goes up and
                // the new page holds just the 10. An empty page takes the whole buffer, even past
                // PAGE_SIZE.
                if (datas.Count() + list.Count() > PAGE_SIZE && datas.Count() > 0)
                {
                    setDataToFile();
                    index++;
                    datas = new List<CCompleteItem>();
                }
                datas.InsertRange(0, list);
                CSerialize.delFile(KEY_NEW);
                return true;
            }
        }

        public void setDataToFile()
        {
            CSerialize.WriteContent(KEY_PAGE + index, CSaveData<List<CCompleteItem>>.stringifyOnly(datas));
            // Only raises the last index, so saving an older page never moves it back.
            if (index > getLastIndex())
            {
                CSerialize.WriteContent(KEY_LAST, index.ToString());
            }
        }
    }

    /// <summary>
    /// 已完成列表的一项
    /// </summary>
    public class CCompleteItem
    {
        public string id;
        public string classId;
        public string text;
        public string completeTime;

        /// <summary>
        /// Builds a completed display line; the completion time goes into strTimer after a fixed
        /// prefix.
        /// </summary>
        public DataLine toDataLine()
        {
            return new DataLine()
            {
                id = id,
                text = text,
                isCompleted = true,
                strTimer = "完成于 " + completeTime
            };
        }
    }
}
