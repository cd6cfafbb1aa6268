/*
 * Keeps app-wide state shared by all users as JSON in a file named appConf under the root data
 * path: saved accounts, the last login, guest-mode and window flags, and the last shown notice.
 * readFromFile always returns an object and falls back to defaults, and save writes the whole
 * object back. The access token, login flag and connection flag are not written, so they start
 * empty after every load and are set at runtime. userKey is stored raw but read as the fixed local
 * key while in guest mode.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace jallaza.project.jyq.Models
{
    /// <summary>
    /// 程序配置（登录状态、保存的账号等），保存在数据目录的公共部分，不分用户
    /// </summary>
    public class CAppConf
    {
        /// <summary>
        /// 本地（免登录）用户固定使用的userKey
        /// </summary>
        public const string LOCAL_USER_KEY = "local";
        private const string FILE_NAME = "appConf";

        /// <summary>
        /// 保存的账号
        /// </summary>
        public class CInfoNoLogin
        {
            public string userName;
            public string userId;
            public string accessTokenS;
            public bool bAutoLanding;
            public bool bRemindPwd;
            public bool bTokenOutdate;

            /// <summary>
            /// An entry counts only when it has a non-empty user name; the other fields may be
            /// blank.
            /// </summary>
            public bool isValid()
            {
                return !string.IsNullOrEmpty(userName);
            }
        }

        public List<CInfoNoLogin> listInfoNoLogin = new List<CInfoNoLogin>();
        public string lastLoginName;
        public string userId;
        public bool bAutoLoginSel;
        /// <summary>
        /// 选择了免登录（游客模式）
        /// </summary>
        public bool bNotLoginClick;
        public DateTime dtNotLoginClick;
        public bool bLockSide;
        public bool bCloseButtonMin;
        /// <summary>
        /// 已经显示过的系统公告id
        /// </summary>
        public string noticeId;
        /// <summary>
        /// Serialized under the name userKey while the public property is ignored, so the file
        /// holds the server's key and never the local constant.
        /// </summary>
        [JsonProperty("userKey")]
        private string m_userKey;
        [JsonIgnore]
        public string accessToken;
        [JsonIgnore]
        public bool bLogin;
        /// <summary>
        /// Private and unattributed, so Newtonsoft skips it and it is false after every
        /// readFromFile.
        /// </summary>
        private bool m_bConn;

        /// <summary>
        /// 本地用户时为固定值，登录用户为服务器给的userKey
        /// </summary>
        [JsonIgnore]
        public string userKey
        {
            // Example: with bNotLoginClick true and bLogin false this returns the local key even
            // when a server key is stored.
            get { return isLocalUser() ? LOCAL_USER_KEY : m_userKey; }
            set { m_userKey = value; }
        }

        public bool isLogin()
        {
            return bLogin;
        }

        public bool isLocalUser()
        {
            // A login overrides guest mode without clearing bNotLoginClick.
            return bNotLoginClick && !bLogin;
        }

        public bool isConnServ()
        {
            return m_bConn;
        }

        public void setConn(bool bConn)
        {
            m_bConn = bConn;
        }

        /// <summary>
        /// 清除登录状态，保存的账号不变
        /// </summary>
        public void clear()
        {
            // Changes memory only; call save to persist.
            bLogin = false;
            accessToken = string.Empty;
            m_userKey = string.Empty;
            userId = string.Empty;
            lastLoginName = string.Empty;
        }

        public static string getPath()
        {
            return Tools.CSerialize.getRootPath();
        }

        public static CAppConf readFromFile()
        {
            CAppConf conf = null;
            string file = Path.Combine(getPath(), FILE_NAME);
            try
            {
                if (File.Exists(file))
                {
                    conf = JsonConvert.DeserializeObject<CAppConf>(File.ReadAllText(file, Encoding.UTF8));
                }
            }
            catch (Exception e)
            {
                Tools.Log.Debug("CAppConf.readFromFile", e.Message);
            }
            // A missing file, a parse error or a JSON null all end here with defaults.
            if (conf == null)
            {
                conf = new CAppConf();
            }
            // An explicit null in the JSON replaces the field initializer, so the list is restored
            // here.
            if (conf.listInfoNoLogin == null)
            {
                conf.listInfoNoLogin = new List<CInfoNoLogin>();
            }
            return conf;
        }

        public void save()
        {
            lock (this)
            {
                // Creates the directory first so the first save does not fail on a missing folder.
                Directory.CreateDirectory(getPath());
                File.WriteAllText(Path.Combine(getPath(), FILE_NAME), JsonConvert.SerializeObject(this), Encoding.UTF8);
            }
        }
    }
}
