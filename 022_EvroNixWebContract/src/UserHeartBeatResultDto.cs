namespace EvroNix.Web.Contract
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Heartbeat reply; each nullable stamp lets the client compare and refetch only the parts that
    /// changed.
    /// </summary>
    public class UserHeartBeatResultDto
    {
        public string AccountId { get; set; }
        /// <summary>
        /// IsUserLogin tells the client whether its own login is still valid on the server.
        /// </summary>
        public bool IsUserLogin { get; set; }


        public DateTime? UserInfoModifyTime { get; set; }

        /// <summary>
        /// 好友关系更新时间
        /// </summary>
        public DateTime? FriendModifyTime { get; set; }

        /// <summary>
        /// 版本消息更新时间
        /// </summary>
        public DateTime? VersionModifyTime { get; set; }

        /// <summary>
        /// 授权消息更新时间
        /// </summary>
        public DateTime? AuthorityModifyTime { get; set; }

        /// <summary>
        /// 日程更新时间
        /// </summary>
        public DateTime? ScheduleModifyTime { get; set; }

        /// <summary>
        /// 好友列表中需要更新的好友的冗余数据
        /// </summary>
        public List<BrainUserStateDto> BrainUserStateModelList { get; set; }

        /// <summary>
        /// 需要更新的以及已读未读的版本
        /// </summary>
        public List<BrainTargetReadDto> TargetDtos { get; set; }

        /// <summary>
        /// 目标加密状态更新时间
        /// </summary>
        public DateTime? EncryptionModifyTime { get; set; }
        /// <summary>
        /// 需要同步的目标加密状态信息
        /// </summary>
        public List<BrainREncryptionStateModelDto> EncryptionStates { get; set; }

        /// <summary>
        /// 产品版本信息
        /// </summary>
        public ProductInfo ProductInfoDto { get; set; }
    }

    /// <summary>
    /// Update notice; versions are strings, so compare them by version parts, not as plain text.
    /// </summary>
    public class ProductInfo
    {
        /// <summary>
        /// 产品唯一Key，该Key包含产品名称、渠道、主版本信息，详情参看ProductKeyCache类
        /// </summary>
        public string ProductKey { get; set; }

        /// <summary>
        /// 最新版本号，如果不是强制升级，则弹出可选升级框
        /// </summary>
        public string NewestVersion { get; set; }

        /// <summary>
        /// 将升级窗口中的更新详细信息替换成活动界面的信息
        /// </summary>
        public string NewestDetail { get; set; }

        /// <summary>
        /// 需要强制升级的版本号，如果小于等于该版本号，则必须要升级
        /// </summary>
        public string ForceVersion { get; set; }

        /// <summary>
        /// 将强制升级窗口中的更新详细信息替换成活动界面的信息
        /// </summary>
        public string ForceDetail { get; set; }

        /// <summary>
        /// 强制升级时最新的版本号
        /// </summary>
        public string NewestForceVersion { get; set; }
    }
}
