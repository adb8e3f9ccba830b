/*
 * Holds one downloaded release waiting to be written to local storage: its target, its version and
 * the serialized chart content.
 */
using RelationshipDepict.Dto;
using EvroNix.Web.Contract;

namespace EvroNix.DataSynchronization
{
    /// <summary>
    /// 已下载、等待写入本地的版本：目标、版本及版本文件的内容
    /// </summary>
    public class WaitSyncRelease
    {
        public TargetData Target { get; set; }

        public VersionData Version { get; set; }

        public ThinkingChartSerializeDto ThinkingChart { get; set; }
    }
}
