/*
 * Caches the time-axis history fetched from the server in pages of PAGE_SIZE, as JSON in one file.
 * readFromFile always returns an object. getPageFromServ either replaces the list with the newest
 * page or appends the page before the tIdLast cursor, then updates the cursor and the end flag and
 * saves. clearDataFileAndInterface resets memory and file, then asks the log form to redraw on its
 * own thread.
 */
using System;
using System.Collections.Generic;
using jallaza.project.jyq.BLL;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Tools;
using Newtonsoft.Json;

namespace jallaza.project.jyq.Models
{
    /// <summary>
    /// 时间轴（操作历史）：从服务器分页取，最新的在前，取到的保存在本地文件 timeAxis
    /// </summary>
    public class CTimeAxisData
    {
        public const int PAGE_SIZE = 20;
        private const string FILE_KEY = "timeAxis";

        public List<CTimeAxisItem> datas = new List<CTimeAxisItem>();
        public string tIdLast;/*已取到的最早一条的序号*/
        public bool bEnd;/*没有更早的记录了*/

        public static CTimeAxisData readFromFile()
        {
            CTimeAxisData ret = null;
            try
            {
                string content = CSerialize.readContent(FILE_KEY);
                if (!string.IsNullOrEmpty(content))
                {
                    ret = JsonConvert.DeserializeObject<CTimeAxisData>(content);
                }
            }
            catch (Exception e)
            {
                Log.Debug("CTimeAxisData.readFromFile", e.Message);
            }
            // An empty file or a parse error both give an empty history.
            return ret ?? new CTimeAxisData();
        }

        public void saveToFile()
        {
            CSerialize.WriteContent(FILE_KEY, JsonConvert.SerializeObject(this));
        }

        /// <summary>
        /// bNext 为 false 时取最新的一页替换已有的，为 true 时取 tIdLast 之前的一页接在后面
        /// </summary>
        public bool getPageFromServ(bool bNext)
        {
            string strParam = "pageSize=" + PAGE_SIZE;
            // Without a cursor no tIdLast is sent, so the server's first page is requested.
            if (bNext && !string.IsNullOrEmpty(tIdLast))
            {
                strParam += "&tIdLast=" + Uri.EscapeDataString(tIdLast);
            }
            CRetData<CTimeLog> ret;
            try
            {
                ret = CRetData<CTimeLog>.getData(CHttp.HttpGetToServer("timeAxis/list", strParam, 5));
            }
            catch (Exception e)
            {
                Log.Debug("CTimeAxisData.getPageFromServ", e.Message);
                // On a request error, the state and the file are left unchanged.
                return false;
            }
            if (!ret.isSucc() || ret.data == null)
            {
                return false;
            }
            List<CTimeAxisItem> page = ret.data.data ?? new List<CTimeAxisItem>();
            if (!bNext)
            {
                datas.Clear();
            }
            datas.AddRange(page);
            if (page.Count > 0)
            {
                // An empty page keeps the old cursor, so a later call asks for the same spot.
                tIdLast = ret.data.tIdLast;
            }
            // Example: 20 items back with count 45 and 40 held is not the end; a following page of
            // 5 is short, so bEnd becomes true.
            bEnd = page.Count < PAGE_SIZE || datas.Count >= ret.data.count;
            saveToFile();
            return true;
        }

        /// <summary>
        /// 服务器清空了时间轴：清掉内存、文件和界面
        /// </summary>
        public void clearDataFileAndInterface()
        {
            datas.Clear();
            tIdLast = null;
            bEnd = true;
            CSerialize.delFile(FILE_KEY);
            FormLogDateLine form = FormFactory.s_FormLogDateLine;
            if (form != null && form.IsHandleCreated)
            {
                // BeginInvoke needs the window handle, hence the check, and runs showHistory on
                // the form's thread.
                form.BeginInvoke(new Action(form.showHistory));
            }
        }
    }
}
