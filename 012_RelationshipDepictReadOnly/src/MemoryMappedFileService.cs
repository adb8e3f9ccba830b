/*
 * Keeps a string-to-string table as one JSON object in a plain file. ReadData parses the whole
 * file; Write replaces it with the serialized table. Both open the file with FileShare.ReadWrite,
 * so another process may have it open at the same time. Changing one key takes a read, an edit and
 * a full write.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 以文件保存的键值表（JSON），读写时共享打开，多个进程可同时读写同一文件。
    /// </summary>
    public class MemoryMappedFileService
    {
        private readonly string path;

        public MemoryMappedFileService(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// 读出全部键值；文件不存在或为空时为空表
        /// </summary>
        public Dictionary<string, string> ReadData()
        {
            if (!File.Exists(path))
            {
                return new Dictionary<string, string>();
            }
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                // The ?? covers a file that is empty or holds JSON null, for which deserialization
                // returns null.
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd()) ?? new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// 整表写回
        /// </summary>
        public void Write(Dictionary<string, string> data)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
            // FileMode.Create truncates an existing file, so no stale bytes from a longer old
            // table stay behind the new JSON.
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
