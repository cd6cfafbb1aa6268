/*
 * Sends requests to a fixed server and returns a two-item list holding the reply text and the
 * secret used for that path. HttpPost strips a leading slash and chooses the secret with encrypt
 * from two static path lists. It encrypts non-empty POST bodies, then sends through HttpPostS or
 * CTlsClient according to CStaticData.bUseHttpClient. The Get and Post wrappers build the query
 * string or set the JSON type, then pass each reply to retFilter, which updates the connection
 * flag in ModelData.appConf. Separate helpers save web images to disk and make requests with no
 * secret.
 */
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace jallaza.project.jyq.Tools
{
    public class CHttp
    {
        /// <summary>
        /// 提醒设置的操作类型
        /// </summary>
        public enum eActionType
        {
            /// <summary>
            /// This is the only value the enum declares.
            /// </summary>
            delete = 3
        }
        /// <summary>
        /// 1 , 远端地址
        /// </summary>
        public static string s_Server = "https://windows.notes-service.example/";
        /// <summary>
        /// 1.2 , 使用appSecret做加密的URl
        /// </summary>
        private static List<string> m_listUrlAppSecret;
        /// <summary>
        /// 1.3 , 不使用任何Secret的URL
        /// </summary>
        private static List<string> m_listUrlNoSecret;
        //公共构造函数
        static CHttp()
        {
            // Paths are compared exactly, in the form they take after the leading slash is
            // stripped and the query removed. These paths use CSecret.AesKey; any other path uses
            // the user key when one is set.
            m_listUrlAppSecret = new List<string>() {"user/isExist",
            "userInfo/noLogin",
            "user/register",
            "user/login",
            "user/safe/pwd/find",
            "tool/sendVCode",
            "tool/valideVCode",
            "tool/upload/img",
            "sys/notice",
            "user/login/oauth",
            "user/refreshAccessToken",
            "sys/notice",
            "sys/terminal/list",
            "tool/oauthTempId",
            "tool/checkOAuthState"};
            // Starts empty, so as written no path skips the secret.
            m_listUrlNoSecret = new List<string>();
        }

        /// <summary>
        /// Matches the RemoteCertificateValidationCallback signature: it accepts a certificate only
        /// when no SSL policy errors were reported, and writes the certificate's name to the
        /// console either way.
        /// </summary>
        public static bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            Console.WriteLine("accept " + certificate.GetName());
            return errors == System.Net.Security.SslPolicyErrors.None;
        }
        /// <summary>
        /// 2.1 , 发消息到服务器公共接口
        /// </summary>
        public static List<string> HttpPost(string url, string postData, int timeOut = 0, string method = "POST", int nType = 0)
        {
            // Slot 0 holds the reply text and slot 1 holds the secret, so the returned list has
            // two entries.
            string[] retData = new string[2] { string.Empty, string.Empty };
            // Strips one leading slash so the path joins s_Server, which already ends with "/".
            // The same stripped path, without the query of a GET, is also the lookup key used by
            // encrypt.
            if (url.Count() > 1 && url.Substring(0, 1) == "/")
            {
                url = url.Substring(1);
            }
            string accessToken = "";
            // The token is read only when a user config exists and the app config holds a
            // non-empty token.
            if (ModelData.userConf != null && !string.IsNullOrEmpty(ModelData.appConf.accessToken))
            {
                accessToken = ModelData.appConf.accessToken;
                if (ModelData.userConf.appId != ModelData.s_appId)
                {
                    CRetData<object> retError = new CRetData<object>();
                    retError.code = 411;
                    retData[0] = CRetData<object>.stringify(retError);
                }
            }
            string strSecret = string.Empty;
            // The query is cut off before the lookup, so "sys/notice?id=1" is matched as
            // "sys/notice".
            encrypt(url.Split('?')[0], ref strSecret);

            try
            {
                string postDataTmp = postData;
                // A body is encrypted only for POST, only when it is non-empty, and only when a
                // secret was chosen; GET data travels in the URL without encryption.
                if (method == "POST" && !string.IsNullOrEmpty(postData) && !string.IsNullOrEmpty(strSecret))
                {
                    postDataTmp = CSecret.Encrypt(postData, strSecret);
                }

                if (CStaticData.bUseHttpClient)
                {
                    try
                    {
                        // This branch receives the full URL, while the CTlsClient calls receive
                        // only the relative path.
                        retData[0] = HttpPostS(s_Server + url, postDataTmp, timeOut, method, nType, accessToken);
                    }
                    catch (WebException wee)
                    {
                        // The fallback depends on the message text. A WebException that mentions
                        // "SSL/TLS" in any case clears the static flag, so this call and every
                        // later call go through CTlsClient.
                        if (wee.Message.IndexOf("SSL/TLS", StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            CStaticData.bUseHttpClient = false;
                            retData[0] = CTlsClient.getData(url, accessToken, postDataTmp, method);
                        }
                        else
                        {
                            throw wee;
                        }
                    }
                }
                else
                {
                    retData[0] = CTlsClient.getData(url, accessToken, postDataTmp, method);
                }
                retData[1] = strSecret;
            }
            catch (Exception e)
            {
                Log.Debug("HttpPostToServer", e);
                CRetData<object> retError = new CRetData<object>();
                retError.code = CRetData<object>.LOCAL_ERR_CODE;
                retError.msg = "无法连接到远程服务器";
                Log.Debug("HttpPostToServer", e.Message);
                retData[0] = CRetData<object>.stringify(retError);
                // Only network-level failures mark the connection as down; other exceptions are
                // logged without changing the flag.
                if (e is WebException || e is SocketException)
                {
                    ModelData.appConf.setConn(false);
                }
                // Rethrows after logging, so callers get the exception and not a return value.
                throw e;
            }
            return retData.ToList();
        }
        /// <summary>
        /// 2.1.0 , 发送部分，判断是post还是get
        /// </summary>
        private static string HttpPostS(string url, string postData, int timeOut = 0, string method = "POST", int nType = 0, string accessToken = "")
        {
            string responseString = string.Empty;
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = method;
            // A timeout of 0 means 20 seconds; any other value is taken as seconds, so 30 becomes
            // 30000 ms.
            if (timeOut == 0) { timeOut = 20; }
            req.Timeout = 1000 * timeOut;
            req.ContentType = "application/x-www-form-urlencoded";
            // nType 1 sends the body as JSON; any other value keeps form encoding.
            if (nType == 1)
            {
                req.ContentType = "application/json";
            }
            // The timestamp and signature headers carry fixed strings, and the accessToken header
            // is sent even when it is empty.
            req.Headers["appId"] = "YOUR_APP_ID";
            req.Headers["timestamp"] = "jyqpc";
            req.Headers["signature"] = "jyqpc";
            // The clientVersion header comes from the running application's product version.
            string clientVersion = Application.ProductVersion.ToString();
            req.Headers["clientVersion"] = clientVersion;
            req.Headers["accessToken"] = accessToken;
            // 发送数据
            Stream dataStream = null;
            HttpWebResponse res = null;

            string strSecret = string.Empty;
            encrypt(url, ref strSecret);

            // Only the exact string "POST" writes a body; GET sends headers only.
            if (method == "POST")
            {
                byte[] byteData = Encoding.UTF8.GetBytes(postData);
                req.ContentLength = byteData.Length;
                dataStream = req.GetRequestStream();
                dataStream.Write(byteData, 0, byteData.Length);
                dataStream.Close();
            }
            // GetResponse throws a WebException for an error status, and HttpPost catches it to
            // decide on the TLS fallback.
            res = (HttpWebResponse)req.GetResponse();
            if (res != null)
            {
                StreamReader sr = new StreamReader(res.GetResponseStream(), Encoding.UTF8);
                responseString = sr.ReadToEnd();
                sr.Close();
            }
            return responseString;
        }
        /// <summary>
        /// 2.1.1 判断应该使用的secret , 1.3为空 , 1.2是appsecret , 1.1是usersecret
        /// </summary>
        public static void encrypt(string subUrl, ref string strSecret)
        {
            // A path in the no-secret list leaves strSecret as the caller passed it.
            if (m_listUrlNoSecret.Contains(subUrl))
            {
                //1.3
            }
            else
            {
                // The app key is the default. Paths outside the app-secret list switch to the user
                // key when appConf holds one, and keep the app key otherwise.
                strSecret = CSecret.AesKey;
                if (!m_listUrlAppSecret.Contains(subUrl))
                {
                    //1.1
                    if (ModelData.appConf != null && !string.IsNullOrEmpty(ModelData.appConf.userKey))
                    {
                        strSecret = ModelData.appConf.userKey;
                    }
                }
                //将密码处理后作为密钥使用
                if (strSecret.Length > 4)
                {
                    strSecret = strSecret.Substring(strSecret.Length - 2) + strSecret.Substring(2, strSecret.Length - 4) + strSecret.Substring(0, 2);
                    strSecret = CEncryptUtil.Md532(strSecret);
                    strSecret = strSecret.ToLower();
                }
            }
        }
        /// <summary>
        /// 3.2 , post数据到服务器
        /// </summary>
        /// <param name="url">子域名地址</param>
        /// <param name="postData">post数据</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>远端返回值数组,encSecret随机秘钥,encContent加密主体内容</returns>
        public static List<string> HttpPostToServer(string url, string postData, int timeOut = 0)
        {
            // Sends a POST with the form content type, and the reply goes through retFilter before
            // it is returned.
            List<string> strVal = HttpPost(url, postData, timeOut, "POST");
            retFilter(strVal);
            return strVal;
        }
        /// <summary>
        /// 3.3 , post数据到服务器
        /// </summary>
        /// <param name="url">子域名地址</param>
        /// <param name="postData">post数据</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>远端返回值数组,encSecret随机秘钥,encContent加密主体内容</returns>
        public static List<string> HttpGetToServer(string url, string postData, int timeOut = 0)
        {
            // The data becomes a query string, so url "note/list" with data "page=1" requests
            // "note/list?page=1"; HttpPost drops the query again before the secret lookup.
            List<string> strVal = HttpPost(url + ((string.IsNullOrEmpty(postData)) ? string.Empty : ("?" + postData)), string.Empty, timeOut, "GET");
            retFilter(strVal);
            return strVal;
        }
        /// <summary>
        /// 3.4 , post数据到服务器
        /// </summary>
        /// <param name="url">子域名地址</param>
        /// <param name="postData">post数据</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>远端返回值数组,encSecret随机秘钥,encContent加密主体内容</returns>
        public static List<string> HttpPostToServerJson(string url, string postData, int timeOut = 0)
        {
            // Works like HttpPostToServer but with the JSON content type; the body is still
            // encrypted when a secret applies.
            List<string> strVal = HttpPost(url, postData, timeOut, "POST", 1);
            retFilter(strVal);
            return strVal;
        }
        /// <summary>
        /// 3.5 , post数据到服务器
        /// </summary>
        /// <param name="url">子域名地址</param>
        /// <param name="postData">post数据</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>远端返回值数组,encSecret随机秘钥,encContent加密主体内容</returns>
        public static List<string> HttpGetToServerJson(string url, string postData, int timeOut = 0)
        {
            // Builds the query the same way as HttpGetToServer, but with the JSON content type.
            List<string> strVal = HttpPost(url + ((string.IsNullOrEmpty(postData)) ? string.Empty : ("?") + postData), string.Empty, timeOut, "GET", 1);
            retFilter(strVal);
            return strVal;
        }
        /// <summary>
        /// 3.9 , post消息后处理，判断是否是单底盘登录或者其他状况
        /// </summary>
        public static void retFilter(List<string> strVal)
        {
            // CRetData.getData reads the reply from the list. A success marks the connection as
            // up, and any other code leaves the flag as it was.
            CRetData<object> rt = CRetData<object>.getData(strVal);
            if (rt.code == CRetData<object>.SUCCESS_CODE)
            {
                ModelData.appConf.setConn(true);
            }
            if (rt.code == 411)
            {
                // Code 411 posts message 1299 to the main thread; this check runs separately from
                // the success check above.
                CWin32Msg.sendMsgToMainTread(1299);
            }
        }
        public static string SaveImageFromWeb(string imgUrl, string path, string fileName)
        {
            // Hands the whole download to CTlsClient.
            return CTlsClient.SaveImageFromWeb(imgUrl, path, fileName);
        }
        public static string SaveImageFromWebP(string imgUrl, string path, string fileName)
        {
            // An empty path is rejected before any request is made.
            if (path.Equals(""))
            {
                throw (new Exception("未指定保存文件的路径"));
            }

            // Adds a trailing "/" so that path + fileName names a file inside that folder.
            path += "/";

            // The default name is the last URL segment, saved without its own extension. The
            // extension is chosen separately below and appended.
            String name = (imgUrl.ToString()).Substring(imgUrl.ToString().LastIndexOf("/") + 1);
            String formatLast = ".jpg";
            string[] formate = { ".jpg", ".jpeg", ".png", ".gif", ".bmp" };
            // The extension is found from the last "." anywhere in the URL, and the download block
            // below runs only when that dot comes after the first character.
            int formateIndex = imgUrl.ToString().LastIndexOf(".");
            String tmpName = String.Empty;
            //查看是否有后缀如果无后缀，那么设置为默认的.jpg格式
            //如果有，则判断文件格式是否是
            //.jpg;.jpeg;.png;.gif;.bmp
            //以上的格式，不然设置成默认的.jpg格式
            if (formateIndex > 0)
            {
                string formatn = imgUrl.ToString().Substring(formateIndex);
                // A match keeps the URL's own text, case included, so "pic.PNG" saves as ".PNG".
                // Reaching ".bmp" with no match replaces the extension, so "pic.webp" saves as
                // ".jpg".
                foreach (string t in formate)
                {
                    if (formatn.ToLower().Equals(t))
                    {
                        //格式正确
                        break;
                    }
                    if (t.Equals(".bmp"))
                    {
                        //格式不正确
                        formatn = formatLast;
                    }
                }
                {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(imgUrl);
                // The image request uses a fixed user agent and a 10-second timeout.
                req.UserAgent = "Mozilla/6.0 (MSIE 6.0; Windows NT 5.1; Natas.Robot)";
                req.Timeout = 10000;
                using (WebResponse res = req.GetResponse())
                {
                    using (Stream stream = res.GetResponseStream())
                    {
                    {
                    if (res.ContentType.ToLower().StartsWith("image/"))
                    {
                        byte[] arrbyte = new byte[1024];
                        // ContentLength is -1 when the server sends no length; the loop below then
                        // reads until the stream ends.
                        int imglength = (int)(res.ContentLength);
                        int startp = 0;

                        // An empty fileName takes the URL's last segment, minus its extension.
                        if (fileName == "")//如果函数参数文件名字为空那么设置name为url里的文件名
                        //否则使用参数文件名进行保存
                        {
                            fileName = Path.GetFileNameWithoutExtension(name);
                        }
                        string fullBase = Path.GetFullPath(path);
                        string fullFile = Path.GetFullPath(path + fileName + formatn);
                        // Rejects a name that resolves outside path, such as a fileName of "..\x",
                        // before any folder or file is created.
                        if (!fullFile.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
                        {
                            stream.Close();
                            res.Close();
                            throw (new Exception("文件保存路径不在指定目录内"));
                        }
                        //如果路径不存在那么就创建按当前指定的文件路径
                        if (!System.IO.Directory.Exists(path))
                        {
                            System.IO.Directory.CreateDirectory(path);
                        }
                        // FileMode.Create overwrites an existing file with the same name.
                        using (FileStream fstream = new FileStream(path + fileName + formatn, FileMode.Create))//创建文件方
                        {
                        while (imglength < 0 || startp < imglength)
                        {
                            int nRead = stream.Read(arrbyte, 0, 1024);
                            // A read of zero bytes means the stream has ended, which also stops a
                            // download that falls short of ContentLength.
                            if (nRead <= 0) break;
                            fstream.Write(arrbyte, 0, nRead);
                            startp += nRead;
                        }
                        fstream.Close();
                        }
                        stream.Close();
                        res.Close();

                        // The returned name is set only after the file is written.
                        tmpName = fileName + formatn;
                    }
                    }
                    }
                }
                }
            }
            return tmpName;
        }

        /// <summary>
        /// 获得一个无密钥保护的链接
        /// </summary>
        /// <param name="url">链接url</param>
        /// <param name="postData">数据</param>
        /// <param name="timeOut">超时时间</param>
        /// <param name="method">方法，默认get方式</param>
        /// <param name="nType">类型，0是直接postdata，1是json格式</param>
        /// <returns></returns>
        public static string HttpPostNoSecret(string url, string postData = "", int timeOut = 0, string method = "Get", int nType = 0)
        {
            string responseString = string.Empty;
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = method;
            // Unlike HttpPostS, a timeout of 0 keeps HttpWebRequest's default timeout.
            if (timeOut != 0) { req.Timeout = 1000 * timeOut; }
            req.ContentType = "application/x-www-form-urlencoded";
            if (nType == 1)
            {
                req.ContentType = "application/json";
            }
            Stream dataStream = null;
            HttpWebResponse res = null;
            try
            {
                // The comparison is case-sensitive, so the default "Get", like any method other
                // than "POST", sends no body.
                if (method == "POST")
                {
                    byte[] byteData = Encoding.UTF8.GetBytes(postData);
                    req.ContentLength = byteData.Length;
                    dataStream = req.GetRequestStream();
                    dataStream.Write(byteData, 0, byteData.Length);
                    dataStream.Close();
                }
                res = (HttpWebResponse)req.GetResponse();
                if (res != null)
                {
                    StreamReader sr = new StreamReader(res.GetResponseStream(), Encoding.UTF8);
                    responseString = sr.ReadToEnd();
                    sr.Close();
                }
            }
            catch (Exception) { }
            
            // An empty string means the request failed or the reply was empty, because exceptions
            // are swallowed above.
            return responseString;
        }
    }
}
