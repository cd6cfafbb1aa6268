/*
 * Loads and saves per-user settings as JSON through CSerialize under the key userConf.
 * readFromFile logs and swallows read or parse errors and always returns an object with a non-null
 * cRetUserInfo. save writes the whole object.
 */
using jallaza.project.jyq.Tools;
using Newtonsoft.Json;
using System;

namespace jallaza.project.jyq.Models
{
    /// <summary>
    /// 用户配置，保存在当前用户的数据目录
    /// </summary>
    public class CUserConf
    {
        private const string FILE_NAME = "userConf";

        public CRetUserInfo cRetUserInfo = new CRetUserInfo();
        public string appId;
        /// <summary>
        /// 加密保存的密码（CSecret.pwdDecrypt解密）
        /// </summary>
        public string strPwd;
        public bool bAutoLanding;
        public DateTime dtLastLanding;

        public static CUserConf readFromFile()
        {
            CUserConf conf = null;
            try
            {
                string content = CSerialize.readContent(FILE_NAME);
                if (!string.IsNullOrEmpty(content))
                {
                    conf = JsonConvert.DeserializeObject<CUserConf>(content);
                }
            }
            catch (Exception e)
            {
                Log.Debug("CUserConf.readFromFile", e.Message);
            }
            if (conf == null)
            {
                conf = new CUserConf();
            }
            // An explicit null in the JSON replaces the field initializer, so it is restored here.
            if (conf.cRetUserInfo == null)
            {
                conf.cRetUserInfo = new CRetUserInfo();
            }
            return conf;
        }

        public void save()
        {
            CSerialize.WriteContent(FILE_NAME, JsonConvert.SerializeObject(this));
        }
    }
}
