/*
 * Keeps arbitrary objects under string keys in one static dictionary, acting as an in-process
 * clipboard shared by every caller: SetData inserts or overwrites, GetData reads, and Clear
 * removes one key or everything.
 */
using System.Collections.Generic;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 复制拷贝泛型类
    /// </summary>
    public class HClipboard
    {
        private static Dictionary<string, object> dataList = new Dictionary<string, object>();

        /// <summary>
        /// 存放数据
        /// </summary>
        /// <param name="key"></param>
        /// <param name="data"></param>
        public static void SetData(object data, string key = "")
        {
            // Calls without a key all share the empty-string slot; a null key makes the dictionary
            // throw ArgumentNullException.
            if (dataList.ContainsKey(key))
            {
                dataList[key] = data;
                return;
            }

            dataList.Add(key, data);
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static object GetData(string key)
        {
            if (dataList.ContainsKey(key))
                return dataList[key];
            else
                return null;
        }

        /// <summary>
        /// 判断数据是否存在
        /// </summary>
        /// <returns></returns>
        public static bool IsObjectExist()
        {
            // True when any key exists, even if its stored value is null.
            return dataList.Count > 0 ? true : false;
        }

        /// <summary>
        /// 清除信息
        /// </summary>
        public static void Clear(string key = "")
        {
            // A null or empty key empties the whole store, so the empty-string slot cannot be
            // removed on its own.
            if (string.IsNullOrEmpty(key))
            {
                dataList.Clear();
                return;
            }

            dataList.Remove(key);
        }
    }
}
