/*
 * Keeps the notes in memory as a list of tags, each holding its lines, and keeps them in step with
 * local files and the server's /note/sync endpoint. Local edits collect in the working id lists
 * (listAlterIds, listDelIds, listDelClassifyIds, bTagAlter). initUpAltIds moves them into
 * cIdsUpdate, and toUParam builds the upload from cIdsUpdate. Pulls go the other way:
 * getDataFromServ fetches a delta since the current version, and combinServ merges it into data
 * and then advances version. setDataToFile writes up to three files chosen by bit flags, under a
 * static lock. updateSync and setDataToServLock share a second static lock, so a pull and a push
 * never run at the same time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using jallaza.project.jyq.Tools;
using System.Runtime.Serialization;
using jallaza.project.jyq.Core;
using System.Windows.Forms;
using System.Threading;
using jallaza.project.jyq.Bussiness;
namespace jallaza.project.jyq.Models
{
    /// <summary>
    /// The model object itself is not written directly by the file code below. setDataToFile copies
    /// data and version into ModelMainSaveData, and the pending changes into ModelMainSaveAlter.
    /// </summary>
    [DataContract]
    public class ModelMain
    {
        /// <summary>
        /// Shape of the mainDataOri and mainDataCur files: the version string plus every tag with
        /// its lines.
        /// </summary>
        [DataContract]
        private class ModelMainSaveData
        {
            [DataMember]
            public string version;
            [DataMember]
            public List<ModelTagAndData> data = new List<ModelTagAndData>();
        }
        /// <summary>
        /// Shape of the mainAlter file. It holds the upload payload's content and class entries, so
        /// getDataFromFile can rebuild the pending-change state after a restart.
        /// </summary>
        [DataContract]
        private class ModelMainSaveAlter
        {
            [DataMember]
            public List<CMainUParamContent> listAlterLines = new List<CMainUParamContent>();
            [DataMember]
            public List<CMainUParamClasify> listAlteredTags = new List<CMainUParamClasify>();
        }
        /// <summary>
        /// Tags in display order, each with its list of lines. Blank lines between non-empty lines
        /// act as spacing, and their count becomes the server's lineFeed.
        /// </summary>
        public List<ModelTagAndData> data = new List<ModelTagAndData>();
        /// <summary>
        /// An integer kept as a string. Each comparison in this class runs it through int.Parse, so
        /// a non-numeric value makes those paths throw.
        /// </summary>
        public string version = "0";
        /// <summary>
        /// Working list of line ids edited since the last initUpAltIds call. isAltered reads it,
        /// and initUpAltIds empties it into cIdsUpdate.
        /// </summary>
        public List<string> listAlterIds = new List<string>();
        /// <summary>
        /// Working list of deleted line ids. An id in this list wins over the same id in
        /// listAlterIds once initUpAltIds merges them.
        /// </summary>
        public List<string> listDelIds = new List<string>();
        public List<string> listDelClassifyIds = new List<string>();
        /// <summary>
        /// Set when tags change. While it is true, toUParam sends every tag again with renumbered
        /// sort values instead of sending only the changed ones.
        /// </summary>
        public bool bTagAlter = false;
        //数据更新
        public CIdsUpdate cIdsUpdate = new CIdsUpdate();
        /// <summary>
        /// Filled by addCompOfDelItem with a snapshot of a line's completion list, keyed by line
        /// id.
        /// </summary>
        public Dictionary<string, List<CUCompleteItem>> dicCompleteOfDelLine = new Dictionary<string, List<CUCompleteItem>>();
        /// <summary>
        /// Folds the working lists into cIdsUpdate and then empties them. Example: working alter
        /// {a}, cIdsUpdate alter {b, c}, working delete {c} gives cIdsUpdate alter {a, b} and
        /// delete {c}, with the working lists empty. The merge has to happen before Except, because
        /// ids only get removed against the combined delete list.
        /// </summary>
        public void initUpAltIds()
        {
            listAlterIds.AddRange(cIdsUpdate.listAlterIds);
            listAlterIds = listAlterIds.Distinct().ToList();
            listDelIds.AddRange(cIdsUpdate.listDelIds);
            listDelIds = listDelIds.Distinct().ToList();
            listDelClassifyIds.AddRange(cIdsUpdate.listDelClassifyIds);
            listDelClassifyIds = listDelClassifyIds.Distinct().ToList();

            // Except uses set semantics, so a line that was edited and then deleted is sent only
            // as a delete.
            listAlterIds = listAlterIds.Except(listDelIds).ToList();

            // From this point only cIdsUpdate holds the pending ids. Afterwards isAltered stays
            // false unless bTagAlter is set or new edits arrive.
            cIdsUpdate.listAlterIds.Clear();
            cIdsUpdate.listAlterIds.AddRange(listAlterIds);
            listAlterIds.Clear();
            cIdsUpdate.listDelIds.Clear();
            cIdsUpdate.listDelIds.AddRange(listDelIds);
            listDelIds.Clear();
            cIdsUpdate.listDelClassifyIds.Clear();
            cIdsUpdate.listDelClassifyIds.AddRange(listDelClassifyIds);
            listDelClassifyIds.Clear();
        }
        /// <summary>
        /// Returns the tag objects themselves, not copies, in the current order of data. toUParam
        /// relies on this when it writes the renumbered order back into each tag.
        /// </summary>
        public List<ModelTag> getTags()
        {
            List<ModelTag> retTags = new List<ModelTag>();
            foreach (ModelTagAndData d in data)
            {
                retTags.Add(d.tag);
            }
            return retTags;
        }
        /// <summary>
        /// When two entries share a tag id, the first one in data order is kept and later ones are
        /// skipped.
        /// </summary>
        public Dictionary<string,ModelTag> getTagsDic()
        {
            Dictionary<string, ModelTag> retTags = new Dictionary<string, ModelTag>();
            foreach (ModelTagAndData d in data)
            {
                if(!retTags.ContainsKey(d.tag.id))
                    retTags.Add(d.tag.id,d.tag);
            }
            return retTags;
        }
        /// <summary>
        /// Looks only at the working lists and bTagAlter. Ids that initUpAltIds has already moved
        /// into cIdsUpdate do not count, so right after a save with bit 4 this can return false
        /// while an upload is still pending.
        /// </summary>
        public bool isAltered()
        {
            bool ret = false;
            if (bTagAlter || listAlterIds.Count() > 0 || listDelIds.Count() > 0 || listDelClassifyIds.Count() > 0)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Empties memory and also deletes the three data files. cIdsUpdate is left as it is.
        /// </summary>
        public void clearAll()
        {
            this.clear();
            this.clearFile();
        }
        /// <summary>
        /// Resets version to "0", so the next getDataFromServ asks the server for everything from
        /// the start.
        /// </summary>
        public void clear()
        {
            this.data.Clear();
            this.version = "0";
            this.clearAlter();
        }
        /// <summary>
        /// Resets only the working lists and the tag flag. cIdsUpdate and dicComplete keep their
        /// pending contents.
        /// </summary>
        public void clearAlter()
        {
            listAlterIds.Clear();
            listDelIds.Clear();
            listDelClassifyIds.Clear();
            bTagAlter = false;
        }

        // 清理文件
        public void clearFile()
        {
            // These three names are the only files the class writes: the base snapshot, the
            // current snapshot, and the pending changes.
            CSerialize.delFile("mainDataOri");
            CSerialize.delFile("mainDataCur");
            CSerialize.delFile("mainAlter");
        }
        // 全部标记为变更
        public void setAllAltered()
        {
            // Skips blank spacing lines, because they have no id of their own on the server. No
            // duplicate check is made here; Distinct in initUpAltIds removes repeats later.
            bTagAlter = true;
            foreach (ModelTagAndData d in data)
            {
                foreach (DataLine l in d.data.listLines)
                {
                    if (!String.IsNullOrEmpty(l.text))
                    {
                        listAlterIds.Add(l.id);
                    }
                }
            }
        }
        // 添加到变更列表
        public void addAlterContent(string id)
        {
            // Unlike setAllAltered, this checks for the id first, so repeated edits of one line
            // leave a single entry.
            if (!listAlterIds.Contains(id))
                listAlterIds.Add(id);
        }

        /// <summary>
        /// type 0 loads only the base snapshot. type 1 loads the current snapshot plus the pending
        /// changes. Any other value returns an empty model with version "0".
        /// </summary>
        public static ModelMain getDataFromFile(int type)
        {
            ModelMain ret = new ModelMain();
            if (type == 0)
            {
                // 从 mainDataOri  读取数据
                string content = CSerialize.readContent("mainDataOri");
                ModelMainSaveData sd = CSaveData<ModelMainSaveData>.getDataOnly(content);
                // A saved file without a version falls back to "0", which makes the next pull a
                // full one.
                ret.version = String.IsNullOrEmpty(sd.version) ? "0" : sd.version;
                ret.data = sd.data;
            }
            else if (type == 1)
            {
                // 从 mainDataCur mainAlter 读取数据
                string content = CSerialize.readContent("mainDataCur");
                ModelMainSaveData sd = CSaveData<ModelMainSaveData>.getDataOnly(content);
                ret.version = String.IsNullOrEmpty(sd.version) ? "0" : sd.version;
                ret.data = sd.data;

                // 读取变更集合
                content = CSerialize.readContent("mainAlter");
                // Rebuilds pending state from the saved upload payload. Each saved class entry
                // counts only toward bTagAlter, because toUParam resends all tags whenever that
                // flag is set.
                ModelMainSaveAlter mainAlter = CSaveData<ModelMainSaveAlter>.getDataOnly(content);
                if (mainAlter.listAlteredTags.Count() > 0)
                {
                    ret.bTagAlter = true;
                }
                // Entries whose action is delete go back to listDelIds. Every other action goes
                // back to listAlterIds. The ids are restored to the working lists, and
                // initUpAltIds later moves them into cIdsUpdate.
                foreach (CMainUParamContent alterLine in mainAlter.listAlterLines)
                {
                    // 如果是删除的
                    if (alterLine.actionType == CRetSyncUserWifiOne.ACTION_D)
                    {
                        ret.listDelIds.Add(alterLine.cId);
                    }
                    else
                    {
                        ret.listAlterIds.Add(alterLine.cId);
                    }
                    // Completion lists are restored straight into cIdsUpdate.dicComplete, keyed by
                    // cId, and a null or empty list is ignored.
                    if (alterLine.completeList != null && alterLine.completeList.Count > 0)
                    {
                        ret.cIdsUpdate.dicComplete[alterLine.cId] = alterLine.completeList;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Chooses what to persist. A local user writes bit 1 only and drops pending edits. A user
        /// with changes writes 6, which is mainDataCur plus mainAlter. Otherwise it writes 7, which
        /// is all three files.
        /// </summary>
        public void setMemToFile()
        {
            if (ModelData.appConf.isLocalUser())
            {
                // 本地用户
                // 只保存内存数据到本地
                setDataToFile(1);
                this.clearAlter();
                return;
            }

            if (isAltered())
            {
                // Bits 2 and 4 leave mainDataOri untouched. It keeps the last state written with
                // bit 1, which updateSync and setDataToServ reload as a base when they re-merge
                // from the server.
                setDataToFile(6);
                return;
            }

            setDataToFile(7);
        }

        /// <summary>
        /// Static, so every ModelMain instance, including temporary ones built during sync, writes
        /// files one at a time.
        /// </summary>
        static object m_lockSave = new object();
        /// <summary>
        /// type is a bit mask: 1 writes mainDataOri, 2 writes mainDataCur, 4 writes mainAlter.
        /// Example: 6 writes the current snapshot and the pending changes.
        /// </summary>
        public void setDataToFile(int type)
        {
            try
            {
                System.Threading.Monitor.Enter(m_lockSave);
                // 保存最上方数据
                if ((type & 1) == 1)
                {
                    // Bits 1 and 2 serialize the same data and version; only the target file
                    // differs.
                    ModelMainSaveData sd = new ModelMainSaveData();
                    sd.data = this.data;
                    sd.version = version;
                    string content = CSaveData<ModelMainSaveData>.stringifyOnly(sd);

                    CSerialize.WriteContent("mainDataOri", content);
                }

                // 保存用户更改后的数据
                if ((type & 2) == 2)
                {
                    ModelMainSaveData sd = new ModelMainSaveData();
                    sd.data = this.data;
                    sd.version = version;
                    string content = CSaveData<ModelMainSaveData>.stringifyOnly(sd);
                    CSerialize.WriteContent("mainDataCur", content);
                }

                // 保存更改数据
                if ((type & 4) == 4)
                {
                    // The order here matters. initUpAltIds moves the working ids into cIdsUpdate
                    // first, so the payload that toUParam builds includes the latest edits. This
                    // step also clears the working lists, and when bTagAlter is set it renumbers
                    // tag orders.
                    initUpAltIds();
                    CMainUpLoadParam upData = toUParam();

                    ModelMainSaveAlter sd = new ModelMainSaveAlter();
                    sd.listAlterLines = upData.contents;
                    sd.listAlteredTags = upData.classes;
                    string content = CSaveData<ModelMainSaveAlter>.stringifyOnly(sd);

                    CSerialize.WriteContent("mainAlter", content);
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(m_lockSave);
            }
        }
        /// <summary>
        /// Writes through the shared ModelData.modelMain instance rather than through this one. Bit
        /// values: not logged in gives 1 (mainDataOri); logged in with changes gives 2
        /// (mainDataCur); logged in without changes gives 3 (both snapshots).
        /// </summary>
        public void saveDataToFile()
        {
            // 1表示未登录保存原始数据   2表示保存本地用户数据    3穿过强制保存原始数据
            int saveToFileType = (ModelData.appConf.isLogin()) ? ((isAltered()) ? 2 : 3) : 1;
            ModelData.modelMain.setDataToFile(saveToFileType);
        }
        // 增量获取
        public CRetMain getDataFromServ(int isDetail = 1)
        {
            CRetMain ret = null;
            string strPost = string.Empty;
            // Example: version "12" with the default isDetail gives the query
            // "version=12&isDetail=1".
            strPost += "version=" + version + "&isDetail=" + isDetail;
            Log.Debug("请求接口 /note/sync", strPost);
            List<string> strRet = CHttp.HttpGetToServer("/note/sync", strPost);
            CRetData<CRetMain> retData = CRetData<CRetMain>.getData(strRet);
            // Any code other than SUCCESS_CODE returns null. Callers check for null before
            // merging.
            if (retData.code == CRetData<CRetMain>.SUCCESS_CODE)
            {
                ret = retData.data;
            }
            // The full response is serialized only when logging is enabled, which avoids that cost
            // otherwise.
            if (Log.LOG_LEVENL != Log.LOGL_NONE)
            {
                Log.Debug("getDataFromServ", CRetData<CRetMain>.stringify(retData));
            }
            return ret;
        }
        /// <summary>
        /// Assigns references, so this object and dataIn share the same lists afterwards.
        /// cIdsUpdate and dicCompleteOfDelLine are not taken over.
        /// </summary>
        public void copy(ModelMain dataIn)
        {
            this.data = dataIn.data;
            this.listAlterIds = dataIn.listAlterIds;
            this.listDelIds = dataIn.listDelIds;
            this.version = dataIn.version;
            this.listDelClassifyIds = dataIn.listDelClassifyIds;
            this.bTagAlter = dataIn.bTagAlter;
        }
        /// <summary>
        /// Merges a server delta into memory. The order of steps is user info, settings, snapshot
        /// reset, cleared tags, Wi-Fi, then tags, tag order and lines, and last the version. Every
        /// exception is caught and only logged, so a failure part way through leaves the merge half
        /// applied with the old version, and the next sync asks for the same changes again.
        /// </summary>
        public void combinServ(CRetMain retMain)
        {
            // Returns at once when the local version is not lower than the server's. Example:
            // local "15" with server "15" or "14" changes nothing. A version that is not numeric
            // throws and is logged by the catch below.
            try
            {
                // 如果 version 相同则不更新
                if (int.Parse(version) >= int.Parse(retMain.version))
                {
                    return;
                }

                // Posted before any merge step runs. Its partner, 1288, is posted only after
                // version is updated, so an early return or an exception skips the second message.
                CWin32Msg.sendMsgToMainTread(1281);
                // 更新自动同步版本 如果创建新账户为空时，这个值会为 null 现在兼容下
                if (retMain.syncUserInfoResult != null)
                {
                    if (retMain.syncUserInfoResult.isChange)
                    {
                        // 下载头像
                        if (!string.IsNullOrEmpty(retMain.syncUserInfoResult.detail.avatar)
                            && retMain.syncUserInfoResult.detail.avatar != ModelData.userConf.cRetUserInfo.avatar)
                        {
                            // The avatar is downloaded only when the server value is non-empty and
                            // differs from the one stored for the user.
                            CHttp.SaveImageFromWeb(retMain.syncUserInfoResult.detail.avatar, CSerialize.getPath(), "avatar");
                        }

                        // The whole user info object is replaced and saved before the main thread
                        // is told to refresh it.
                        ModelData.userConf.cRetUserInfo = retMain.syncUserInfoResult.detail;
                        ModelData.userConf.save();
                        CWin32Msg.sendMsgToMainTread(CWin32Msg.WM_MAIN_UPDATE_USER_INFO);
                    }
                }
                if (retMain.syncUserSetResult != null)
                {
                    if (retMain.syncUserSetResult.isChange)
                    {
                        // The server settings are applied with mode 2 and then written to the
                        // settings file. The main thread is notified afterwards.
                        CSetting.setData(retMain.syncUserSetResult.detail, 2);
                        CSetting.setSettingToFile(ModelData.setting, false);
                        CWin32Msg.sendMsgToMainTread(CWin32Msg.WM_SETTING_SYNC);
                    }
                }
                if (retMain.SnapshotRestoreResult != null)
                {
                    // A non-empty snapshot date means the server restored a snapshot. Memory is
                    // emptied so the tag and line steps below rebuild data only from this delta.
                    // clear also resets version to "0", and the last step overwrites it with the
                    // server's version.
                    if (!string.IsNullOrEmpty(retMain.SnapshotRestoreResult.snapshotDate))
                    {
                        // 清理内存数据
                        // 避免快捷键创建和遍历
                        this.clear();
                        this.data.Clear();
                    }
                }

                // 处理 clear 操作
                if (retMain.syncClearDataResult != null)
                {
                    if (!string.IsNullOrEmpty(retMain.syncClearDataResult.classIds))
                    {
                        // classIds is a comma-separated list. Each matching tag has its lines
                        // cleared but stays in data. Ids with no matching tag are ignored.
                        List<string> listClassIds = retMain.syncClearDataResult.classIds.Split(CChar.COMMA).ToList();
                        foreach (string item in listClassIds)
                        {
                            int index = data.FindIndex(m => m.tag.id == item);
                            if (index >= 0)
                            {
                                data[index].data.clear();
                            }
                        }
                    }
                }
                // 用户 WIFI
                if (retMain.syncUserWifiResult != null && retMain.syncUserWifiResult.datas != null)
                {
                    bool bNeedUpdateEditor = false;
                    // Inserts and updates are handled the same way. The code first matches by
                    // wifiId, then by name; in the name case the old temporary id is remapped
                    // through CAlarmWifi. If neither matches, the entry is added.
                    // bNeedUpdateEditor is set when an alias changes, an entry is added, or an
                    // entry is deleted.
                    foreach (CRetSyncUserWifiOne item in retMain.syncUserWifiResult.datas)
                    {
                        switch (item.actionType)
                        {
                            case CRetSyncUserWifiOne.ACTION_I:
                            case CRetSyncUserWifiOne.ACTION_U:
                                {
                                    int index = ModelData.wifiData.data.FindIndex(m => m.wifiId == item.wifiId);
                                    if (index != -1)
                                    {
                                        if (ModelData.wifiData.data[index].alias != item.detail.alias)
                                        {
                                            bNeedUpdateEditor = true;
                                        }
                                        ModelData.wifiData.data[index] = item.detail;
                                    }
                                    else
                                    {
                                        index = ModelData.wifiData.data.FindIndex(m => m.name == item.detail.name);
                                        if (index != -1)
                                        {
                                            if (ModelData.wifiData.data[index].alias != item.detail.alias)
                                            {
                                                bNeedUpdateEditor = true;
                                            }
                                            string oldID = ModelData.wifiData.data[index].wifiId;
                                            ModelData.wifiData.data[index] = item.detail;

                                            // A match by name means the local entry had a
                                            // different id, so alarms keyed by the old id are
                                            // moved to the server's id.
                                            CAlarmWifi.updateTmpWifiId(oldID, item.wifiId);
                                        }
                                        else
                                        {
                                            bNeedUpdateEditor = true;
                                            ModelData.wifiData.add(item.detail);
                                        }
                                    }
                                }
                                break;
                            case CRetSyncUserWifiOne.ACTION_D:
                                {
                                    // Only entries that match by wifiId are deleted; a delete for
                                    // an unknown id does nothing.
                                    int index = ModelData.wifiData.data.FindIndex(m => m.wifiId == item.wifiId);
                                    if (index != -1)
                                    {
                                        bNeedUpdateEditor = true;
                                        ModelData.wifiData.data.RemoveAt(index);
                                        ModelData.wifiData.updateMainEditorWhenDelWifi(item.wifiId, false);
                                    }
                                }
                                break;
                        }
                    }
                    if (bNeedUpdateEditor)
                    {
                        // The editor is refreshed only for the ids of update actions, not inserts.
                        // After that, the Wi-Fi list and the main data are saved. saveDataToFile
                        // persists ModelData.modelMain.
                        ModelData.wifiData.updateMainEditorWhenAltWifi(retMain.syncUserWifiResult.datas.Where(m => m.actionType == CRetSyncUserWifiOne.ACTION_U).ToList().ConvertAll(m => m.wifiId), false);
                        ModelData.wifiData.saveToFile();
                        ModelData.modelMain.saveDataToFile();
                        CWin32Msg.sendMsgToMainTread(CWin32Msg.WM_MAIN_SYNC_USER_WIFI_ALTERED);
                    }
                }

                // Groups the line changes by target tag. Entries with no detail or no classId are
                // skipped here, so they take no part in the per-tag pass below.
                Dictionary<string, List<CRetMainContent>> dicContent = new Dictionary<string, List<CRetMainContent>>();
                foreach (CRetMainContent content in retMain.syncContentResult.datas)
                {
                    if (content.detail != null && content.detail.classId != null)
                    {
                        if (!dicContent.ContainsKey(content.detail.classId))
                        {
                            dicContent.Add(content.detail.classId, new List<CRetMainContent>());
                        }
                        dicContent[content.detail.classId].Add(content);
                    }
                }
                Dictionary<string, CRetMainClasify> dicClasify = new Dictionary<string, CRetMainClasify>();
                // Dictionary.Add throws on a repeated classId. That exception ends the merge
                // through the catch, before version is updated.
                foreach (CRetMainClasify cls in retMain.syncClassResult.datas)
                {
                    dicClasify.Add(cls.classId, cls);
                }

                List<string> alreadyExit = new List<string>();
                // 逆序检查 tags
                for (int i = data.Count - 1; i >= 0; i--)
                {
                    // The loop walks backwards so that RemoveAt(i) shifts only entries that were
                    // already visited.
                    string id = data[i].tag.id;
                    if (dicClasify.ContainsKey(id))
                    {
                        CRetMainClasify item = dicClasify[id];
                        // A deleted tag is still recorded in alreadyExit, so the new-tag step
                        // below does not create it again.
                        if (item.actionType == CRetMainClasify.VALUE_ACTION_TYPE_D)
                        {
                            // 如果是删除的
                            data.RemoveAt(i);
                        }
                        else
                        {
                            // 更新的情况
                            // 设置Tag 初始数据
                            data[i].tag.text = item.detail.name;
                            // The server's sort value becomes the tag order, and the Sort call
                            // below relies on it.
                            data[i].tag.order = item.detail.sort;
                            data[i].tag.bgColor = ModelTag.getColorByName(item.detail.backColor);
                        }
                        alreadyExit.Add(id);
                    }
                }

                // 服务器新拉取过来的 TAG
                IEnumerable<string> listNewServTagIds = dicClasify.Keys.ToList().Except(alreadyExit);
                // Tags that the server sends but that do not exist locally. A tag without detail
                // cannot be built and is skipped.
                foreach (string item in listNewServTagIds)
                {
                    CRetMainClasify servTag = dicClasify[item];
                    if (servTag.detail != null)
                    {
                        data.Add(new ModelTagAndData()
                        {
                            tag = new ModelTag()
                            {
                                id = servTag.classId,
                                text = servTag.detail.name,
                                order = servTag.detail.sort,
                                bgColor = ModelTag.getColorByName(servTag.detail.backColor)
                            }
                        });
                    }
                }

                // 排序 TAG
                data.Sort(delegate (ModelTagAndData x, ModelTagAndData y)
                {
                    // Orders tags by ascending order. List.Sort is not stable, so tags with equal
                    // order values may change places.
                    return (x.tag.order == y.tag.order) ? 0 : ((x.tag.order > y.tag.order) ? 1 : -1);
                });

                // 检测 item
                for (int i = 0; i < data.Count; i++)
                {
                    // Lines are merged only for tags that received content changes. Tags that are
                    // new in this delta are already in data at this point, so their lines are
                    // added here as well.
                    string id = data[i].tag.id;
                    if (dicContent.ContainsKey(id))
                    {
                        Dictionary<string, CRetMainContent> dicLines = new Dictionary<string, CRetMainContent>();
                        foreach (CRetMainContent line in dicContent[id])
                        {
                            // A repeated cId within one tag throws here, and the catch ends the
                            // merge without updating version.
                            dicLines.Add(line.cId, line);
                        }

                        List<string> localLines = new List<string>();
                        List<Tuple<string, string>> listNeedSortInTag = new List<Tuple<string, string>>();
                        // Local lines are walked backwards. Inserting or removing blank lines
                        // after index j then leaves the indices of lines not yet visited
                        // unchanged.
                        for (int j = data[i].data.listLines.Count() - 1; j >= 0; j--)
                        {
                            // 逆序检查
                            string lineId = data[i].data.listLines[j].id;
                            if (dicLines.ContainsKey(lineId))
                            {
                                CRetMainContent item = dicLines[lineId];
                                if (item.actionType == CRetSyncUpContent.VALUE_ACTION_TYPE_D)
                                {
                                    // 删除操作
                                    lock (CTreadUpdate.s_delItemIds)
                                    {
                                        // Deleted ids are also handed to
                                        // CTreadUpdate.s_delItemIds. That list is shared with code
                                        // outside this class, so access to it is locked.
                                        CTreadUpdate.s_delItemIds.Add(lineId);
                                    }
                                    data[i].data.listLines.RemoveAt(j);
                                }
                                else
                                {
                                    // 更新的情况
                                    // 设置Item 详情数据
                                    data[i].data.listLines[j].text = CMainUParamContent.servToLocalFormat(item.detail.content);
                                    // The server's text format is converted to the local one, and
                                    // completion is set from the server flag.
                                    data[i].data.listLines[j].isCompleted = (item.detail.isCompleted == CRetMainContent.IS_COMPLETED);
                                    data[i].data.listLines[j].setRemindSetting(item, i, j);

                                    data[i].data.listLines[j].initRemindStr();

                                    // 设置行间距
                                    // 清理原来间距
                                    int localLineFeed = 0;
                                    // Counts the blank lines that follow line j up to the next
                                    // non-empty line. This count is the local spacing that the
                                    // server's lineFeed is compared against.
                                    for (int m = j + 1; m < data[i].data.listLines.Count(); m++)
                                    {
                                        if (!String.IsNullOrEmpty(data[i].data.listLines[m].text))
                                        {
                                            break;
                                        }
                                        localLineFeed++;
                                    }

                                    // Trims or pads the blank lines directly after j to match the
                                    // server. Example: 3 local blanks with lineFeed 1 removes 2 at
                                    // j+1, and 0 local blanks with lineFeed 2 inserts 2 new
                                    // DataLines.
                                    if (localLineFeed > item.detail.lineFeed)
                                    {
                                        for (int m = 0; m < localLineFeed - item.detail.lineFeed; m++)
                                        {
                                            data[i].data.listLines.RemoveAt(j + 1);
                                        }
                                    }
                                    else
                                    {
                                        for (int m = 0; m < item.detail.lineFeed - localLineFeed; m++)
                                        {
                                            data[i].data.listLines.Insert(j + 1, new DataLine());
                                        }
                                    }
                                    // 处理重新排序 后面数据可能还未加载
                                    string nextId = (j + item.detail.lineFeed < data[i].data.listLines.Count() - 1) ? data[i].data.listLines[j + item.detail.lineFeed + 1].id : "-1";
                                    // nextId is the id of the first line after j's spacing, or
                                    // "-1" at the end of the tag. Example: j=4, lineFeed=1 and
                                    // Count=7 gives the id at index 6, while Count=6 gives "-1".
                                    // If this differs from the server's nextId, the line is queued
                                    // for reordering.
                                    if (item.detail.nextId != nextId)
                                    {
                                        listNeedSortInTag.Add(new Tuple<string, string>(item.cId, item.detail.nextId));
                                    }
                                }
                                // Deleted and updated ids alike are recorded. Together with the
                                // delete filter below, this keeps them out of the new-line list.
                                localLines.Add(lineId);
                            }
                        }

                        // 插入服务器新拉下来的
                        List<string> listNewServLines = dicLines.Where(m => m.Value.actionType != CRetSyncUpContent.VALUE_ACTION_TYPE_D).ToList().ConvertAll(m => m.Key);
                        // Lines the server sends for this tag that are not found locally. They are
                        // appended at the end of the tag, together with their spacing blanks.
                        listNewServLines = listNewServLines.Except(localLines).ToList();
                        foreach (string item in listNewServLines)
                        {
                            CRetMainContent servItem = dicLines[item];
                            DataLine tmpLine = new DataLine()
                            {
                                id = servItem.cId,
                                text = CMainUParamContent.servToLocalFormat(servItem.detail.content),
                                isCompleted = (servItem.detail.isCompleted == CRetMainContent.IS_COMPLETED)
                            };
                            data[i].data.listLines.Add(tmpLine);
                            // A reminder is set up only when the server marks the line as a
                            // reminder and sends its settings. It is applied at the line's new
                            // last index.
                            if (servItem.detail.isRemind)
                            {
                                if (servItem.detail.remindSetting != null)
                                {
                                    // 为了重新设置提醒工作状况
                                    int lastIndex = data[i].data.listLines.Count() - 1;
                                    data[i].data.listLines[lastIndex].setRemindSetting(servItem, i, lastIndex);
                                }
                            }
                            tmpLine.initRemindStr();
                            // 设置行间距
                            for (int m = 0; m < servItem.detail.lineFeed; m++)
                            {
                                data[i].data.listLines.Add(new DataLine());
                            }

                            // If the same line is still held in some other tag, it is removed
                            // there. The line is then queued so that sortContentIntag below can
                            // move it from the end of the tag to its place before nextId.
                            delContentInOriTag(servItem);
                            // 需要排序的
                            listNeedSortInTag.Add(new Tuple<string, string>(servItem.cId, servItem.detail.nextId));
                        }

                        // 重新排序
                        sortContentIntag(listNeedSortInTag, i);

                        if (!alreadyExit.Contains(id))
                        {
                            alreadyExit.Add(id);
                        }
                    }
                }

                // The time axis is cleared only on the server's explicit flag, and only when that
                // component exists.
                if (retMain.syncClearDataResult != null && retMain.syncClearDataResult.isClearAllTimeAxis)
                {
                    if (ModelData.timeAxis != null)
                    {
                        ModelData.timeAxis.clearDataFileAndInterface();
                    }
                }

                // 更新数据版本
                version = retMain.version;

                // These notices are posted only after the version has been set, which means only
                // after every step above succeeded.
                CWin32Msg.sendMsgToMainTread(1288);
                CWin32Msg.sendMsgToMainTread(CWin32Msg.WM_MAIN_UPDATE_RIGHT_CONT);
            }
            catch (Exception e)
            {
                // Only the message and stack trace are logged. The changes applied so far stay in
                // memory, and version keeps its old value.
                Log.Debug("combinServ", e.Message + "              " + e.StackTrace);
            }
        }

        /// <summary>
        /// Rebuilds the lines of tag i so that each queued line comes just before the line it
        /// should point to. It maps line index to next-line index, with -1 meaning the end or not
        /// found. It follows the chain starting at a line that nothing points to, and appends the
        /// remaining non-empty lines afterwards in their old order.
        /// </summary>
        public void sortContentIntag(List<Tuple<string, string>> listNeedSortInTag, int i)
        {
            // 设置排序
            Dictionary<int, int> dicNeedSort = new Dictionary<int, int>();
            for (int k = 0; k < listNeedSortInTag.Count(); k++)
            {
                // Pairs whose own line is not in this tag are ignored. A next id that is missing
                // gives -1, which ends a chain.
                int index = data[i].data.listLines.FindIndex(m => m.id == listNeedSortInTag[k].Item1);
                int nextIndex = data[i].data.listLines.FindIndex(m => m.id == listNeedSortInTag[k].Item2);

                if (index >= 0)
                {
                    dicNeedSort.Add(index, nextIndex);
                }
            }
            if (dicNeedSort.Count() > 0)
            {
                List<DataLine> listNewContent = new List<DataLine>();
                List<int> listResortFinish = new List<int>();
                // firstMin is the lowest queued line that no other queued line points to, which
                // makes it the head of a chain. Min throws when every key is also a value; the
                // exception reaches combinServ's catch.
                int firstMin = dicNeedSort.Keys.Except(dicNeedSort.Values).Min();
                // These are targets that lie before the chain head. Those lines are placed
                // together with the line that points to them, not in their plain position.
                List<int> valuesAltered = dicNeedSort.Values.Where(m => m < firstMin).ToList();
                // Lines before the head are copied in order. A target line is preceded by the line
                // that points to it. Example: A, B, C where C must precede A gives the map {2:0}
                // and head 2. Index 0 emits C then A, and index 1 emits B, so the result is C, A,
                // B.
                for (int k = 0; k < firstMin; k++)
                {
                    if (!valuesAltered.Contains(k))
                    {
                        if (!String.IsNullOrEmpty(data[i].data.listLines[k].text))
                        {
                            addItemAndSpaceToList(listNewContent, i, k);
                        }
                    }
                    else
                    {
                        if (!dicNeedSort.Keys.Contains(k))
                        {
                            if (!String.IsNullOrEmpty(data[i].data.listLines[k].text))
                            {
                                KeyValuePair<int, int> finsh = dicNeedSort.Where(m => m.Value == k).First();

                                addItemAndSpaceToList(listNewContent, i, finsh.Key);
                                addItemAndSpaceToList(listNewContent, i, k);
                                listResortFinish.Add(finsh.Key);
                            }
                        }
                    }

                }

                // From the head, each next index is appended. When that index is not itself a key,
                // the smallest unfinished key after it is chosen, and the plain non-empty lines in
                // between are copied first.
                addItemAndSpaceToList(listNewContent, i, firstMin);
                KeyValuePair<int, int> firstNext = dicNeedSort.Where(m => m.Key == firstMin).FirstOrDefault();
                while (firstNext.Value >= 0)
                {
                    addItemAndSpaceToList(listNewContent, i, firstNext.Value);
                    listResortFinish.Add(firstNext.Key);
                    if (dicNeedSort.ContainsKey(firstNext.Value))
                    {
                        KeyValuePair<int, int> next = new KeyValuePair<int, int>(firstNext.Value, dicNeedSort[firstNext.Value]);
                        firstNext = next;
                    }
                    else
                    {
                        int found = int.MaxValue;
                        foreach (KeyValuePair<int, int> val in dicNeedSort)
                        {
                            if (val.Key > firstNext.Value)
                            {
                                if (val.Key < found)
                                {
                                    if (!listResortFinish.Contains(val.Key))
                                    {
                                        found = val.Key;
                                    }
                                }
                            }
                        }
                        // No unfinished key is left beyond the current position, so the chain walk
                        // ends. The catch-all pass below places everything that remains.
                        if (found == int.MaxValue)
                        {
                            break;
                        }

                        KeyValuePair<int, int> next = new KeyValuePair<int, int>(found, dicNeedSort[found]);
                        for (int m = firstNext.Value + 1; m <= next.Key; m++)
                        {
                            // Lines that are the target of some queued line are skipped here,
                            // because they are emitted when the chain reaches them.
                            if (!dicNeedSort.Values.ToList().Contains(m))
                            {
                                if (!String.IsNullOrEmpty(data[i].data.listLines[m].text))
                                {
                                    addItemAndSpaceToList(listNewContent, i, m);
                                }
                            }
                        }
                        firstNext = next;
                    }
                }

                // Catch-all pass: addItemAndSpaceToList skips lines already placed, so only
                // unplaced non-empty lines are appended, keeping their old relative order. Blank
                // lines travel only as trailing spacing of a non-empty line, so blanks before the
                // first non-empty line are not kept.
                for (int k = 0; k < data[i].data.listLines.Count(); k++)
                {
                    if (!String.IsNullOrEmpty(data[i].data.listLines[k].text))
                    {
                        addItemAndSpaceToList(listNewContent, i, k);
                    }
                }

                data[i].data.listLines = listNewContent;
            }
        }
        /// <summary>
        /// Appends one line followed by its trailing blank lines, up to the next non-empty line. It
        /// does nothing when the line is already in list, and returns whether it appended.
        /// </summary>
        public bool addItemAndSpaceToList(List<DataLine> list, int indexClass, int indexContent)
        {
            bool bAltered = false;
            if (!list.Contains(data[indexClass].data.listLines[indexContent]))
            {
                list.Add(data[indexClass].data.listLines[indexContent]);

                for (int k = indexContent + 1; k < data[indexClass].data.listLines.Count(); k++)
                {
                    if (!String.IsNullOrEmpty(data[indexClass].data.listLines[k].text))
                    {
                        break;
                    }
                    else
                    {
                        list.Add(data[indexClass].data.listLines[k]);
                    }
                }
                bAltered = true;
            }
            return bAltered;
        }
        // 删除原来 Tag 固定位置的 Item
        public void delContentInOriTag(CRetMainContent content)
        {
            // Only update actions can move an existing line between tags. The target tag is
            // skipped, and only the first other tag holding the id loses it.
            if (content.actionType == CRetSyncUpContent.VALUE_ACTION_TYPE_U)
            {
                for (int i = 0; i < data.Count(); i++)
                {
                    if (data[i].tag.id != content.detail.classId)
                    {
                        int j = data[i].data.listLines.FindIndex(x => x.id == content.cId);
                        if (j != -1)
                        {
                            data[i].data.listLines.RemoveAt(j);
                            break;
                        }
                    }
                }
            }
        }
        public void update()
        {
            // Hands the pull over to CTreadUpdate; this call returns without syncing itself.
            CTreadUpdate.start();
        }

        static object s_objLockUpDownloading = new object();
        /// <summary>
        /// Runs under the same lock as setDataToServLock. It does nothing when there is no server
        /// connection, and exceptions are not caught here.
        /// </summary>
        public void updateSync(bool noConnRequest = false)
        {
            try
            {
                System.Threading.Monitor.Enter(s_objLockUpDownloading);
                if (ModelData.appConf.isConnServ())
                {
                    ModelMain newModel;
                    bool bNeetReset = false;
                    // Pending changes from a logged-in user are pushed before anything is pulled.
                    if (this.isAltered() && ModelData.appConf.isLogin())
                    {
                        bool bupload = this.setDataToServ();
                        if (!bupload)
                        {
                            // When the upload fails, userKey is changed for a moment, so
                            // setDataToFile(2) writes mainDataCur with the backup key in effect.
                            // The key is restored right after the write.
                            string userKeyStrBak = ModelData.appConf.userKey;
                            ModelData.appConf.userKey = string.Format("/bak/{0}/{1}", userKeyStrBak, DateTime.Now.ToString("yyyyMMddHHssmm"));
                            setDataToFile(2);
                            ModelData.appConf.userKey = userKeyStrBak;

                            // The state is rebuilt from the base snapshot plus the server's
                            // changes since that version. The result is copied into this object
                            // and written to all three files. copy replaces the working lists but
                            // not cIdsUpdate.
                            newModel = ModelMain.getDataFromFile(0);
                            CRetMain retMain = newModel.getDataFromServ(1);
                            newModel.combinServ(retMain);
                            this.copy(newModel);
                            setDataToFile(7);
                        }
                        // After a push attempt the main data is always refreshed, whether the
                        // upload succeeded or not.
                        bNeetReset = true;
                    }
                    else
                    {
                        CRetMain retMain = getDataFromServ();

                        if (retMain != null)
                        {
                            // Merges only when the server is ahead. Example: server 20 and local
                            // 18 give 2, so the delta is merged and all three files are written.
                            int versionDiff = int.Parse(retMain.version) - int.Parse(version);
                            if (versionDiff > 0)
                            {
                                bNeetReset = true;
                                this.combinServ(retMain);
                                setDataToFile(7);
                            }
                        }
                    }
                    if (bNeetReset)
                    {
                        CWin32Msg.sendMsgToMainTread(CWin32Msg.WM_UPDATE_MAIN_DATA);
                        CWin32Msg.sendMsgToMainTread(CWin32Msg.WM_MAIN_RIGHT_COUNTT);
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(s_objLockUpDownloading);
            }
        }

        // 更改存储文件
        // 并上传文件到服务器
        public void saveFileAndServ()
        {
            // Hands the upload over to CTreadUpLoad and returns at once.
            CTreadUpLoad.start();
        }
        public void Upload()
        {
            // Files are written first, so the edits survive even if the push below fails or is
            // skipped.
            this.setMemToFile();
 
            if (ModelData.appConf.bLogin)
            {
                this.setDataToServLock();
                CWin32Msg.sendMsgToMainTread(CWin32Msg.WM_UPLOAD_RIGHT_COUNTT);
            }
        }
        /// <summary>
        /// Wraps setDataToServ in the sync lock, so it cannot overlap updateSync.
        /// </summary>
        public bool setDataToServLock()
        {
            bool ret = false;
            try
            {
                System.Threading.Monitor.Enter(s_objLockUpDownloading);
                ret = this.setDataToServ();
            }
            finally
            {
                System.Threading.Monitor.Exit(s_objLockUpDownloading);
            }
            return ret;
        }

        public bool setDataToServ()
        {
            bool ret = false;
            // Pending edits are moved into cIdsUpdate before the connection check, so they are
            // kept even when offline.
            initUpAltIds();
            if (ModelData.appConf.isConnServ())
            {
                CRetSyncUp retSync = setDataToServOnly(toUParam());
                // A null or failed reply leaves every pending list unchanged for the next attempt.
                // The mirror at the end still runs.
                if (retSync != null && retSync.result)
                {
                    this.bTagAlter = false;
                    cIdsUpdate.listDelClassifyIds.Clear();
                    // The version difference decides the next step. 0 means the server applied
                    // nothing: an empty payload returns the local version, so the method returns
                    // false without changes. 1 means only this upload landed, and its version is
                    // adopted. Anything larger means other changes came in between.
                    if (int.Parse(retSync.version) - int.Parse(version) != 0)
                    {
                        if (int.Parse(retSync.version) - int.Parse(version) == 1)
                        {
                            version = retSync.version;
                            ret = true;
                        }
                        else
                        {
                            // data is reloaded from mainDataOri while version keeps its current
                            // value. The server's changes since that version are then merged on
                            // top.
                            ModelMain cModelMainTmp = ModelMain.getDataFromFile(0);
                            data = cModelMainTmp.data;
                            CRetMain retMain = getDataFromServ(1);
                            this.combinServ(retMain);
                            CWin32Msg.sendMsgToMainTread(CWin32Msg.WM_UPDATE_MAIN_DATA);
                            CWin32Msg.sendMsgToMainTread(CWin32Msg.WM_MAIN_RIGHT_COUNTT);
                        }

                        // New tags were sent under temporary client ids. Each one that the server
                        // confirms is renamed to the server classId.
                        foreach (CRetSyncUpClass retSyncClass in retSync.syncClassResult)
                        {
                            if (!String.IsNullOrEmpty(retSyncClass.classId))
                            {
                                int index = data.FindIndex(m => m.tag.id == retSyncClass.clientId);
                                if (index != -1)
                                {
                                    data[index].tag.id = retSyncClass.classId;
                                }
                            }
                        }
                        // Each acknowledged line takes its server cId in the first tag that holds
                        // the client id. Its temporary Wi-Fi alarm entry is rekeyed, and it is
                        // dropped from the pending alter, delete and completion lists.
                        foreach (CRetSyncUpContent retSyncContent in retSync.syncContentResult)
                        {
                            if (!String.IsNullOrEmpty(retSyncContent.clientId))
                            {
                                for (int i = 0; i < data.Count(); i++)
                                {
                                    int index = data[i].data.listLines.FindIndex(m => m.id == retSyncContent.clientId);
                                    if (index != -1)
                                    {
                                        data[i].data.listLines[index].id = retSyncContent.cId;
                                        break;
                                    }
                                }
                                // 如果有临时id
                                if (CAlarmWifi.dicTmpWifiIds.ContainsKey(retSyncContent.clientId))
                                {
                                    lock (CAlarmWifi.dicTmpWifiIds)
                                    {
                                        CAlarmWifi.dicTmpWifiIds.Add(retSyncContent.cId, CAlarmWifi.dicTmpWifiIds[retSyncContent.clientId]);
                                        CAlarmWifi.dicTmpWifiIds.Remove(retSyncContent.clientId);
                                    }
                                }
                            }

                            if (cIdsUpdate.listAlterIds.Contains(retSyncContent.cId))
                            {
                                cIdsUpdate.listAlterIds.Remove(retSyncContent.cId);
                            }
                            if (cIdsUpdate.listAlterIds.Contains(retSyncContent.clientId))
                            {
                                cIdsUpdate.listAlterIds.Remove(retSyncContent.clientId);
                            }
                            if (cIdsUpdate.listDelIds.Contains(retSyncContent.cId))
                            {
                                cIdsUpdate.listDelIds.Remove(retSyncContent.cId);
                            }
                            if (cIdsUpdate.dicComplete.ContainsKey(retSyncContent.cId))
                            {
                                cIdsUpdate.dicComplete.Remove(retSyncContent.cId);
                            }
                        }
                        // The new ids and version are saved to all three files before true is
                        // returned.
                        this.setDataToFile(7);
                        ret = true;
                    }

                }
            }
            // The upload thread's list is replaced with whatever alter ids are still pending. This
            // runs on every path, including offline and failure.
            CTreadUpLoad.s_AltItemIds.Clear();
            CTreadUpLoad.s_AltItemIds.AddRange(cIdsUpdate.listAlterIds);
            return ret;
        }

        // 上传文件到服务器
        public static CRetSyncUp setDataToServOnly(CMainUpLoadParam dataIn)
        {
            // The result defaults to success at the local version. An empty payload skips the HTTP
            // call, and the caller sees a version difference of 0.
            CRetSyncUp retData = new CRetSyncUp();
            retData.version = dataIn.version;
            retData.result = true;

            if (dataIn.classes.Count() > 0 || dataIn.contents.Count() > 0)
            {
                string strPost = CSaveData<CMainUpLoadParam>.stringifyOnly(dataIn);
                List<string> strRet = CHttp.HttpPostToServerJson("/note/sync", strPost);

                CRetData<CRetSyncUp> retSyncData = CRetData<CRetSyncUp>.getData(strRet);
                // The server's reply replaces the default. setDataToServ treats a null reply as a
                // failure.
                retData = retSyncData.data;
                Log.Debug("setDataToServOnly upload", strPost);
                if (Log.LOG_LEVENL != Log.LOGL_NONE)
                {
                    Log.Debug("setDataToServOnly return", CRetData<CRetMain>.stringify(retSyncData));
                }
            }
            return retData;
        }
        /// <summary>
        /// Reads only cIdsUpdate, so callers run initUpAltIds first. Tags are included only when
        /// bTagAlter is set; lines come from the pending alter and delete ids.
        /// </summary>
        public CMainUpLoadParam toUParam()
        {
            CMainUpLoadParam ret = new CMainUpLoadParam();
            ret.version = version;

            // 存储创建或更新的 TAG class
            if (bTagAlter)
            {

                List<ModelTag> tags = getTags();
                //根据顺序重新排序
                for (int i = 0; i < tags.Count; i++)
                {
                    ModelTag tag = tags[i];
                    int actionType = CMainUParamClasify.VALUE_ACTION_TYPE_U;
                    // A temporary id marks a tag the server has not seen yet. It is sent as an
                    // insert with clientId set, so the reply can map it to a server id.
                    if (CCommon.isTempId(tag.id))
                    {
                        actionType = CMainUParamClasify.VALUE_ACTION_TYPE_I;
                    }
                    // 如果在删除分类列表中
                    if (!cIdsUpdate.listDelClassifyIds.Contains(tag.id))
                    {
                        CMainUParamClasify mainUParam = new CMainUParamClasify();
                        mainUParam.actionType = actionType;
                        mainUParam.classId = tag.id;
                        mainUParam.name = tag.text;
                        mainUParam.backColor = CSerialize.colorToString(tag.bgColor);
                        // Sort values are renumbered from position and written back into the tag.
                        // Example: three tags in data order get 1, 2 and 3.
                        mainUParam.sort = tag.order = i + 1;
                        if (CCommon.isTempId(tag.id))
                        {
                            mainUParam.clientId = tag.id;
                        }
                        ret.classes.Add(mainUParam);
                    }
                }
            }
            // Deleted tags are sent by id only, after the tag updates.
            if (cIdsUpdate.listDelClassifyIds.Count() > 0)
            {
                foreach (string classify in cIdsUpdate.listDelClassifyIds)
                {
                    CMainUParamClasify mainUParam = new CMainUParamClasify();
                    mainUParam.actionType = CMainUParamClasify.VALUE_ACTION_TYPE_D;
                    mainUParam.classId = classify;
                    ret.classes.Add(mainUParam);
                }
            }

            List<string> listErrorDatas = new List<string>();

            // 存储所有更改的 content  listAlterLine
            foreach (string item in cIdsUpdate.listAlterIds)
            {
                // Each pending line is looked up in the first tag that holds it. Its spacing and
                // nextId are computed the same way combinServ compares them.
                DataLine line = null;
                string classId = string.Empty;
                string nextId = "-1";
                int lineFeed = 0;
                foreach (ModelTagAndData tagAndData in data)
                {
                    int indext = tagAndData.data.listLines.FindIndex(x => x.id == item);
                    if (indext != -1)
                    {
                        line = tagAndData.data.listLines[indext];
                        classId = tagAndData.tag.id;
                        // 计算间距数
                        for (int i = indext + 1; i < tagAndData.data.listLines.Count(); i++)
                        {
                            if (!String.IsNullOrEmpty(tagAndData.data.listLines[i].text))
                            {
                                break;
                            }
                            lineFeed++;
                        }
                        // Example: the line at index 2 with 1 blank in a tag of 5 lines gives the
                        // id at index 4. In a tag of 4 lines, the last line ends the tag, so "-1".
                        nextId = (indext + lineFeed < tagAndData.data.listLines.Count() - 1) ? tagAndData.data.listLines[indext + lineFeed + 1].id.ToString() : "-1";
                        break;
                    }
                }
                if (line != null)
                {
                    CMainUParamContent mainUContent = new CMainUParamContent(ref line, classId, nextId, lineFeed, ref cIdsUpdate.dicComplete);
                    ret.contents.Add(mainUContent);
                }
                else
                {
                    // Ids that match no line are collected and then dropped from cIdsUpdate, so
                    // they are not looked up again.
                    listErrorDatas.Add(item);
                }
            }
            // 删除获取不到的数据
            cIdsUpdate.listAlterIds = cIdsUpdate.listAlterIds.Except(listErrorDatas).ToList();

            // Deletes need only the id and are added after all updates.
            foreach (string item in cIdsUpdate.listDelIds)
            {
                CMainUParamContent mainUContent = CMainUParamContent.createDel(item);
                ret.contents.Add(mainUContent);
            }

            return ret;
        }

        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread that created it, so cbUpdateTimer
        /// runs there.
        /// </summary>
        static System.Windows.Forms.Timer m_updateTimer;
        /// <summary>
        /// The handler is attached only once. Each call resets the interval and restarts the
        /// countdown, so repeated calls push the next sync back. Example: the default of 10 gives
        /// 10000 ms.
        /// </summary>
        public static void startUpdateTimer(int second = 10)
        {
            if (m_updateTimer == null)
            {
                m_updateTimer = new System.Windows.Forms.Timer();
                m_updateTimer.Tick += new EventHandler(cbUpdateTimer);
            }
            m_updateTimer.Interval = 1000 * second;
            m_updateTimer.Stop();
            m_updateTimer.Start();
        }
        public static void cbUpdateTimer(object sender, EventArgs e)
        {
            if (m_updateTimer != null)
            {
                // Stopping here makes the timer one-shot: another sync needs another
                // startUpdateTimer call.
                m_updateTimer.Stop();
            }
            if (ModelData.modelMain != null)
            {
                if (!ModelData.appConf.isConnServ())
                {
                    // Without a server connection, system notices are still fetched before the
                    // update thread starts.
                    CServFun.getSysNotice();
                }

                ModelData.modelMain.update();
            }
        }

        /// <summary>
        /// Records one completion on the line and stores a copy of its completion list.
        /// Dictionary.Add throws when that line id is already recorded.
        /// </summary>
        public void addCompOfDelItem(string classId, string itemId)
        {
            int index = data.FindIndex(m => m.tag.id == classId);
            if (index != -1)
            {
                int innerIndex = data[index].data.listLines.FindIndex(m => m.id == itemId);
                if (innerIndex != -1)
                {
                    data[index].data.listLines[innerIndex].AddCompleteItem();
                    ModelData.modelMain.dicCompleteOfDelLine.Add(itemId, data[index].data.listLines[innerIndex].completedList.ToList());
                }
            }
        }

        /// <summary>
        /// Completing a reminder re-arms it when it is still active. A time reminder moves to its
        /// next alarm. A Wi-Fi reminder is marked out of date or working, depending on
        /// bWifiOutdate. A line without an active reminder is simply marked completed.
        /// </summary>
        public void completeReminder(string classId, string itemId, bool bWifiOutdate = false)
        {
            int index = data.FindIndex(m => m.tag.id == classId);
            if (index != -1)
            {
                int innerIndex = data[index].data.listLines.FindIndex(m => m.id == itemId);
                if (innerIndex != -1)
                {
                    data[index].data.listLines[innerIndex].AddCompleteItem();
                    if (data[index].data.listLines[innerIndex].remindSetting != null
                        && data[index].data.listLines[innerIndex].remindSetting.actionType != (int)CHttp.eActionType.delete)
                    {
                        if (!String.IsNullOrEmpty(data[index].data.listLines[innerIndex].remindSetting.remindDateTime))
                        {
                            data[index].data.listLines[innerIndex].remindSetting.actionType = 2;

                            // DateTime.MinValue from getNextAlarm means there is no further alarm.
                            // The time strings are then emptied, the reminder is reset, and the
                            // line is marked completed.
                            DateTime dt = CAlarm.getNextAlarm(data[index].data.listLines[innerIndex]);

                            // 时间
                            data[index].data.listLines[innerIndex].remindSetting.remindRealDateTime =
                                data[index].data.listLines[innerIndex].remindSetting.remindTimeNotOutdate =
                                (dt == DateTime.MinValue) ? string.Empty : dt.ToString();

                            if (dt == DateTime.MinValue)
                            {
                                data[index].data.listLines[innerIndex].setRemindSetting((CRetMainContentTimer)null);
                                data[index].data.listLines[innerIndex].isCompleted = true;
                            }

                            // 清理延迟信息 沿用服务器的好像 bug 比较多
                            data[index].data.listLines[innerIndex].remindSetting.remindDelayTime = String.Empty;

                            data[index].data.listLines[innerIndex].initRemindStr();
                        }
                        else
                        {
                            data[index].data.listLines[innerIndex].remindSetting.actionType = 2;
                            data[index].data.listLines[innerIndex].remindSetting.remindWifiStatus = (bWifiOutdate) ? CRetUserItemDetail.RM_WF_ST_OT : CRetUserItemDetail.RM_WF_ST_WK;
                            data[index].data.listLines[innerIndex].remindSetting.bCurWifiRemind = true;
                        }

                        // 如果正处于该 TAG
                        if (data[index].tag.select)
                        {
                            // The operation list is refreshed only when the tag is the one on
                            // display.
                            CWin32Msg.sendMsgToMainTread(CWin32Msg.WM_UPDATE_OP_LIST_TIME, innerIndex);
                        }

                        // The edit is recorded in the working list, so the next save or upload
                        // sends the line.
                        if (!listAlterIds.Contains(data[index].data.listLines[innerIndex].id))
                        {
                            listAlterIds.Add(data[index].data.listLines[innerIndex].id);
                        }

                        CWin32Msg.sendMsgToMainTread(CWin32Msg.WM_REPLACE_ALARM, index, innerIndex);
                    }
                    else
                    {
                        data[index].data.listLines[innerIndex].isCompleted = true;
                        if (!listAlterIds.Contains(itemId))
                        {
                            listAlterIds.Add(itemId);
                        }
                        if (data[index].tag.select)
                        {
                            CWin32Msg.sendMsgToMainTread(CWin32Msg.WM_UPDATE_OP_LIST_TIME, innerIndex);
                        }

                        // This branch notifies the export data view instead of replacing an alarm.
                        CWin32Msg.sendMsgToMainTread(CWin32Msg.WM_UPDATE_EXPORT_DATA);
                    }
                }
            }
        }
        /// <summary>
        /// Only time-based reminders store the delay and get their alarm replaced. For other
        /// reminders, only the visible list is refreshed.
        /// </summary>
        public void delayReminder(string classId, string itemId, string strDelayTime)
        {
            int index = data.FindIndex(m => m.tag.id == classId);
            if (index != -1)
            {
                int innerIndex = data[index].data.listLines.FindIndex(m => m.id == itemId);
                if (innerIndex != -1)
                {
                    if (data[index].data.listLines[innerIndex].remindSetting != null)
                    {
                        if (!String.IsNullOrEmpty(data[index].data.listLines[innerIndex].remindSetting.remindDateTime))
                        {
                            data[index].data.listLines[innerIndex].remindSetting.actionType = 2;
                            data[index].data.listLines[innerIndex].remindSetting.remindDelayTime = strDelayTime;
                            data[index].data.listLines[innerIndex].initRemindStr();
                        }
                        
                        if (data[index].tag.select)
                        {
                            CWin32Msg.sendMsgToMainTread(CWin32Msg.WM_UPDATE_OP_LIST_TIME, innerIndex);
                        }
                        if (!String.IsNullOrEmpty(data[index].data.listLines[innerIndex].remindSetting.remindDateTime))
                        {
                            // This adds without checking for an existing entry. initUpAltIds
                            // removes repeats before any upload.
                            listAlterIds.Add(data[index].data.listLines[innerIndex].id);
                            CWin32Msg.sendMsgToMainTread(CWin32Msg.WM_REPLACE_ALARM, index, innerIndex);
                        }
                    }
                }
            }
        }


        // 获取 Line 
        public DataLine getLineItem(string classId, string itemId)
        {
            // Returns null when either the tag or the line id is missing. The search covers only
            // the given tag, not the whole model.
            DataLine ret = null;
            int index = data.FindIndex(m => m.tag.id == classId);
            if (index != -1)
            {
                int innerIndex = data[index].data.listLines.FindIndex(m => m.id == itemId);
                if (innerIndex != -1)
                {
                    ret = data[index].data.listLines[innerIndex];
                }
            }
            return ret;
        }
    }
}
