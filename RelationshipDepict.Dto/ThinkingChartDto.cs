/*
 * Rows and views of charts: the stored chart row, the content of a downloaded version, the data
 * needed to open a chart, a version release record, and the targets shown in the schedule panel.
 * ThinkingChartSerializeDto repeats the chart row's DiagramData, Subject and Thumbnail fields, so
 * a downloaded version can be copied onto a row field by field.
 */
using System;
using System.Collections.Generic;

namespace RelationshipDepict.Dto
{
    /// <summary>
    /// 图表（t_rs_thinkingchart 一行）。GetAllChartByUserId 每个目标只给一行，DiagramId 为目标（主图）Id。
    /// </summary>
    public class ThinkingChartDto
    {
        public string Id { get; set; }
        public string DiagramId { get; set; }
        public string Name { get; set; }
        /// <summary>图表内容（DiagramInfo 的 JSON）</summary>
        public string DiagramData { get; set; }
        public string Subject { get; set; }
        /// <summary>
        /// SaveChartData writes Thumbnail only when it is not null, so a null here keeps the stored
        /// image.
        /// </summary>
        public byte[] Thumbnail { get; set; }
        public string Creatorid { get; set; }
        public DateTime Createtime { get; set; }
        public string Modifyerid { get; set; }
        /// <summary>
        /// SaveChartData sets this together with Modifyerid.
        /// </summary>
        public DateTime Modifytime { get; set; }
        /// <summary>0 进行中，1 已归档</summary>
        public int State { get; set; }
        public bool HasSynergy { get; set; }
        public string BindUser { get; set; }
        public string UserId { get; set; }
        public bool IsRename { get; set; }
        public bool IsTop { get; set; }
        /// <summary>
        /// Read and changed through CheckPassword and UpdatePassword; IsEncryption is a separate
        /// flag.
        /// </summary>
        public string Password { get; set; }
        /// <summary>最近打开时间；DateTime.MinValue 表示从未打开</summary>
        public DateTime OpenTime { get; set; }
        public bool IsEncryption { get; set; }
        public bool HasUpdate { get; set; }
        public bool IsNewRelease { get; set; }
        /// <summary>列表分类：1 为他人分享的图表</summary>
        public int StateType { get; set; }
    }

    /// <summary>
    /// 下载的版本文件内容
    /// </summary>
    public class ThinkingChartSerializeDto
    {
        /// <summary>
        /// GetChartDeserializeByByte builds this from the bytes of a version file.
        /// </summary>
        public string DiagramData { get; set; }
        public string Subject { get; set; }
        public byte[] Thumbnail { get; set; }
    }

    /// <summary>
    /// 打开图表所需的数据
    /// </summary>
    public class OpenChartDto
    {
        public string Id { get; set; }
        public string DiagramId { get; set; }
        public string MasterId { get; set; }
        public string Name { get; set; }
        public string DiagramData { get; set; }
        public string BindUser { get; set; }
        public bool HasSynergy { get; set; }
        public bool IsEncryption { get; set; }
        public bool IsShowSnergyPanel { get; set; }
        public ThinkingMapRelease MapRelease { get; set; }
        /// <summary>
        /// Starts as an empty list, so a chart without participants has an empty Roles list rather
        /// than null.
        /// </summary>
        public List<SynergyRoleDto> Roles { get; set; } = new List<SynergyRoleDto>();
    }

    /// <summary>
    /// 版本发布记录
    /// </summary>
    public class ThinkingMapRelease
    {
        public string Id { get; set; }
        public string DiagramId { get; set; }
        public string MasterDiagramId { get; set; }
        public string MasterName { get; set; }
        public string ReleaseUserId { get; set; }
        public DateTime CreateTime { get; set; }
        public bool IsMaster { get; set; }
        public string Versions { get; set; }
        public string VersionName { get; set; }
        public int Unread { get; set; }
        public string ParentDiagramId { get; set; }
        public string ParentReleaseId { get; set; }
        public string Remark { get; set; }
        public string UserId { get; set; }
    }

    /// <summary>
    /// 事项面板里可跳转的目标
    /// </summary>
    public class ScheduleTargetDto
    {
        public string MasterId { get; set; }
        public string Name { get; set; }
        public bool IsEnd { get; set; }
    }
}
