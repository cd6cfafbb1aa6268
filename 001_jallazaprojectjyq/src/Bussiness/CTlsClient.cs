/*
 * HTTP client used after the default connection has failed on SSL/TLS. Each call first sets
 * process-wide TLS protocols and the certificate callback. getData then sends a form-encoded
 * request to CHttp.s_Server with fixed headers and returns the body as text. SaveImageFromWeb
 * applies the same TLS setup before calling CHttp.SaveImageFromWebP.
 */
using jallaza.project.jyq.Tools;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Windows.Forms;

namespace jallaza.project.jyq.Bussiness
{
    /// <summary>
    /// 默认连接出现SSL/TLS错误后使用：明确指定TLS版本并用CHttp.CheckValidationResult校验证书
    /// </summary>
    class CTlsClient
    {
        private static void initTls()
        {
            // ServicePointManager settings apply to the whole AppDomain, so every later
            // HttpWebRequest in the process uses them too.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CHttp.CheckValidationResult);
        }

        public static string getData(string subUrl, string accessToken, string postData, string method)
        {
            initTls();
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(CHttp.s_Server + subUrl);
            req.Method = method;
            // Timeout is 20 seconds.
            req.Timeout = 20000;
            req.ContentType = "application/x-www-form-urlencoded";
            req.Headers["appId"] = "YOUR_APP_ID";
            req.Headers["timestamp"] = "jyqpc";
            req.Headers["signature"] = "jyqpc";
            req.Headers["clientVersion"] = Application.ProductVersion.ToString();
            req.Headers["accessToken"] = accessToken;
            // A body is written only for POST; a null postData sends an empty body with
            // ContentLength 0.
            if (method == "POST")
            {
                byte[] byteData = Encoding.UTF8.GetBytes(postData ?? string.Empty);
                req.ContentLength = byteData.Length;
                using (Stream dataStream = req.GetRequestStream())
                {
                    dataStream.Write(byteData, 0, byteData.Length);
                }
            }
            // GetResponse throws WebException on error status codes, so only successful bodies are
            // returned, read whole as UTF-8.
            using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
            using (StreamReader sr = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
            {
                return sr.ReadToEnd();
            }
        }

        public static string SaveImageFromWeb(string imgUrl, string path, string fileName)
        {
            initTls();
            return CHttp.SaveImageFromWebP(imgUrl, path, fileName);
        }
    }
}
