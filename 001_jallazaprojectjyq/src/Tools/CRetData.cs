/*
 * Models a server reply made of code, msg and data, and builds it from raw HTTP results. getData
 * takes the response text and the request key, decrypts the text with CSecret when it is not plain
 * JSON, and then deserializes it with Json.NET. An empty, undecryptable or unparseable reply
 * becomes a local error with code 900, so callers only need to test the code.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace jallaza.project.jyq.Tools
{
    /// <summary>
    /// 服务器返回值 {code, msg, data}
    /// </summary>
    public class CRetData<T>
    {
        public const int SUCCESS_CODE = 200;
        /// <summary>
        /// 无法连接服务器（本地错误）
        /// </summary>
        public const int LOCAL_ERR_CODE = 900;
        /// <summary>
        /// 当前客户端版本过低，必须更新
        /// </summary>
        public const int FORCE_UPDATE_CODE = 412;

        public int code;
        public string msg;
        public T data;

        /// <summary>
        /// response[0] 是返回内容，response[1] 是请求所用的密钥；不是明文json时用密钥解密
        /// </summary>
        public static CRetData<T> getData(List<string> response)
        {
            CRetData<T> ret = null;
            // A null or empty list gives no content, which falls through to the local error.
            string content = (response != null && response.Count > 0) ? response[0] : null;
            if (!string.IsNullOrEmpty(content))
            {
                content = content.Trim();
                try
                {
                    // Text that starts with '{' is treated as plain JSON. Anything else is treated
                    // as ciphertext, but only when a non-empty key is present in response[1].
                    if (!content.StartsWith("{") && response.Count > 1 && !string.IsNullOrEmpty(response[1]))
                    {
                        content = CSecret.Decrypt(content, response[1]);
                    }
                    ret = JsonConvert.DeserializeObject<CRetData<T>>(content);
                }
                catch (Exception e)
                {
                    Log.Debug("CRetData.getData", e.Message);
                }
            }
            // Also covers JSON that deserializes to null, such as the literal null.
            if (ret == null)
            {
                ret = new CRetData<T>();
                ret.code = LOCAL_ERR_CODE;
                ret.msg = "服务器返回数据错误";
            }
            return ret;
        }

        /// <summary>
        /// Generic in U rather than T, so it serializes any CRetData regardless of this class's own
        /// type argument.
        /// </summary>
        public static string stringify<U>(CRetData<U> obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public bool isSucc()
        {
            return code == SUCCESS_CODE;
        }

        public bool isLocalErr()
        {
            return code == LOCAL_ERR_CODE;
        }

        public bool forceUpdateVer()
        {
            return code == FORCE_UPDATE_CODE;
        }
    }
}
