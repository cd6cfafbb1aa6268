/*
 * Wraps the account, third-party login and notice endpoints. Each public method builds a form body
 * (a GET query for the info and notice calls), sends it through CHttp via request, and returns a
 * CRetData. Exceptions during a request become code 900 replies here, and bad replies become 900
 * in CRetData.getData. The request methods therefore return instead of throwing, and callers must
 * check the code. getSysNotice then uses the result to update appConf and show a message.
 */
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;
using System;
using System.Collections.Generic;

namespace jallaza.project.jyq.Tools
{
    /// <summary>
    /// 账号、第三方登录、系统公告等服务器接口
    /// </summary>
    public class CServFun
    {
        /// <summary>
        /// 系统公告
        /// </summary>
        private class CSysNotice
        {
            public string id;
            public string title;
            public string content;
        }

        /// <summary>
        /// 发送请求，连接失败时返回900（isLocalErr）
        /// </summary>
        private static CRetData<T> request<T>(string url, string param, bool bGet = false)
        {
            // Any exception from CHttp or from parsing, not only network errors, becomes the local
            // error code, so the result always has the same shape.
            try
            {
                List<string> ret = bGet ? CHttp.HttpGetToServer(url, param) : CHttp.HttpPostToServer(url, param);
                return CRetData<T>.getData(ret);
            }
            catch (Exception e)
            {
                Log.Debug("CServFun " + url, e.Message);
                CRetData<T> ret = new CRetData<T>();
                ret.code = CRetData<T>.LOCAL_ERR_CODE;
                ret.msg = "无法连接到远程服务器";
                return ret;
            }
        }

        /// <summary>
        /// null becomes an empty value. Characters such as &amp; or = in user input are escaped so
        /// they do not split the form body.
        /// </summary>
        private static string esc(string str)
        {
            return Uri.EscapeDataString(str ?? string.Empty);
        }

        public static CRetData<CRetLogin> login(string userName, string pwd)
        {
            return request<CRetLogin>("user/login", "userName=" + esc(userName) + "&pwd=" + esc(pwd));
        }

        /// <summary>
        /// 用appConf.accessToken换取新的accessToken
        /// </summary>
        public static CRetData<CRetLogin> refreshAccessToken()
        {
            // Sends an empty body. Which token gets exchanged is not part of these parameters.
            return request<CRetLogin>("user/refreshAccessToken", string.Empty);
        }

        public static CRetData<CRetUserInfo> getUserInfo()
        {
            return request<CRetUserInfo>("user/info", string.Empty, true);
        }

        /// <summary>
        /// 1是QQ，2是微信
        /// </summary>
        public static string getOauthName(int oauthType)
        {
            // Any value other than 2 maps to qq, including unknown types such as 0 or 3.
            return oauthType == 2 ? "wx" : "qq";
        }

        /// <summary>
        /// 第三方登录用的临时id
        /// </summary>
        public static CRetData<string> getServTmpId(int oauthType)
        {
            return request<string>("tool/oauthTempId", "oauthType=" + getOauthName(oauthType));
        }

        public static CRetData<CRetThdLoginStatus> getThirdLoginStatus(int oauthType, string tmpId, bool bLogin)
        {
            // bLogin chooses between a login check and an account-binding check on the same
            // endpoint. tmpId is the id obtained earlier from getServTmpId.
            return request<CRetThdLoginStatus>("tool/checkOAuthState", "oauthType=" + getOauthName(oauthType) + "&clientId=" + esc(tmpId) + "&type=" + (bLogin ? "login" : "bind"));
        }

        public static CRetData<CRetLogin> loginThird(int oauthType, string openId)
        {
            return request<CRetLogin>("user/login/oauth", "oauthType=" + getOauthName(oauthType) + "&openId=" + esc(openId));
        }

        /// <summary>
        /// 取得系统公告，没有显示过的显示一次
        /// </summary>
        public static void getSysNotice()
        {
            CRetData<CSysNotice> ret = request<CSysNotice>("sys/notice", string.Empty, true);
            // A notice is shown only when its id is non-empty and differs from the stored
            // noticeId. Storing and saving the id before showing the notice keeps a later call
            // from showing it again.
            if (ret.isSucc() && ret.data != null && !string.IsNullOrEmpty(ret.data.id) && ret.data.id != ModelData.appConf.noticeId)
            {
                ModelData.appConf.noticeId = ret.data.id;
                ModelData.appConf.save();
                // With no title only the content is shown. Otherwise the title and content are
                // joined with a line break.
                FormFactory.showMsg(FormFactory.getMainForm(), string.IsNullOrEmpty(ret.data.title) ? ret.data.content : ret.data.title + "\r\n" + ret.data.content, null, 0, false);
            }
        }
    }
}
