/*
 * Keeps schedules, their reminders, the schedule operation queue, user and system settings,
 * dictionaries and friends in the local database. A schedule is stored whole as JSON in Data, with
 * Id, UserId, MasterDiagramId, IsDeleted and ModifyTime copied into columns for filtering; reading
 * it back replaces its reminders with the rows of t_rs_remindtime. The id held by SetLoginUserInfo
 * owns stored schedules, picks whose reminders are attached on read and owns the sync-time
 * settings. When it is unset, an existing schedule keeps its owner and reads use each schedule's
 * own UserId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RelationshipDepict.Dto;

namespace Miverio.IA.Infrastructure.Core.LocalData
{
    public partial class RelationshipDepictService
    {
        /// <summary>
        /// Columns written for each reminder by SynchRemindTimes; RemindedTime is not among them,
        /// so replacing a reminder row resets it to its column default.
        /// </summary>
        private static readonly string[] RemindFields = { "Id", "UserId", "CloudRemindId", "LocalRemindId", "IsSynced", "MasterDiagramId", "DiagramId", "ObjectId", "ObjectType", "ActionStatus", "RemindTime", "DelayTime", "CloudModifyTime", "Creator", "CreateTime", "Modifier", "ModifyTime", "AlreadyReminded" };

        /// <summary>登录用户（SetLoginUserInfo），事项与同步时间记在其名下</summary>
        private string loginUserId;

        public void SetLoginUserInfo(string userId)
        {
            loginUserId = userId;
        }

        #region 事项
        /// <summary>
        /// Only the owner column and the JSON body are read; the rest of the schedule comes from
        /// Data.
        /// </summary>
        private class ScheduleRow
        {
            public string UserId { get; set; }
            public string Data { get; set; }
        }

        /// <summary>
        /// 按 Id 新增或覆盖事项（提醒由 SynchRemindTimes 另存）。
        /// </summary>
        public void SynchSchedule(List<ScheduleDto> dtos)
        {
            LocalDb.Run(s =>
            {
                foreach (ScheduleDto dto in dtos)
                {
                    // The subquery reads the current owner before the replace, so a null login
                    // user keeps an existing schedule's UserId, while a new schedule then gets
                    // NULL. ModifyTime falls back to LocalModifyTime when the server time is
                    // missing.
                    s.Execute("INSERT OR REPLACE INTO t_rs_schedule (Id, UserId, MasterDiagramId, IsDeleted, ModifyTime, Data) " +
                        "VALUES (@p0, COALESCE(@p1, (SELECT UserId FROM t_rs_schedule WHERE Id = @p0)), @p2, @p3, @p4, @p5)",
                        dto.Id, loginUserId, dto.MasterDiagramId, dto.IsDeleted, dto.ModifyTime ?? dto.LocalModifyTime, JsonConvert.SerializeObject(dto));
                }
            });
        }

        private List<ScheduleDto> ReadSchedules(LocalDb.Session s, string where, params object[] args)
        {
            // where is appended as given and its args are @p0 onward. Each schedule costs one more
            // query in the same session for its reminders, owned by the login user or, without
            // one, by the schedule's UserId; any reminders serialized in Data are overwritten.
            return s.Query<ScheduleRow>("SELECT UserId, Data FROM t_rs_schedule " + where, args).Select(row =>
            {
                ScheduleDto dto = JsonConvert.DeserializeObject<ScheduleDto>(row.Data);
                dto.RemindTimeDtos = s.Query<RemindTimeDto>("SELECT * FROM t_rs_remindtime WHERE ObjectId = @p0 AND UserId = @p1 ORDER BY RemindTime", dto.Id, loginUserId ?? row.UserId);
                return dto;
            }).ToList();
        }

        public ScheduleDto GetScheduleDtoByScheduleId(string scheduleId)
        {
            // Null when no schedule has the Id.
            return LocalDb.Run(s => ReadSchedules(s, "WHERE Id = @p0", scheduleId).FirstOrDefault());
        }

        public List<ScheduleDto> GetSchedulesByUserId(string userId)
        {
            return LocalDb.Run(s => ReadSchedules(s, "WHERE UserId = @p0 ORDER BY ModifyTime", userId));
        }

        public void AddScheduleQueue(ScheduleOperationQueueDto dto)
        {
            LocalDb.Run(s => s.Save("t_rs_schedulequeue", dto, "Id", "UserId", "ScheduleJson", "ModifyTime"));
        }

        public void RemoveScheduleQueue(string queueId)
        {
            LocalDb.Execute("DELETE FROM t_rs_schedulequeue WHERE Id = @p0", queueId);
        }

        public List<ScheduleOperationQueueDto> GetScheduleQueues(string userId)
        {
            return LocalDb.Query<ScheduleOperationQueueDto>("SELECT * FROM t_rs_schedulequeue WHERE UserId = @p0 ORDER BY ModifyTime", userId);
        }

        public void UpdateScheduleSnycTime(DateTime time)
        {
            SaveUserValue("ScheduleSnycTime", time);
        }

        public void UpdateMasterAuthSnycTime(DateTime time)
        {
            SaveUserValue("MasterAuthSnycTime", time);
        }

        /// <summary>
        /// Reads and then saves in two separate transactions. The time is stored as TimeFormat text
        /// via ToDb; MinValue becomes DBNull, which the as string cast turns into null.
        /// </summary>
        private void SaveUserValue(string key, DateTime time)
        {
            UserSettingDto setting = GetUserSetting(key, loginUserId) ?? new UserSettingDto { Id = Guid.NewGuid().ToString(), Userid = loginUserId, Key = key, Isenabled = true };
            setting.Value = LocalDb.ToDb(time) as string;
            setting.ModifyTime = DateTime.Now;
            SaveUserSetting(setting);
        }
        #endregion

        #region 提醒
        /// <summary>
        /// 用户在这些事项上的提醒换成 dtos。返回每条提醒及其处理（新增、修改、删除或未变）；
        /// 时间有变的提醒重新计为未提醒。
        /// </summary>
        public List<RemindTimeDto> SynchRemindTimes(string userId, string machineCode, List<string> scheduleIds, List<RemindTimeDto> dtos)
        {
            // Reminders saved without a signed-in user are owned by the machine code.
            string owner = string.IsNullOrEmpty(userId) ? machineCode : userId;
            return LocalDb.Run(s =>
            {
                // Only the owner's existing reminders on the given schedules are compared, with
                // the ids starting at @p1 after the owner. A dto whose Id exists under another
                // schedule is therefore treated as new.
                var existing = s.Query<RemindTimeDto>($"SELECT * FROM t_rs_remindtime WHERE UserId = @p0 AND ObjectId IN ({LocalDb.InList(1, scheduleIds.Count)})", Args(owner, scheduleIds));
                var result = new List<RemindTimeDto>();
                foreach (RemindTimeDto dto in dtos)
                {
                    // Id and LocalRemindId fall back to each other, so a locally created reminder
                    // has both equal; the dto objects are updated in place and are the ones
                    // returned.
                    dto.Id = dto.Id ?? dto.LocalRemindId ?? Guid.NewGuid().ToString();
                    dto.LocalRemindId = dto.LocalRemindId ?? dto.Id;
                    dto.UserId = owner;
                    RemindTimeDto old = existing.FirstOrDefault(e => e.Id == dto.Id);
                    // AlreadyReminded carries over only when time, delay and action status all
                    // match. Example: stored r1 and r2; dtos r1 with a later time, and r3. Then r1
                    // is marked modified with AlreadyReminded reset to false, r3 is added, and r2
                    // is deleted below.
                    bool same = old != null && old.RemindTime == dto.RemindTime && old.DelayTime == dto.DelayTime && old.ActionStatus == dto.ActionStatus;
                    dto.AlreadyReminded = same && old.AlreadyReminded;
                    dto.RemindTimeOperationEnum = (sbyte)(old == null ? RemindTimeOperateEnum.新增 : same ? RemindTimeOperateEnum.默认 : RemindTimeOperateEnum.修改);
                    s.Save("t_rs_remindtime", dto, RemindFields);
                    result.Add(dto);
                }
                // Runs after the Id defaults above, so generated Ids never match stored rows;
                // stored reminders missing from dtos are deleted and returned with the delete
                // operation.
                foreach (RemindTimeDto old in existing.Where(e => !dtos.Any(d => d.Id == e.Id)))
                {
                    s.Execute("DELETE FROM t_rs_remindtime WHERE UserId = @p0 AND Id = @p1", owner, old.Id);
                    old.RemindTimeOperationEnum = (sbyte)RemindTimeOperateEnum.删除;
                    result.Add(old);
                }
                return result;
            });
        }

        /// <summary>
        /// 用户（或本机）自 from 起尚未提醒的提醒，已删除事项的除外。
        /// </summary>
        public List<RemindTimeDto> GetRemindTimeDataByUserId(string userId, string machineCode, DateTime from)
        {
            // Both the user and the machine code count as owners, and times compare as TimeFormat
            // text. The LEFT JOIN keeps reminders with no schedule row, which IFNULL treats as not
            // deleted.
            return LocalDb.Query<RemindTimeDto>("SELECT r.* FROM t_rs_remindtime r LEFT JOIN t_rs_schedule s ON s.Id = r.ObjectId " +
                "WHERE r.UserId IN (@p0, @p1) AND r.RemindTime >= @p2 AND r.AlreadyReminded = 0 AND IFNULL(s.IsDeleted, 0) = 0 ORDER BY r.RemindTime", userId, machineCode, from);
        }

        public List<RemindTimeDto> GetRemindTimeDataBySchedule(string userId, string machineCode, List<string> scheduleIds)
        {
            // The schedule ids start at @p2, after the two owners.
            return LocalDb.Query<RemindTimeDto>($"SELECT * FROM t_rs_remindtime WHERE UserId IN (@p0, @p1) AND ObjectId IN ({LocalDb.InList(2, scheduleIds.Count)}) ORDER BY RemindTime",
                new object[] { userId, machineCode }.Concat(scheduleIds).ToArray());
        }

        public RemindTimeDto GetRemindTimeDataByLocalRId(string userId, string machineCode, string localRemindId)
        {
            return LocalDb.First<RemindTimeDto>("SELECT * FROM t_rs_remindtime WHERE UserId IN (@p0, @p1) AND LocalRemindId = @p2 LIMIT 1", userId, machineCode, localRemindId);
        }

        public void UpdateRemindTimeCloudTime(string userId, string machineCode, List<string> scheduleIds, DateTime cloudTime)
        {
            // @p2 is the cloud time, so the schedule ids start at @p3: for ids x and y the args
            // are user, machine code, time, x, y.
            LocalDb.Execute($"UPDATE t_rs_remindtime SET CloudModifyTime = @p2, IsSynced = 1 WHERE UserId IN (@p0, @p1) AND ObjectId IN ({LocalDb.InList(3, scheduleIds.Count)})",
                new object[] { userId, machineCode, cloudTime }.Concat(scheduleIds).ToArray());
        }

        public void AlreadyReminded(string remindTimeId, string userId, DateTime remindedTime)
        {
            LocalDb.Execute("UPDATE t_rs_remindtime SET AlreadyReminded = 1, RemindedTime = @p2 WHERE Id = @p0 AND UserId = @p1", remindTimeId, userId, remindedTime);
        }
        #endregion

        #region 设置
        public SystemSettingDto GetSetting(string key)
        {
            // Only Key and Value are read; other properties keep their defaults.
            return LocalDb.First<SystemSettingDto>("SELECT Key, Value FROM t_sys_setting WHERE Key = @p0", key);
        }

        public UserSettingDto GetUserSetting(string key, string userId)
        {
            return LocalDb.First<UserSettingDto>("SELECT * FROM t_rs_usersetting WHERE Key = @p0 AND Userid = @p1", key, userId);
        }

        /// <summary>
        /// 每个用户每个 Key 一条。
        /// </summary>
        public void SaveUserSetting(UserSettingDto dto)
        {
            // The Id is written back into dto, so the caller sees the generated key.
            dto.Id = dto.Id ?? Guid.NewGuid().ToString();
            LocalDb.Run(s => s.Save("t_rs_usersetting", dto, "Id", "Userid", "Key", "Value", "Isenabled", "ModifyTime"));
        }

        public List<DictionaryInfoDto> GetAllDictionary()
        {
            return LocalDb.Query<DictionaryInfoDto>("SELECT * FROM t_sys_dictionary");
        }

        public List<DictionaryTypeDto> GetAllDictionaryType()
        {
            return LocalDb.Query<DictionaryTypeDto>("SELECT * FROM t_sys_dictionarytype");
        }
        #endregion

        /// <summary>
        /// 用户的好友分组与好友整体换成给出的。
        /// </summary>
        public bool SynchronFriends(List<FriendTypeDto> friendTypes, List<FriendDto> friends, string userId)
        {
            // Both deletes and all inserts share one transaction, so a failure leaves the old set
            // in place. The result is true whenever the method returns; failures surface as
            // exceptions.
            LocalDb.Run(s =>
            {
                s.Execute("DELETE FROM t_rs_friend WHERE FromUserId = @p0", userId);
                s.Execute("DELETE FROM t_rs_friendtype WHERE FromUserId = @p0", userId);
                friendTypes.ForEach(t => s.Save("t_rs_friendtype", t, "Id", "FromUserId", "Name", "CanEditAndDelete", "Createtime"));
                friends.ForEach(f => s.Save("t_rs_friend", f, "Id", "FriendTypeId", "FriendType", "FromUserId", "UserId", "Remark"));
            });
            return true;
        }
    }
}
