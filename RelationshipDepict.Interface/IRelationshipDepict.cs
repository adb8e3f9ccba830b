/*
 * Declares the local data service as one interface. It combines role interfaces for sharing roles,
 * settings, chart passwords and schedule targets, the login user and friends with its own groups
 * for charts, releases and files, roles and permissions, and schedules with reminders. Callers
 * pass either chart Ids or target Ids depending on the method, as each parameter name shows.
 * SetLoginUserInfo decides which user later schedule writes belong to. Attached-file queries live
 * in IAttachFileService, which the same implementation provides.
 */
using System;
using System.Collections.Generic;
using RelationshipDepict.Dto;

namespace RelationshipDepict.Interface
{
    /// <summary>
    /// 本地数据服务（BrainMap.db）。图表 Id 为 t_rs_thinkingchart.Id；目标（主图）Id 为其发布记录的
    /// MasterDiagramId，未发布的图表以自身 DiagramId 为目标 Id。
    /// </summary>
    public interface IRelationshipDepict : ISynergy, ISetting, IThinkingMap, IUser, IFriend, IThinkingMapStyle
    {
        #region 图表
        List<ThinkingChartDto> GetAllChartByUserId(string userId);
        string GetMasterChartId(string chartId);
        string GetChartId(string id);
        OpenChartDto GetOpenChartDto(string chartId);
        /// <summary>
        /// Takes masterChartId, whereas GetOpenChartDto takes chartId.
        /// </summary>
        OpenChartDto GetLatelyOpenChartDto(string masterChartId);
        void AddChart(ThinkingChartDto dto);
        /// <summary>保存编辑器的图数据（DiagramData、Subject、修改人与时间，Thumbnail 非空时一并）；图表不存在时新增</summary>
        void SaveChartData(ThinkingChartDto dto);
        ThinkingChartDto GetChartBaseInfoByMasterChartid(string masterChartId, string userId);
        /// <summary>
        /// RemaneChart works on one chart by Id and returns nothing. ReNameChartByMasterDiagramId
        /// works from a target Id and returns a bool.
        /// </summary>
        void RemaneChart(string chartId, string name);
        bool ReNameChartByMasterDiagramId(string masterDiagramId, string name);
        bool UpdateIsTopState(string chartId, bool isTop);
        /// <summary>
        /// Applies one state to all the given diagram ids; for example, 1 is the archived value
        /// documented on ThinkingChartDto.State.
        /// </summary>
        bool UpdateFileState(List<string> diagramIds, int state);
        void UpdateOpenTime(string chartId);
        void UpdateThumbnail(string chartId, byte[] thumbnail);
        List<ThinkingChartDto> GetThinkingChartImages(List<string> chartIds);
        void DeleteMasterChart(string masterChartId);
        void ImportChart(string chartId, string importDir, string userId);
        bool ExportChart(string chartId, string exportDir);
        ThinkingChartSerializeDto GetChartDeserializeByByte(byte[] bytes);
        string GetMasterName(string masterDiagramId);
        void UpdateThinkingChartCreatorid(string machineCode);
        bool CheckColumnExists(string tableName, string columnName);
        #endregion

        #region 发布、附件、下载
        ThinkingMapRelease GetMapRelease(string chartId);
        List<ThinkingMapRelease> GetMapReleases(string masterDiagramId);
        void AddRelease(ThinkingMapRelease release);
        /// <summary>
        /// UpdateReleaseAttachFiles scopes the list to one release of a target.
        /// UpdateTargetAttachFiles scopes it to the whole target and returns a bool.
        /// </summary>
        void UpdateReleaseAttachFiles(string masterDiagramId, string diagramId, List<FileInfoDTO> files);
        bool UpdateTargetAttachFiles(string masterDiagramId, List<FileInfoDTO> files);
        void DeleteAttachFilesByMasterId(string masterDiagramId);
        void AddOrUpdateDownloadPersistences(List<DownloadPersistenceDto> dtos);
        /// <summary>
        /// Deletes by ObjectKey, not by row Id.
        /// </summary>
        void DeleteDownloadPersistence(List<string> objectKeys);
        /// <summary>
        /// Takes an object type and a cut-off time; each returned record is identified by its
        /// ObjectKey.
        /// </summary>
        List<DownloadPersistenceDto> GetDeadLineDownloadData(int objectType, DateTime time);
        #endregion

        #region 角色与权限
        List<SynergyRoleDto> GetSynergyRoleByUserId(string userId);
        void AddSynergyRole(SynergyRoleDto dto);
        void SynchSynergyRole(List<SynergyRoleDto> dtos);
        List<ThinkingChartAuthCacheDto> GetMasterAuthByUserId(string userId);
        void SetMasterAuth(string userId, List<ThinkingChartAuthCacheDto> dtos);
        void UpdateMasterAuthSnycTime(DateTime time);
        #endregion

        #region 事项与提醒
        void SynchSchedule(List<ScheduleDto> dtos);
        ScheduleDto GetScheduleDtoByScheduleId(string scheduleId);
        List<ScheduleDto> GetSchedulesByUserId(string userId);
        /// <summary>
        /// Queue entries go in with AddScheduleQueue, come back per user from GetScheduleQueues and
        /// are removed by queue Id.
        /// </summary>
        void AddScheduleQueue(ScheduleOperationQueueDto dto);
        void RemoveScheduleQueue(string queueId);
        List<ScheduleOperationQueueDto> GetScheduleQueues(string userId);
        void UpdateScheduleSnycTime(DateTime time);
        /// <summary>
        /// Returns reminders marked with RemindTimeOperationEnum, so the caller learns which ones
        /// were added, changed or deleted (1, 2, 3).
        /// </summary>
        List<RemindTimeDto> SynchRemindTimes(string userId, string machineCode, List<string> scheduleIds, List<RemindTimeDto> dtos);
        /// <summary>
        /// The reminder methods here all take both userId and machineCode, so callers must supply
        /// the current machine's code each time.
        /// </summary>
        List<RemindTimeDto> GetRemindTimeDataByUserId(string userId, string machineCode, DateTime from);
        List<RemindTimeDto> GetRemindTimeDataBySchedule(string userId, string machineCode, List<string> scheduleIds);
        RemindTimeDto GetRemindTimeDataByLocalRId(string userId, string machineCode, string localRemindId);
        void UpdateRemindTimeCloudTime(string userId, string machineCode, List<string> scheduleIds, DateTime cloudTime);
        void AlreadyReminded(string remindTimeId, string userId, DateTime remindedTime);
        #endregion
    }

    public interface ISynergy
    {
        List<SynergyRoleDto> GetSynergyRole(string masterDiagramId);
    }

    public interface ISetting
    {
        /// <summary>
        /// System settings are looked up by key alone, and user settings by key and user id.
        /// </summary>
        SystemSettingDto GetSetting(string key);
        UserSettingDto GetUserSetting(string key, string userId);
        void SaveUserSetting(UserSettingDto dto);
        List<DictionaryInfoDto> GetAllDictionary();
        List<DictionaryTypeDto> GetAllDictionaryType();
    }

    public interface IThinkingMap
    {
        bool CheckPassword(string chartId, string password);
        bool UpdatePassword(string chartId, string password);
        /// <summary>
        /// Takes target Ids and returns ScheduleTargetDto entries for the schedule panel.
        /// </summary>
        List<ScheduleTargetDto> GetScheduleTargets(List<string> masterDiagramIds);
    }

    public interface IUser
    {
        /// <summary>之后写入的事项归属此用户</summary>
        void SetLoginUserInfo(string userId);
    }

    public interface IFriend
    {
        /// <summary>
        /// Takes the groups and the friends together with the owning user, and returns one bool for
        /// the whole sync.
        /// </summary>
        bool SynchronFriends(List<FriendTypeDto> friendTypes, List<FriendDto> friends, string userId);
        List<FriendTypeDto> GetFriendTypes(string userId);
        List<FriendDto> GetFriends(string userId);
    }

    /// <summary>
    /// 附件（同一实现也实现 IRelationshipDepict）
    /// </summary>
    public interface IAttachFileService
    {
        /// <summary>
        /// includeDeleted governs records whose IsDeleted flag is set, which logical deletion in
        /// DeleteFileFromFileListManage produces.
        /// </summary>
        List<FileInfoDTO> GetAttachFilesByMasterId(string masterDiagramId, bool includeDeleted);
        List<FileInfoDTO> GetAttachFilesByIds(List<string> ids);
        /// <summary>
        /// Looks up a file by its cloud file Id together with its name.
        /// </summary>
        FileInfoDTO GetAttachFileByCloudIdAndName(string cloudFileId, string name);
        void AddAttachFile(FileInfoDTO dto);
        void UpdateAttachFile(FileInfoDTO dto);
        /// <summary>
        /// Takes only a row Id, while DeleteFileFromFileListManage takes a whole FileInfoDTO so it
        /// can match duplicates by name and digest.
        /// </summary>
        void DeleteAttachFile(string id);
        /// <summary>从目标的附件列表移除（同名同摘要的重复记录一并移除）；逻辑删除只做标记</summary>
        void DeleteFileFromFileListManage(string masterDiagramId, FileInfoDTO file, bool isLogicalDelete);
    }
}
