/*
 * Builds one line record for the sync upload from a local DataLine, and also converts server text
 * to local line endings. The constructor picks insert or update by whether the id is temporary and
 * maps the completed flag to IS_COMPLETED or 0. It moves the line's completion records into a
 * dictionary that is keyed by line id and shared across records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.Core
{
    /// <summary>
    /// 上传的一行，也存在 mainAlter 文件里
    /// </summary>
    public class CMainUParamContent
    {
        public int actionType;
        public string cId;
        // 新建行的临时 id
        public string clientId;
        public string classId;
        public string content;
        public string nextId;
        public int lineFeed;
        public int isCompleted;
        public bool isRemind;
        public CRetMainContentTimer remindSetting;
        public List<CUCompleteItem> completeList;

        public CMainUParamContent()
        {
        }

        public CMainUParamContent(ref DataLine line, string classId, string nextId, int lineFeed, ref Dictionary<string, List<CUCompleteItem>> dicComplete)
        {
            this.cId = line.id;
            this.actionType = CRetSyncUpContent.VALUE_ACTION_TYPE_U;
            // A temporary id is sent as an insert, with the same id copied into clientId so the
            // server's reply can pair it with the new server id.
            if (CCommon.isTempId(line.id))
            {
                this.actionType = CRetSyncUpContent.VALUE_ACTION_TYPE_I;
                this.clientId = line.id;
            }
            this.classId = classId;
            this.content = line.text;
            this.nextId = nextId;
            this.lineFeed = lineFeed;
            this.isCompleted = line.isCompleted ? CRetMainContent.IS_COMPLETED : 0;
            this.isRemind = line.remindSetting != null;
            this.remindSetting = line.remindSetting;
            // A line that already has an entry in dicComplete reuses that list, so completions
            // moved by an earlier, still-pending upload are sent again and are not taken from the
            // line a second time.
            if (dicComplete.ContainsKey(line.id))
            {
                this.completeList = dicComplete[line.id];
            }
            else if (line.completedList != null && line.completedList.Count > 0)
            {
                // 完成记录移到待上传列表，上传成功后从中删除
                this.completeList = line.completedList.ToList();
                dicComplete[line.id] = this.completeList;
                line.completedList.Clear();
            }
        }

        public static CMainUParamContent createDel(string id)
        {
            return new CMainUParamContent() { actionType = CRetSyncUpContent.VALUE_ACTION_TYPE_D, cId = id };
        }

        /// <summary>
        /// 服务器内容转为本地一行的文本：空为 ""，换行（各终端写法不同）换成本机文本框的换行
        /// </summary>
        public static string servToLocalFormat(string serverContent)
        {
            if (string.IsNullOrEmpty(serverContent))
            {
                return string.Empty;
            }
            // CRLF is reduced to LF first so it does not turn into two breaks; for example
            // "a\r\nb\nc" becomes "a\nb\nc", and both breaks then become Environment.NewLine.
            return serverContent.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
        }
    }
}
