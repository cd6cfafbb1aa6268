/*
 * Static holders for the loaded configuration and note data used across the app. initData loads
 * them in order: app config, user config, settings from file, then note data chosen by guest or
 * logged-in mode.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace jallaza.project.jyq.Models
{
    /// <summary>
    /// 全局数据
    /// </summary>
    public class ModelData
    {
        public static CSetting setting;
        public static ModelMain modelMain;
        public static CAppConf appConf;
        public static CUserConf userConf;
        public static CCompleteData completeData;
        public static CWifiData wifiData = new CWifiData();
        public static CTimeAxisData timeAxis;
        public static string s_appId;
        public static bool m_bLoginAutoFill;

        /// <summary>
        /// 读取应用配置（只在第一次）、用户配置、设置和本地的笔记数据。
        /// 没有数据时建一个默认分类
        /// </summary>
        public static void initData()
        {
            // Read only once, so the login state held in memory survives later calls.
            if (appConf == null)
            {
                appConf = CAppConf.readFromFile();
            }
            userConf = CUserConf.readFromFile();
            CSetting.updateSetting((int)SETTING_UPDATE_FLAG.FROM_FILE);

            // 本地用户只保存 mainDataOri，登录用户保存 mainDataCur 和 mainAlter
            modelMain = ModelMain.getDataFromFile(appConf.isLocalUser() ? 0 : 1);
            // The new category is selected, so getCurTagIndex finds it.
            if (modelMain.data.Count() == 0)
            {
                modelMain.data.Add(new ModelTagAndData() { tag = new ModelTag() { text = "默认", select = true } });
            }
        }

        public static int getCurTagIndex()
        {
            // Returns -1 when no category is selected.
            return modelMain.data.FindIndex(m => m.tag.select);
        }

        public static List<ModelTag> getTags()
        {
            return modelMain.getTags();
        }

        // 分类 id 到背景色
        public static Dictionary<string, Color> getTagsBColorMap()
        {
            Dictionary<string, Color> ret = new Dictionary<string, Color>();
            foreach (ModelTagAndData d in modelMain.data)
            {
                // Duplicate ids keep the last color.
                ret[d.tag.id] = d.tag.bgColor;
            }
            return ret;
        }
    }
}
