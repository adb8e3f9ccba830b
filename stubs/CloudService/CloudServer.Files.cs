// Stand-in for the maker's cloud web API (see CloudServer.cs): attached files registered after their
// upload to object storage, their download addresses, and each target's recycle bin.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace CloudService
{
    public sealed partial class CloudServer
    {
        /// <summary>
        /// BrainFileStorageDto by cloud file id.
        /// </summary>
        private readonly Dictionary<string, JObject> storedFiles = new Dictionary<string, JObject>();
        /// <summary>
        /// RecycleFileDto plus the target (objectId) the file was deleted from.
        /// </summary>
        private readonly List<JObject> recycled = new List<JObject>();

        /// <summary>
        /// The signed-in account's file and recycle-bin routes (controller/action); null: not one of them.
        /// </summary>
        private Reply Files(string action, Account account, HttpRequest request, string body, JObject json)
        {
            string objectId = Arg(request, body, "objectId");
            switch (action)
            {
                case "brainfilestorage/setuploadfinish":
                    string path = (string)json["FilePath"];
                    if (!System.IO.File.Exists(OssFile(path)))
                    {
                        return Ok(new { IsSuccess = false, Msg = "文件没有上传" });
                    }
                    JObject file = storedFiles.Values.FirstOrDefault(f => (string)f["FilePath"] == path);
                    if (file == null)
                    {
                        file = (JObject)json.DeepClone();
                        file["Id"] = Guid.NewGuid().ToString();
                        file["Creator"] = account.Id;
                        storedFiles[(string)file["Id"]] = file;
                    }
                    return Ok(new { IsSuccess = true, Msg = string.Empty, fileStorageDto = Stored(file) });
                case "brainfilestorage/getfileinfo":
                    return Ok(IdsOf(body).Where(storedFiles.ContainsKey).Select(id => Stored(storedFiles[id])));
                case "brainfilestorage/filedelete":
                    string fileId = Arg(request, body, "fileId");
                    if (fileId == null)
                    {
                        // A deleted target: its files go from the cloud.
                        List<string> ids = IdsOf(body);
                        ids.ForEach(id => storedFiles.Remove(id));
                        recycled.RemoveAll(r => ids.Contains((string)r["CloudFileId"]));
                        return Ok(true);
                    }
                    if (!storedFiles.TryGetValue(fileId, out file) || string.IsNullOrEmpty(objectId))
                    {
                        return Fail(400, "400", "文件不存在");
                    }
                    recycled.Add(JObject.FromObject(new
                    {
                        RecycleId = Guid.NewGuid().ToString(), CloudFileId = fileId, Name = (string)file["FileName"], Deleter = account.Id, DeleteTime = Now(), ObjectId = objectId
                    }));
                    return Ok(true);
                case "brainfilerecycle/gettargetfilerecyclelist":
                    return Ok(recycled.Where(r => (string)r["ObjectId"] == objectId));
                case "brainfilerecycle/recoverytargetfile":
                    List<string> recover = Ids(json, "recycleIds");
                    return Ok(recycled.RemoveAll(r => (string)r["ObjectId"] == (string)json["objectId"] && recover.Contains((string)r["RecycleId"])) > 0);
                case "brainfilerecycle/clearrecyclebyrecycleids":
                    List<string> clear = IdsOf(body);
                    foreach (JObject entry in recycled.Where(r => clear.Contains((string)r["RecycleId"])).ToList())
                    {
                        recycled.Remove(entry);
                        storedFiles.Remove((string)entry["CloudFileId"]);
                    }
                    return Ok(true);
            }
            return null;
        }

        /// <summary>
        /// A stored file with the address the client downloads it from.
        /// </summary>
        private JObject Stored(JObject file)
        {
            var copy = (JObject)file.DeepClone();
            copy["OSSDownloadUrl"] = BrainWebSite + "/oss/" + (string)file["FilePath"];
            return copy;
        }

        /// <summary>
        /// A body that is a JSON array of ids.
        /// </summary>
        private static List<string> IdsOf(string body)
        {
            return body.TrimStart().StartsWith("[") ? JArray.Parse(body).Select(t => (string)t).ToList() : new List<string>();
        }
    }
}
