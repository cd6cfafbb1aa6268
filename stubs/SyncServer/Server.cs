// Stand-in for the notes sync server, which cannot be reached from here. It is a small HTTP server
// (HttpListener on 127.0.0.1) that keeps accounts, tokens, settings, notes and the other data the
// client asks for in one JSON data file of its own, and answers the client's endpoints in the
// client's envelope {code, msg, data} with the client's encryption. Third-party sign-in, the update
// list and the system notice are plain stand-ins (see Account.cs). It is not the real service.
//
//   mono SyncServer.exe --port 8090 --data /tmp/jyq-server.json [--user name:password]...
//                       [--min-version 1.2.3.4] [--notice "text"]
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;

namespace SyncServer
{
    /// <summary>An error answered as {code, msg} (plain, not encrypted).</summary>
    public class ServErr : Exception
    {
        public int code;
        public ServErr(int code, string msg) : base(msg) { this.code = code; }
    }

    /// <summary>A reply written as it is (a page, the update list), without envelope.</summary>
    public class RawReply
    {
        public string contentType;
        public string content;
        public RawReply(string contentType, string content) { this.contentType = contentType; this.content = content; }
    }

    /// <summary>One request as a handler sees it.</summary>
    public class Req
    {
        public Server server;
        public Data data;
        public HttpListenerRequest raw;
        public string method;
        /// <summary>Path without the leading "/", e.g. "note/sync".</summary>
        public string path;
        /// <summary>Terminal kind from the "timestamp" header ("jyqpc" for the PC client).</summary>
        public string kind;
        /// <summary>The account of the access token (null on routes without login and no valid token).</summary>
        public Account account;
        /// <summary>The decrypted body.</summary>
        public string body = string.Empty;
        /// <summary>The decrypted body parsed as a form (empty for a JSON body).</summary>
        public NameValueCollection form = new NameValueCollection();
        /// <summary>The decrypted body parsed as JSON when it is JSON, else null.</summary>
        public JToken json;
        public NameValueCollection query = new NameValueCollection();

        /// <summary>A value from the body's form, else from the query string.</summary>
        public string get(string name)
        {
            return form[name] ?? query[name];
        }
    }

    public partial class Server
    {
        /// <summary>Application key: the same placeholder as the client's CSecret.AesKey.</summary>
        public const string AesKey = "YOUR_AES_KEY";

        // The client's list of endpoints encrypted with the application key (CHttp).
        static readonly HashSet<string> s_appSecretUrls = new HashSet<string> { "user/isExist", "userInfo/noLogin",
            "user/register", "user/login", "user/safe/pwd/find", "tool/sendVCode", "tool/valideVCode", "tool/upload/img",
            "sys/notice", "user/login/oauth", "user/refreshAccessToken", "sys/terminal/list", "tool/oauthTempId",
            "tool/checkOAuthState" };

        class Route
        {
            public Func<Req, object> handler;
            public bool needLogin;
        }
        static readonly Dictionary<string, Route> s_routes = new Dictionary<string, Route>();

        /// <summary>
        /// Registers a handler for a path (without leading "/", any method). With needLogin a valid
        /// access token is required and req.account is set. The handler returns the reply's data
        /// (answered as {code:200, msg, data}, encrypted), a RawReply, or throws ServErr.
        /// </summary>
        public static void route(string path, Func<Req, object> handler, bool needLogin = true)
        {
            s_routes[path] = new Route { handler = handler, needLogin = needLogin };
        }

        static partial void registerNoteSync();
        static partial void registerWifiSync();
        static partial void registerTimeAxis();

        static Server()
        {
            registerAccount();
            registerNoteSync();
            registerWifiSync();
            registerTimeAxis();
        }

        public Data data;
        public string dataFile;
        public int port;
        HttpListener m_listener;

        public Server(int port, string dataFile)
        {
            this.port = port;
            this.dataFile = dataFile;
            data = File.Exists(dataFile) ? JsonConvert.DeserializeObject<Data>(File.ReadAllText(dataFile, Encoding.UTF8)) : null;
            if (data == null)
            {
                data = new Data();
            }
        }

        public static void Main(string[] args)
        {
            int port = 8090;
            string file = "syncserver-data.json";
            List<string> users = new List<string>();
            string minVersion = null, notice = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--data": file = args[i + 1]; break;
                    case "--user": users.Add(args[i + 1]); break;
                    case "--min-version": minVersion = args[i + 1]; break;
                    case "--notice": notice = args[i + 1]; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return;
                }
            }
            Server server = new Server(port, file);
            foreach (string u in users)
            {
                int c = u.IndexOf(':');
                server.data.addAccount(u.Substring(0, c), u.Substring(c + 1));
            }
            if (minVersion != null)
            {
                server.data.minClientVersion = minVersion;
            }
            if (notice != null)
            {
                server.data.notice = new Notice { id = DateTime.Now.Ticks.ToString(), content = notice };
            }
            server.save();
            server.start();
            Console.WriteLine("listening on http://127.0.0.1:" + port + "/  data " + Path.GetFullPath(file));
            Thread.Sleep(Timeout.Infinite);
        }

        public void start()
        {
            m_listener = new HttpListener();
            m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            m_listener.Start();
            Thread thread = new Thread(loop);
            thread.IsBackground = true;
            thread.Start();
        }

        public void stop()
        {
            HttpListener listener = m_listener;
            m_listener = null;
            if (listener != null)
            {
                listener.Close();
            }
        }

        void loop()
        {
            HttpListener listener = m_listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                try
                {
                    lock (data)
                    {
                        handle(ctx);
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
                finally
                {
                    ctx.Response.Close();
                }
            }
        }

        public void save()
        {
            string tmp = dataFile + ".tmp";
            data.beforeSave();
            File.WriteAllText(tmp, JsonConvert.SerializeObject(data, Formatting.Indented), new UTF8Encoding(false));
            if (File.Exists(dataFile))
            {
                File.Delete(dataFile);
            }
            File.Move(tmp, dataFile);
        }

        void handle(HttpListenerContext ctx)
        {
            HttpListenerRequest hr = ctx.Request;
            Req req = new Req { server = this, data = data, raw = hr, method = hr.HttpMethod };
            req.path = hr.Url.AbsolutePath.TrimStart('/');
            string query = hr.Url.Query.TrimStart('?');
            req.query = HttpUtility.ParseQueryString(query);
            req.kind = hr.Headers["timestamp"] ?? "web";
            string key = null;
            object reply;
            try
            {
                Route route;
                if (!s_routes.TryGetValue(req.path, out route))
                {
                    throw new ServErr(404, "接口不存在");
                }
                string clientVersion = hr.Headers["clientVersion"];
                if (clientVersion != null && !string.IsNullOrEmpty(data.minClientVersion) && compareVersion(clientVersion, data.minClientVersion) < 0)
                {
                    throw new ServErr(412, "当前版本过低，请更新到最新版本");
                }
                string token = hr.Headers["accessToken"];
                req.account = data.findByToken(token);
                if (route.needLogin && req.account == null)
                {
                    if (data.isOldToken(token))
                    {
                        throw new ServErr(411, "您的账号已在其他设备登录，请重新登录");
                    }
                    throw new ServErr(401, "请先登录");
                }
                // Same choice as the client's CHttp.encrypt: the path, without the query of a GET.
                key = (s_appSecretUrls.Contains(req.path) || req.account == null) ? AesKey : req.account.userKey;
                key = transformKey(key);
                using (StreamReader sr = new StreamReader(hr.InputStream, Encoding.UTF8))
                {
                    req.body = sr.ReadToEnd();
                }
                if (req.body.Length > 0 && hr.ContentType != null && hr.Headers["appId"] != null)
                {
                    try
                    {
                        req.body = Decrypt(req.body, key);
                    }
                    catch (Exception)
                    {
                        throw new ServErr(400, "数据解密失败");
                    }
                }
                if (req.body.TrimStart().StartsWith("{") || req.body.TrimStart().StartsWith("["))
                {
                    req.json = JToken.Parse(req.body);
                }
                else
                {
                    req.form = HttpUtility.ParseQueryString(req.body);
                }
                reply = route.handler(req);
                save();
            }
            catch (ServErr e)
            {
                reply = null;
                write(ctx, "application/json", JsonConvert.SerializeObject(new { code = e.code, msg = e.Message, data = (object)null }));
                return;
            }
            RawReply raw = reply as RawReply;
            if (raw != null)
            {
                write(ctx, raw.contentType, raw.content);
                return;
            }
            string json = JsonConvert.SerializeObject(new { code = 200, msg = "成功", data = reply });
            write(ctx, "text/plain", Encrypt(json, key));
        }

        static void write(HttpListenerContext ctx, string contentType, string content)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(content);
            ctx.Response.ContentType = contentType + "; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public static int compareVersion(string a, string b)
        {
            Version va, vb;
            if (Version.TryParse(a, out va) && Version.TryParse(b, out vb))
            {
                return va.CompareTo(vb);
            }
            return string.CompareOrdinal(a, b);
        }

        /// <summary>The client's key transformation (CHttp.encrypt): swap the ends, MD5, lower case.</summary>
        public static string transformKey(string key)
        {
            if (key.Length > 4)
            {
                key = key.Substring(key.Length - 2) + key.Substring(2, key.Length - 4) + key.Substring(0, 2);
                using (MD5 md5 = MD5.Create())
                {
                    key = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(key))).Replace("-", "").ToLower();
                }
            }
            return key;
        }

        // AES-256-CBC, PKCS7, random IV before the cipher text, Base64: as the client's CSecret.
        static Aes createAes(string key)
        {
            Aes aes = Aes.Create();
            byte[] k = new byte[32];
            byte[] src = Encoding.UTF8.GetBytes(key);
            Buffer.BlockCopy(src, 0, k, 0, Math.Min(src.Length, 32));
            aes.Key = k;
            return aes;
        }

        public static string Encrypt(string plain, string key)
        {
            using (Aes aes = createAes(key))
            {
                aes.GenerateIV();
                byte[] data = Encoding.UTF8.GetBytes(plain);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
                byte[] all = new byte[16 + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, all, 0, 16);
                Buffer.BlockCopy(cipher, 0, all, 16, cipher.Length);
                return Convert.ToBase64String(all);
            }
        }

        public static string Decrypt(string text, string key)
        {
            byte[] all = Convert.FromBase64String(text);
            using (Aes aes = createAes(key))
            {
                byte[] iv = new byte[16];
                Buffer.BlockCopy(all, 0, iv, 0, 16);
                aes.IV = iv;
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(all, 16, all.Length - 16));
            }
        }
    }
}
