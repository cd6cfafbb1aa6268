/*
 * Wraps a value together with the bAlter flag so it can be stored in local files as JSON. A second
 * pair of methods stores the bare value without the flag. Both readers catch parse errors, log
 * them and fall back to an empty result, so a damaged or missing file reads as "no data" instead
 * of throwing.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace jallaza.project.jyq.Tools
{
    /// <summary>
    /// 本地文件的内容：数据和“未上传的修改”标记，JSON 格式
    /// </summary>
    [DataContract]
    public class CSaveData<T>
    {
        [DataMember]
        public T data;
        [DataMember]
        public bool bAlter;

        // 内容为空或不能解析时返回空的 CSaveData（data 为 null）
        public static CSaveData<T> getData(string content)
        {
            CSaveData<T> ret = null;
            try
            {
                if (!string.IsNullOrEmpty(content))
                {
                    ret = JsonConvert.DeserializeObject<CSaveData<T>>(content);
                }
            }
            catch (Exception e)
            {
                Log.Error("CSaveData.getData", e.Message);
            }
            // Returns a fresh wrapper with data left at its default, so callers test data for null
            // rather than the wrapper itself.
            return ret ?? new CSaveData<T>();
        }

        public static string stringify(T obj, bool bAlter)
        {
            return JsonConvert.SerializeObject(new CSaveData<T>() { data = obj, bAlter = bAlter });
        }

        // 内容为空或不能解析时返回新建的对象
        public static T getDataOnly(string content)
        {
            T ret = default(T);
            try
            {
                if (!string.IsNullOrEmpty(content))
                {
                    // Unlike getData, this parses the content as T directly, so it only reads text
                    // written by stringifyOnly, not text wrapped by stringify.
                    ret = JsonConvert.DeserializeObject<T>(content);
                }
            }
            catch (Exception e)
            {
                Log.Error("CSaveData.getDataOnly", e.Message);
            }
            if (ret == null)
            {
                // Passing true allows a non-public parameterless constructor. A T with no
                // parameterless constructor at all makes this call throw.
                ret = (T)Activator.CreateInstance(typeof(T), true);
            }
            return ret;
        }

        public static string stringifyOnly(T obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
