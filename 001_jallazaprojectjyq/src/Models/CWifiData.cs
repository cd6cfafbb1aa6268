/*
 * Keeps the account's WiFi list in a file and keeps reminder lines consistent with it. upload
 * posts one change on a background thread for logged-in users and calls modelMain.update on
 * success; uploadTmp does the same for items still holding temporary ids. forLines visits every
 * line of every tag whose active WiFi reminder references a matching id. It applies a change,
 * refreshes the reminder text and can queue the line for upload. The delete, rename and id-replace
 * handlers are built on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using jallaza.project.jyq.Core;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.Models
{
    /// <summary>
    /// 账号的 WiFi 列表，存文件 wifiData
    /// </summary>
    public class CWifiData
    {
        const string KEY_FILE = "wifiData";
        public List<CWifiItem> data = new List<CWifiItem>();

        public static CWifiData readFromFile()
        {
            CWifiData ret = new CWifiData();
            ret.data = CSaveData<List<CWifiItem>>.getDataOnly(CSerialize.readContent(KEY_FILE));
            return ret;
        }

        public void saveToFile()
        {
            CSerialize.WriteContent(KEY_FILE, CSaveData<List<CWifiItem>>.stringifyOnly(data));
        }

        public void add(CWifiItem item)
        {
            data.Add(item);
        }

        /// <summary>
        /// 后台上传一个 WiFi 的变更（CRetSyncUserWifiOne.ACTION_*），成功后下载同步，新加的由此换成服务器 id
        /// </summary>
        public static void upload(CWifiItem item, int actionType)
        {
            // Guests and an unloaded config send nothing; added items keep their temporary ids
            // until uploadTmp runs.
            if (ModelData.appConf == null || !ModelData.appConf.isLogin())
            {
                return;
            }
            // The parameters are built before the thread starts, so later edits to item are not
            // sent; a null name or alias is sent as empty.
            string param = "actionType=" + actionType + "&wifiId=" + Uri.EscapeDataString(item.wifiId)
                + "&name=" + Uri.EscapeDataString(item.name ?? string.Empty) + "&alias=" + Uri.EscapeDataString(item.alias ?? string.Empty);
            Thread thread = new Thread(() =>
            {
                try
                {
                    if (CRetData<object>.getData(CHttp.HttpPostToServer("user/wifi", param)).isSucc())
                    {
                        ModelData.modelMain.update();
                    }
                }
                catch (Exception e)
                {
                    Log.Debug("CWifiData.upload", e.Message);
                }
            });
            // A background thread does not keep the process alive on exit.
            thread.IsBackground = true;
            thread.Start();
        }

        // 上传还是临时 id 的（添加时没有上传成功的）
        public void uploadTmp()
        {
            // ToList copies the matches first so that changes to data while uploads start cannot
            // break the loop.
            foreach (CWifiItem item in data.Where(m => CCommon.isTempId(m.wifiId)).ToList())
            {
                upload(item, CRetSyncUserWifiOne.ACTION_I);
            }
        }

        // 对每一条用到其中某个 WiFi 的提醒调用 fun，返回改动过的行
        List<DataLine> forLines(Func<string, bool> match, Action<DataLine, List<string>> fun, bool bUpload)
        {
            List<DataLine> ret = new List<DataLine>();
            if (ModelData.modelMain == null)
            {
                return ret;
            }
            foreach (ModelTagAndData tag in ModelData.modelMain.data)
            {
                foreach (DataLine line in tag.data.listLines)
                {
                    // Skips lines with no reminder, a reminder marked for deletion, or a reminder
                    // without WiFi ids.
                    if (line.remindSetting == null || line.remindSetting.actionType == (int)CHttp.eActionType.delete || string.IsNullOrEmpty(line.remindSetting.connectWifiIds))
                    {
                        continue;
                    }
                    // The split list is passed to fun, which may edit it before it is joined back.
                    List<string> ids = line.remindSetting.connectWifiIds.Split(CChar.COMMA).ToList();
                    if (ids.Any(match))
                    {
                        fun(line, ids);
                        line.initRemindStr();
                        ret.Add(line);
                        if (bUpload)
                        {
                            ModelData.modelMain.addAlterContent(line.id);
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// WiFi 删除后从各行的提醒里去掉，没有 WiFi 了就清除提醒
        /// </summary>
        public void updateMainEditorWhenDelWifi(string wifiId, bool bUpload)
        {
            // Example: ids a,b with a deleted become b; deleting b from b leaves an empty string,
            // and the reminder is then marked for deletion.
            forLines(m => m == wifiId, (line, ids) =>
            {
                ids.Remove(wifiId);
                line.remindSetting.connectWifiIds = string.Join(CChar.COMMA.ToString(), ids);
                if (ids.Count() == 0)
                {
                    line.setRemindSetting((CRetMainContentTimer)null);
                }
            }, bUpload);
        }

        /// <summary>
        /// WiFi 改名后更新各行的提醒文字
        /// </summary>
        public void updateMainEditorWhenAltWifi(List<string> wifiIds, bool bUpload)
        {
            // The action does nothing; the match alone makes forLines rebuild the text, which
            // picks up the new alias or name.
            forLines(m => wifiIds.Contains(m), (line, ids) => { }, bUpload);
        }

        /// <summary>
        /// 临时 id 换成服务器 id
        /// </summary>
        public void replaceId(string oldId, string newId)
        {
            forLines(m => m == oldId, (line, ids) =>
            {
                // Example: t1,w2 with t1 replaced by s9 becomes s9,w2; this always queues the line
                // for upload.
                line.remindSetting.connectWifiIds = string.Join(CChar.COMMA.ToString(), ids.ConvertAll(m => m == oldId ? newId : m));
            }, true);
        }
    }

    /// <summary>
    /// 一个 WiFi：name 是网络名，alias 是用户起的名字
    /// </summary>
    public class CWifiItem
    {
        public string wifiId;
        public string alias;
        public string name;
    }
}
