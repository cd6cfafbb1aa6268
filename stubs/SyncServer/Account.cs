// Part of the sync server stand-in (see Server.cs): the data file's model, accounts and tokens,
// login, user info, settings, the system notice, the update list and a plain stand-in for the
// third-party (QQ/WeChat) sign-in page, whose confirm step binds the temporary id to an account.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace SyncServer
{
    public class Notice
    {
        public string id;
        public string title;
        public string content;
    }

    public class UpdateFile
    {
        public string path;
        public string lastver;
        public long size;
    }

    public class OAuthTmp
    {
        public string oauthType;
        public int status;
        public string openId;
    }

    public class Account
    {
        public string userName;
        public string pwd;
        public string userId;
        public string userKey;
        public string avatar = string.Empty;
        public string lockScreenPassword = string.Empty;
        /// <summary>Terminal kind -> its one valid access token.</summary>
        public Dictionary<string, string> tokens = new Dictionary<string, string>();
        /// <summary>Third-party ids bound to this account ("qq:..." / "wx:...").</summary>
        public List<string> openIds = new List<string>();
        /// <summary>The account's data version, raised by every change.</summary>
        public int version;
        /// <summary>Settings as the client sends them (user/sysSet/modify), with the version they were changed at.</summary>
        public JObject settings;
        public int settingsVersion;
        public int userInfoVersion;
        /// <summary>Data other parts of the server keep for the account (see get).</summary>
        public Dictionary<string, JToken> ext = new Dictionary<string, JToken>();
        [JsonIgnore]
        Dictionary<string, object> m_live = new Dictionary<string, object>();

        /// <summary>
        /// The object kept under key (read from the data file once, then the same instance);
        /// changes to it are written with the data file after the request.
        /// </summary>
        public T get<T>(string key) where T : class, new()
        {
            object o;
            if (!m_live.TryGetValue(key, out o))
            {
                JToken t;
                o = ext.TryGetValue(key, out t) ? t.ToObject<T>() : new T();
                m_live[key] = o;
            }
            return (T)o;
        }

        public void beforeSave()
        {
            foreach (KeyValuePair<string, object> kv in m_live)
            {
                ext[kv.Key] = JToken.FromObject(kv.Value);
            }
        }

        /// <summary>A new token for the terminal kind; the one it replaces goes to data.oldTokens.</summary>
        public string newToken(string kind, Data data)
        {
            string old;
            if (tokens.TryGetValue(kind, out old))
            {
                data.oldTokens.Add(old);
            }
            tokens[kind] = Guid.NewGuid().ToString("N");
            return tokens[kind];
        }
    }

    public class Data
    {
        /// <summary>Clients older than this get code 412 (forced update).</summary>
        public string minClientVersion = string.Empty;
        public Notice notice;
        /// <summary>The update list served at update/list.xml.</summary>
        public List<UpdateFile> updateFiles = new List<UpdateFile>();
        public Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        /// <summary>Replaced tokens: a request with one of them gets 411.</summary>
        public List<string> oldTokens = new List<string>();
        public Dictionary<string, OAuthTmp> oauth = new Dictionary<string, OAuthTmp>();

        public Account addAccount(string userName, string pwd)
        {
            Account a;
            if (!accounts.TryGetValue(userName, out a))
            {
                a = new Account { userName = userName, userId = (accounts.Count + 10001).ToString(), userKey = Guid.NewGuid().ToString("N") };
                accounts[userName] = a;
            }
            a.pwd = pwd;
            return a;
        }

        public Account findByToken(string token)
        {
            return string.IsNullOrEmpty(token) ? null : accounts.Values.FirstOrDefault(a => a.tokens.ContainsValue(token));
        }

        public bool isOldToken(string token)
        {
            return !string.IsNullOrEmpty(token) && oldTokens.Contains(token);
        }

        public void beforeSave()
        {
            foreach (Account a in accounts.Values)
            {
                a.beforeSave();
            }
        }
    }

    public partial class Server
    {
        static object loginReply(Req req, Account a)
        {
            return new { accessToken = a.newToken(req.kind, req.data), userKey = a.userKey };
        }

        static string html(string body)
        {
            return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>第三方登录</title></head><body>" + body + "</body></html>";
        }

        static void registerAccount()
        {
            route("user/login", req =>
            {
                Account a;
                if (!req.data.accounts.TryGetValue(req.get("userName") ?? string.Empty, out a) || a.pwd != req.get("pwd"))
                {
                    throw new ServErr(402, "用户名或密码错误");
                }
                return loginReply(req, a);
            }, false);
            route("user/refreshAccessToken", req =>
            {
                if (req.account == null)
                {
                    throw new ServErr(401, "登录已过期，请重新登录");
                }
                return loginReply(req, req.account);
            }, false);
            route("user/info", req => new { userId = req.account.userId, userName = req.account.userName, avatar = req.account.avatar, lockScreenPassword = req.account.lockScreenPassword });
            route("user/sysSet", req => req.account.settings);
            route("user/sysSet/modify", req =>
            {
                Account a = req.account;
                a.version++;
                a.settingsVersion = a.version;
                if (a.settings == null)
                {
                    a.settings = new JObject();
                }
                foreach (string k in req.form.AllKeys.Where(k => k != null))
                {
                    a.settings[k] = req.form[k];
                }
                a.settings["version"] = a.version.ToString();
                return new { result = true, version = a.version.ToString() };
            });
            route("sys/notice", req => req.data.notice, false);
            route("update/list.xml", req =>
            {
                StringBuilder sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<updateFiles>\r\n");
                foreach (UpdateFile f in req.data.updateFiles)
                {
                    sb.AppendFormat("  <file path=\"{0}\" lastver=\"{1}\" size=\"{2}\" />\r\n", WebUtility.HtmlEncode(f.path), WebUtility.HtmlEncode(f.lastver), f.size);
                }
                return new RawReply("text/xml", sb.Append("</updateFiles>\r\n").ToString());
            }, false);

            // 第三方登录：临时id、授权页面（代替QQ/微信的授权）、确认、状态查询、登录
            route("tool/oauthTempId", req =>
            {
                string id = Guid.NewGuid().ToString("N");
                req.data.oauth[id] = new OAuthTmp { oauthType = req.get("oauthType") };
                return id;
            }, false);
            route("oauth/jump", req =>
            {
                string id = WebUtility.HtmlEncode(req.get("clientId"));
                return new RawReply("text/html", html("<h3>第三方登录（" + WebUtility.HtmlEncode(req.get("oauthType")) + "）</h3>"
                    + "<p>此页代替第三方授权页面：输入要登录的账号和密码，确认后客户端完成登录。</p>"
                    + "<form method=\"post\" action=\"/oauth/confirm\"><input type=\"hidden\" name=\"clientId\" value=\"" + id + "\">"
                    + "账号 <input name=\"userName\"> 密码 <input name=\"pwd\" type=\"password\"> <input type=\"submit\" value=\"确认授权\"></form>"));
            }, false);
            route("oauth/confirm", req =>
            {
                OAuthTmp tmp;
                Account a;
                if (!req.data.oauth.TryGetValue(req.get("clientId") ?? string.Empty, out tmp))
                {
                    return new RawReply("text/html", html("<p>授权已失效，请在客户端重新发起。</p>"));
                }
                if (!req.data.accounts.TryGetValue(req.get("userName") ?? string.Empty, out a) || a.pwd != req.get("pwd"))
                {
                    return new RawReply("text/html", html("<p>账号或密码错误，请返回重试。</p>"));
                }
                tmp.status = 1;
                tmp.openId = tmp.oauthType + ":" + a.userId;
                if (!a.openIds.Contains(tmp.openId))
                {
                    a.openIds.Add(tmp.openId);
                }
                return new RawReply("text/html", html("<p>授权成功，请返回客户端。</p><script>try{window.external.doFinish();}catch(e){}</script>"));
            }, false);
            route("tool/checkOAuthState", req =>
            {
                OAuthTmp tmp;
                if (!req.data.oauth.TryGetValue(req.get("clientId") ?? string.Empty, out tmp))
                {
                    throw new ServErr(404, "授权已失效");
                }
                return new { status = tmp.status, openId = tmp.openId };
            }, false);
            route("user/login/oauth", req =>
            {
                string openId = req.get("openId");
                Account a = req.data.accounts.Values.FirstOrDefault(m => !string.IsNullOrEmpty(openId) && m.openIds.Contains(openId));
                if (a == null)
                {
                    throw new ServErr(403, "该第三方账号未绑定");
                }
                // 临时id用过即删
                foreach (string k in req.data.oauth.Where(m => m.Value.openId == openId).Select(m => m.Key).ToList())
                {
                    req.data.oauth.Remove(k);
                }
                return loginReply(req, a);
            }, false);
        }
    }
}
