/*
 * Implements the local chart, release, role, attachment and download operations on top of LocalDb,
 * most methods running their statements in one LocalDb transaction. A chart row is one version;
 * the view v_rs_chartmaster maps each chart Id to its master Id, and operations meant for all
 * versions select chart rows through that view with the ChartsOfMaster prefix. The machineCode
 * field, set by UpdateThinkingChartCreatorid, lets charts owned by the machine instead of a user
 * appear in listings and own imported charts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;

namespace Miverio.IA.Infrastructure.Core.LocalData
{
    /// <summary>
    /// 本地数据服务：图表、发布、角色、附件（本文件），事项、提醒、设置、好友（RelationshipDepictService.Schedule.cs）。
    /// 图表的目标 Id 见视图 v_rs_chartmaster。
    /// </summary>
    public partial class RelationshipDepictService : IRelationshipDepict, IAttachFileService
    {
        /// <summary>
        /// Omits DiagramData and Thumbnail, so rows read with this list leave those properties
        /// empty.
        /// </summary>
        private const string ChartColumns = "c.Id, c.Name, c.Subject, c.Creatorid, c.Createtime, c.Modifyerid, c.Modifytime, c.State, c.HasSynergy, c.BindUser, c.UserId, c.IsRename, c.IsTop, c.Password, c.OpenTime";
        /// <summary>
        /// Callers append the master parameter directly after the trailing = to get a subselect of
        /// all version ids of that master.
        /// </summary>
        private const string ChartsOfMaster = "SELECT ChartId FROM v_rs_chartmaster WHERE MasterId = ";
        /// <summary>
        /// Every column of a chart row, as written by AddChart and by the insert path of
        /// SaveChartData.
        /// </summary>
        private static readonly string[] ChartFields = { "Id", "DiagramId", "Name", "DiagramData", "Subject", "Thumbnail", "Creatorid", "Createtime", "Modifyerid", "Modifytime", "State", "HasSynergy", "BindUser", "UserId", "IsRename", "IsTop", "Password", "OpenTime" };
        private static readonly string[] ReleaseFields = { "Id", "DiagramId", "MasterDiagramId", "MasterName", "ReleaseUserId", "CreateTime", "IsMaster", "Versions", "VersionName", "Unread", "ParentDiagramId", "ParentReleaseId", "Remark", "UserId" };
        private static readonly string[] FileFields = { "Id", "Name", "Md5", "SHA1", "Size", "FilePath", "CloudFileId", "MasterDiagramId", "DiagramId", "NodeId", "Source", "UploadUserId", "Uploadtime", "IsDeleted" };

        /// <summary>未登录时图表归属的机器码（UpdateThinkingChartCreatorid 记下）</summary>
        private string machineCode;

        /// <summary>
        /// An id the view does not know passes through unchanged.
        /// </summary>
        private static string MasterOf(LocalDb.Session s, string id)
        {
            return s.Scalar("SELECT MasterId FROM v_rs_chartmaster WHERE ChartId = @p0", id) as string ?? id;
        }

        /// <summary>
        /// Puts first ahead of the list, matching InList(1, n); a null list gives just first.
        /// </summary>
        private static object[] Args(object first, IEnumerable<string> list)
        {
            return new[] { first }.Concat(list ?? Enumerable.Empty<string>()).ToArray();
        }

        #region 图表
        /// <summary>
        /// 用户（及本机未登录时）的图表，每个目标一行：最近修改的版本，DiagramId 为目标 Id。
        /// </summary>
        public List<ThinkingChartDto> GetAllChartByUserId(string userId)
        {
            // Ownerless charts are listed next to the user's and the machine's; null ids become ''
            // so they match only ownerless rows.
            var rows = LocalDb.Query<ThinkingChartDto>($"SELECT {ChartColumns}, m.MasterId AS DiagramId FROM t_rs_thinkingchart c JOIN v_rs_chartmaster m ON m.ChartId = c.Id " +
                "WHERE IFNULL(c.UserId, '') IN (@p0, @p1, '') ORDER BY c.Modifytime DESC", userId ?? "", machineCode ?? "");
            // Rows arrive newest first and GroupBy keeps that order, so g.First() is the latest
            // modified version. Versions whose OpenTime is DateTime.MinValue count as unopened:
            // with an opened newest version and an unopened older one, IsNewRelease is false and
            // HasUpdate true.
            return rows.GroupBy(c => c.DiagramId).Select(g =>
            {
                ThinkingChartDto chart = g.First();
                chart.IsEncryption = !string.IsNullOrEmpty(chart.Password);
                chart.IsNewRelease = g.Count() > 1 && chart.OpenTime == DateTime.MinValue;
                chart.HasUpdate = g.Count() > 1 && g.Any(c => c.OpenTime == DateTime.MinValue);
                return chart;
            }).ToList();
        }

        public string GetMasterChartId(string chartId)
        {
            return LocalDb.Run(s => s.Scalar("SELECT MasterId FROM v_rs_chartmaster WHERE ChartId = @p0", chartId) as string);
        }

        /// <summary>
        /// 图表 Id 原样返回；目标 Id 或版本 Id 给出其最近打开的图表。
        /// </summary>
        public string GetChartId(string id)
        {
            // An exact chart Id sorts first; otherwise the most recently opened match wins, and
            // since NULL sorts last in descending order, never-opened versions come after opened
            // ones. Null when nothing matches.
            return LocalDb.Run(s => s.Scalar("SELECT c.Id FROM t_rs_thinkingchart c JOIN v_rs_chartmaster m ON m.ChartId = c.Id WHERE c.Id = @p0 OR m.MasterId = @p0 OR c.DiagramId = @p0 " +
                "ORDER BY c.Id = @p0 DESC, c.OpenTime DESC, c.Modifytime DESC LIMIT 1", id) as string);
        }

        public OpenChartDto GetOpenChartDto(string chartId)
        {
            // SQLite yields IsEncryption as 0 or 1, which FromDb turns into true or false; the
            // release and roles are then read in their own transactions.
            OpenChartDto chart = LocalDb.First<OpenChartDto>("SELECT c.Id, c.DiagramId, m.MasterId, c.Name, c.DiagramData, c.BindUser, c.HasSynergy, IFNULL(c.Password, '') <> '' AS IsEncryption " +
                "FROM t_rs_thinkingchart c JOIN v_rs_chartmaster m ON m.ChartId = c.Id WHERE c.Id = @p0", chartId);
            if (chart != null)
            {
                chart.MapRelease = GetMapRelease(chartId);
                chart.Roles = GetSynergyRole(chart.MasterId);
            }
            return chart;
        }

        public OpenChartDto GetLatelyOpenChartDto(string masterChartId)
        {
            // Picks the version of the master opened most recently, falling back to modification
            // time; null when the master has no chart rows.
            string chartId = LocalDb.Run(s => s.Scalar($"SELECT Id FROM t_rs_thinkingchart WHERE Id IN ({ChartsOfMaster}@p0) ORDER BY OpenTime DESC, Modifytime DESC LIMIT 1", masterChartId) as string);
            return chartId == null ? null : GetOpenChartDto(chartId);
        }

        public void AddChart(ThinkingChartDto dto)
        {
            LocalDb.Run(s => s.Save("t_rs_thinkingchart", dto, ChartFields));
        }

        public ThinkingChartDto GetChartBaseInfoByMasterChartid(string masterChartId, string userId)
        {
            // UserId must equal userId exactly, so ownerless rows are not found here.
            return LocalDb.First<ThinkingChartDto>($"SELECT {ChartColumns}, c.DiagramId FROM t_rs_thinkingchart c WHERE c.Id IN ({ChartsOfMaster}@p0) AND c.UserId = @p1 ORDER BY c.Modifytime DESC LIMIT 1", masterChartId, userId);
        }

        public void RemaneChart(string chartId, string name)
        {
            // An id the view does not know is taken as the master id.
            ReNameChartByMasterDiagramId(GetMasterChartId(chartId) ?? chartId, name);
        }

        /// <summary>
        /// 目标下所有版本及其发布记录改名；名称有变化时返回 true。
        /// </summary>
        public bool ReNameChartByMasterDiagramId(string masterDiagramId, string name)
        {
            // Only rows whose name differs are updated, so renaming to the current name returns
            // false; the two counts are summed before the comparison.
            return LocalDb.Run(s =>
                s.Execute($"UPDATE t_rs_thinkingchart SET Name = @p1 WHERE Id IN ({ChartsOfMaster}@p0) AND IFNULL(Name, '') <> @p1", masterDiagramId, name)
                + s.Execute("UPDATE t_rs_thinkingmaprelease SET MasterName = @p1 WHERE MasterDiagramId = @p0 AND IFNULL(MasterName, '') <> @p1", masterDiagramId, name) > 0);
        }

        public bool UpdateIsTopState(string chartId, bool isTop)
        {
            // Applies to every version of the chart's master.
            return LocalDb.Run(s => s.Execute($"UPDATE t_rs_thinkingchart SET IsTop = @p1 WHERE Id IN ({ChartsOfMaster}@p0)", MasterOf(s, chartId), isTop) > 0);
        }

        /// <summary>
        /// 归档状态（1 已归档）；ids 为版本 Id 或目标 Id。有图表状态改变时返回 true。
        /// </summary>
        public bool UpdateFileState(List<string> diagramIds, int state)
        {
            if (diagramIds == null || diagramIds.Count == 0)
            {
                return false;
            }
            // The id list starts at @p1, and the same placeholders appear in both IN clauses: ids
            // a and b give "@p1,@p2" with args state, a, b. An id matches either as a version id
            // or as a master id.
            string ids = LocalDb.InList(1, diagramIds.Count);
            return LocalDb.Execute($"UPDATE t_rs_thinkingchart SET State = @p0 WHERE State <> @p0 AND (DiagramId IN ({ids}) OR Id IN (SELECT ChartId FROM v_rs_chartmaster WHERE MasterId IN ({ids})))",
                Args(state, diagramIds)) > 0;
        }

        public void UpdateOpenTime(string chartId)
        {
            // The opening time is stored as TimeFormat text, which orders chronologically in
            // GetChartId and GetLatelyOpenChartDto.
            LocalDb.Execute("UPDATE t_rs_thinkingchart SET OpenTime = @p1 WHERE Id = @p0", chartId, DateTime.Now);
        }

        public void UpdateThumbnail(string chartId, byte[] thumbnail)
        {
            LocalDb.Execute("UPDATE t_rs_thinkingchart SET Thumbnail = @p1 WHERE Id = @p0", chartId, thumbnail);
        }

        public List<ThinkingChartDto> GetThinkingChartImages(List<string> chartIds)
        {
            if (chartIds == null || chartIds.Count == 0)
            {
                return new List<ThinkingChartDto>();
            }
            return LocalDb.Query<ThinkingChartDto>($"SELECT Id, DiagramId, Modifytime, Thumbnail FROM t_rs_thinkingchart WHERE Id IN ({LocalDb.InList(0, chartIds.Count)})", chartIds.ToArray());
        }

        /// <summary>
        /// 删除目标的全部版本、发布记录、角色和权限缓存（附件与事项另行删除）。
        /// </summary>
        public void DeleteMasterChart(string masterChartId)
        {
            // All four deletes share one transaction, so a failure leaves the master intact.
            LocalDb.Run(s =>
            {
                s.Execute($"DELETE FROM t_rs_thinkingchart WHERE Id IN ({ChartsOfMaster}@p0)", masterChartId);
                s.Execute("DELETE FROM t_rs_thinkingmaprelease WHERE MasterDiagramId = @p0", masterChartId);
                s.Execute("DELETE FROM t_rs_synergyrole WHERE MasterDiagramId = @p0", masterChartId);
                s.Execute("DELETE FROM t_rs_chartauthcache WHERE masterId = @p0", masterChartId);
            });
        }

        /// <summary>
        /// 读 ExportChart 写出的 t_rs_thinkingchart.json，存为本地新图表 chartId（缩略图另由 UpdateThumbnail 写入）。
        /// </summary>
        public void ImportChart(string chartId, string importDir, string userId)
        {
            var chart = JsonConvert.DeserializeObject<ThinkingChartDto>(File.ReadAllText(Path.Combine(importDir, "t_rs_thinkingchart.json")));
            DateTime now = DateTime.Now;
            // The copy gets a fresh DiagramId and is owned by userId or, without one, the machine
            // code; password, state and thumbnail are not carried over. Because AddChart uses
            // INSERT OR REPLACE, an existing chart with chartId is overwritten.
            AddChart(new ThinkingChartDto
            {
                Id = chartId,
                DiagramId = Guid.NewGuid().ToString(),
                Name = chart.Name,
                DiagramData = chart.DiagramData,
                Subject = chart.Subject,
                Creatorid = userId ?? machineCode,
                UserId = userId ?? machineCode,
                Createtime = now,
                Modifytime = now
            });
        }

        /// <summary>
        /// 写出 t_rs_thinkingchart.json 与 thumbnail.jpg；图表不存在时返回 false。
        /// </summary>
        public bool ExportChart(string chartId, string exportDir)
        {
            ThinkingChartDto chart = LocalDb.First<ThinkingChartDto>("SELECT Id, Name, DiagramData, Subject, Thumbnail FROM t_rs_thinkingchart WHERE Id = @p0", chartId);
            if (chart == null)
            {
                return false;
            }
            Directory.CreateDirectory(exportDir);
            // A missing thumbnail still yields an empty file, and the bytes are cleared before
            // serializing so they appear only in the image file. The password is not selected, so
            // it is not exported.
            File.WriteAllBytes(Path.Combine(exportDir, "thumbnail.jpg"), chart.Thumbnail ?? new byte[0]);
            chart.Thumbnail = null;
            File.WriteAllText(Path.Combine(exportDir, "t_rs_thinkingchart.json"), JsonConvert.SerializeObject(chart));
            return true;
        }

        /// <summary>
        /// 版本文件为 UTF-8 JSON。
        /// </summary>
        public ThinkingChartSerializeDto GetChartDeserializeByByte(byte[] bytes)
        {
            return JsonConvert.DeserializeObject<ThinkingChartSerializeDto>(Encoding.UTF8.GetString(bytes));
        }

        public string GetMasterName(string masterDiagramId)
        {
            // Prefers a non-empty master name from the releases, else the name of the newest
            // version; both reads share one transaction.
            return LocalDb.Run(s => s.Scalar("SELECT MasterName FROM t_rs_thinkingmaprelease WHERE MasterDiagramId = @p0 AND IFNULL(MasterName, '') <> '' LIMIT 1", masterDiagramId) as string
                ?? s.Scalar($"SELECT Name FROM t_rs_thinkingchart WHERE Id IN ({ChartsOfMaster}@p0) ORDER BY Modifytime DESC LIMIT 1", masterDiagramId) as string);
        }

        /// <summary>
        /// 没有归属用户的旧图表归到本机机器码名下。
        /// </summary>
        public void UpdateThinkingChartCreatorid(string machineCode)
        {
            // Remembered for GetAllChartByUserId and ImportChart before ownerless charts are
            // reassigned.
            this.machineCode = machineCode;
            LocalDb.Execute("UPDATE t_rs_thinkingchart SET UserId = @p0 WHERE IFNULL(UserId, '') = ''", machineCode);
        }

        public bool CheckColumnExists(string tableName, string columnName)
        {
            return LocalDb.Run(s => Convert.ToInt64(s.Scalar("SELECT COUNT(*) FROM pragma_table_info(@p0) WHERE name = @p1", tableName, columnName)) > 0);
        }

        public bool CheckPassword(string chartId, string password)
        {
            // Looks for a non-empty password on any version of the master. With none stored, only
            // a null or empty password matches; otherwise the text must match exactly.
            string stored = LocalDb.Run(s => s.Scalar($"SELECT Password FROM t_rs_thinkingchart WHERE Id IN ({ChartsOfMaster}@p0) AND IFNULL(Password, '') <> '' LIMIT 1", MasterOf(s, chartId)) as string);
            return (stored ?? "") == (password ?? "");
        }

        /// <summary>
        /// 设置目标所有版本的密码；空密码即取消加密。
        /// </summary>
        public bool UpdatePassword(string chartId, string password)
        {
            // Applies to every version; returns true when the master has any chart row.
            return LocalDb.Run(s => s.Execute($"UPDATE t_rs_thinkingchart SET Password = @p1 WHERE Id IN ({ChartsOfMaster}@p0)", MasterOf(s, chartId), password) > 0);
        }

        public List<ScheduleTargetDto> GetScheduleTargets(List<string> masterDiagramIds)
        {
            if (masterDiagramIds == null || masterDiagramIds.Count == 0)
            {
                return new List<ScheduleTargetDto>();
            }
            // State = 1 yields 0 or 1 for IsEnd. Rows come newest first, so each master keeps the
            // name and state of its latest version.
            return LocalDb.Query<ScheduleTargetDto>($"SELECT m.MasterId, c.Name, c.State = 1 AS IsEnd FROM t_rs_thinkingchart c JOIN v_rs_chartmaster m ON m.ChartId = c.Id " +
                $"WHERE m.MasterId IN ({LocalDb.InList(0, masterDiagramIds.Count)}) ORDER BY c.Modifytime DESC", masterDiagramIds.ToArray())
                .GroupBy(t => t.MasterId).Select(g => g.First()).ToList();
        }
        #endregion

        #region 发布
        public ThinkingMapRelease GetMapRelease(string chartId)
        {
            // The release is linked through the chart's DiagramId; null when the chart has none.
            return LocalDb.First<ThinkingMapRelease>("SELECT r.* FROM t_rs_thinkingmaprelease r JOIN t_rs_thinkingchart c ON c.DiagramId = r.DiagramId WHERE c.Id = @p0 LIMIT 1", chartId);
        }

        public List<ThinkingMapRelease> GetMapReleases(string masterDiagramId)
        {
            return LocalDb.Query<ThinkingMapRelease>("SELECT * FROM t_rs_thinkingmaprelease WHERE MasterDiagramId = @p0 ORDER BY CreateTime", masterDiagramId);
        }

        public void AddRelease(ThinkingMapRelease release)
        {
            LocalDb.Run(s => s.Save("t_rs_thinkingmaprelease", release, ReleaseFields));
        }
        #endregion

        #region 角色与权限
        public List<SynergyRoleDto> GetSynergyRole(string masterDiagramId)
        {
            return LocalDb.Query<SynergyRoleDto>("SELECT * FROM t_rs_synergyrole WHERE MasterDiagramId = @p0", masterDiagramId);
        }

        public List<SynergyRoleDto> GetSynergyRoleByUserId(string userId)
        {
            return LocalDb.Query<SynergyRoleDto>("SELECT * FROM t_rs_synergyrole WHERE SynergyUserId = @p0", userId);
        }

        /// <summary>
        /// 一个用户在一个目标上只有一个角色：新角色替换旧的。
        /// </summary>
        public void AddSynergyRole(SynergyRoleDto dto)
        {
            LocalDb.Run(s => s.Save("t_rs_synergyrole", dto, "Id", "MasterDiagramId", "SynergyUserId", "Role", "CreatorId", "CreateTime"));
        }

        /// <summary>
        /// 列表中出现的每个目标，其角色整体换成列表中的。
        /// </summary>
        public void SynchSynergyRole(List<SynergyRoleDto> dtos)
        {
            LocalDb.Run(s =>
            {
                // Every master in the list is cleared before any insert, so its roles become
                // exactly those listed; masters not listed are untouched, and an empty list
                // changes nothing.
                foreach (string masterId in dtos.Select(d => d.MasterDiagramId).Distinct())
                {
                    s.Execute("DELETE FROM t_rs_synergyrole WHERE MasterDiagramId = @p0", masterId);
                }
                foreach (SynergyRoleDto dto in dtos)
                {
                    dto.Id = dto.Id ?? Guid.NewGuid().ToString();
                    s.Save("t_rs_synergyrole", dto, "Id", "MasterDiagramId", "SynergyUserId", "Role", "CreatorId", "CreateTime");
                }
            });
        }

        public List<ThinkingChartAuthCacheDto> GetMasterAuthByUserId(string userId)
        {
            return LocalDb.Query<ThinkingChartAuthCacheDto>("SELECT * FROM t_rs_chartauthcache WHERE userId = @p0", userId);
        }

        public void SetMasterAuth(string userId, List<ThinkingChartAuthCacheDto> dtos)
        {
            LocalDb.Run(s =>
            {
                // The user's whole auth cache is replaced in one transaction.
                s.Execute("DELETE FROM t_rs_chartauthcache WHERE userId = @p0", userId);
                foreach (ThinkingChartAuthCacheDto dto in dtos)
                {
                    s.Save("t_rs_chartauthcache", dto, "Id", "masterId", "userId", "cloudId", "AuthorityType", "AuthKey", "AuthName", "Condition", "PropertyName", "PropertyValue");
                }
            });
        }
        #endregion

        #region 附件与下载
        public void UpdateReleaseAttachFiles(string masterDiagramId, string diagramId, List<FileInfoDTO> files)
        {
            LocalDb.Run(s =>
            {
                // Clears the release's files, then inserts the given ones, setting both ids on
                // each DTO in place.
                s.Execute("DELETE FROM t_rs_attachfile WHERE MasterDiagramId = @p0 AND DiagramId = @p1", masterDiagramId, diagramId);
                foreach (FileInfoDTO file in files)
                {
                    file.MasterDiagramId = masterDiagramId;
                    file.DiagramId = diagramId;
                    SaveFile(s, file);
                }
            });
        }

        /// <summary>
        /// 目标自身（不属于某个版本）的附件换成 files（按名称与摘要比较）；有变化时返回 true。
        /// </summary>
        public bool UpdateTargetAttachFiles(string masterDiagramId, List<FileInfoDTO> files)
        {
            // Files compare by name plus MD5 and SHA1. Example: stored a|m1|s1, given a|m1|s1 and
            // b|m2|s2: nothing is removed, b is added, and the result is true. Only stored rows
            // with no DiagramId that are not logically deleted take part, and removed rows are
            // deleted outright.
            Func<FileInfoDTO, string> key = f => f.Name + "|" + f.Md5 + "|" + f.SHA1;
            return LocalDb.Run(s =>
            {
                var existing = s.Query<FileInfoDTO>("SELECT * FROM t_rs_attachfile WHERE MasterDiagramId = @p0 AND IFNULL(DiagramId, '') = '' AND IsDeleted = 0", masterDiagramId);
                var removed = existing.Where(e => !files.Any(f => key(f) == key(e))).ToList();
                var added = files.Where(f => !existing.Any(e => key(f) == key(e))).ToList();
                removed.ForEach(e => s.Execute("DELETE FROM t_rs_attachfile WHERE Id = @p0", e.Id));
                foreach (FileInfoDTO file in added)
                {
                    file.MasterDiagramId = masterDiagramId;
                    SaveFile(s, file);
                }
                return removed.Count + added.Count > 0;
            });
        }

        public void DeleteAttachFilesByMasterId(string masterDiagramId)
        {
            LocalDb.Execute("DELETE FROM t_rs_attachfile WHERE MasterDiagramId = @p0", masterDiagramId);
        }

        private static void SaveFile(LocalDb.Session s, FileInfoDTO file)
        {
            // The generated Id is written back into the DTO before the row is saved.
            file.Id = file.Id ?? Guid.NewGuid().ToString();
            s.Save("t_rs_attachfile", file, FileFields);
        }

        public List<FileInfoDTO> GetAttachFilesByMasterId(string masterDiagramId, bool includeDeleted)
        {
            // includeDeleted binds as 1 or 0, so true also returns logically deleted files.
            return LocalDb.Query<FileInfoDTO>("SELECT * FROM t_rs_attachfile WHERE MasterDiagramId = @p0 AND (IsDeleted = 0 OR @p1) ORDER BY Uploadtime", masterDiagramId, includeDeleted);
        }

        public List<FileInfoDTO> GetAttachFilesByIds(List<string> ids)
        {
            // A null or empty id list returns an empty list without a query.
            if (ids == null || ids.Count == 0)
            {
                return new List<FileInfoDTO>();
            }
            return LocalDb.Query<FileInfoDTO>($"SELECT * FROM t_rs_attachfile WHERE Id IN ({LocalDb.InList(0, ids.Count)})", ids.ToArray());
        }

        public FileInfoDTO GetAttachFileByCloudIdAndName(string cloudFileId, string name)
        {
            return LocalDb.First<FileInfoDTO>("SELECT * FROM t_rs_attachfile WHERE CloudFileId = @p0 AND Name = @p1 LIMIT 1", cloudFileId, name);
        }

        public void AddAttachFile(FileInfoDTO dto)
        {
            LocalDb.Run(s => SaveFile(s, dto));
        }

        public void UpdateAttachFile(FileInfoDTO dto)
        {
            LocalDb.Run(s => SaveFile(s, dto));
        }

        public void DeleteAttachFile(string id)
        {
            LocalDb.Execute("DELETE FROM t_rs_attachfile WHERE Id = @p0", id);
        }

        public void DeleteFileFromFileListManage(string masterDiagramId, FileInfoDTO file, bool isLogicalDelete)
        {
            // A row matches by Id, or by name, MD5 and SHA1 together with NULL treated as empty
            // text, so several rows can be hit. Logical deletion only sets IsDeleted.
            string where = "WHERE MasterDiagramId = @p0 AND (Id = @p1 OR (IFNULL(Name, '') = IFNULL(@p2, '') AND IFNULL(Md5, '') = IFNULL(@p3, '') AND IFNULL(SHA1, '') = IFNULL(@p4, '')))";
            LocalDb.Execute((isLogicalDelete ? "UPDATE t_rs_attachfile SET IsDeleted = 1 " : "DELETE FROM t_rs_attachfile ") + where, masterDiagramId, file.Id, file.Name, file.Md5, file.SHA1);
        }

        public void AddOrUpdateDownloadPersistences(List<DownloadPersistenceDto> dtos)
        {
            LocalDb.Run(s => dtos.ForEach(d => s.Save("t_rs_downloadpersistence", d, "ObjectKey", "Id", "ObjectType", "DownloadUrl", "UserId", "CreateTime", "Deadline")));
        }

        public void DeleteDownloadPersistence(List<string> objectKeys)
        {
            // Null or empty keys do nothing.
            if (objectKeys != null && objectKeys.Count > 0)
            {
                LocalDb.Execute($"DELETE FROM t_rs_downloadpersistence WHERE ObjectKey IN ({LocalDb.InList(0, objectKeys.Count)})", objectKeys.ToArray());
            }
        }

        /// <summary>
        /// 该类对象中截止时间未过的下载记录。
        /// </summary>
        public List<DownloadPersistenceDto> GetDeadLineDownloadData(int objectType, DateTime time)
        {
            // Deadlines compare as TimeFormat text; a record with no deadline is NULL and is never
            // returned.
            return LocalDb.Query<DownloadPersistenceDto>("SELECT * FROM t_rs_downloadpersistence WHERE ObjectType = @p0 AND Deadline >= @p1", objectType, time);
        }
        #endregion
    }
}
