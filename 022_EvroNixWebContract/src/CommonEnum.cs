namespace EvroNix.Web.Contract
{
    /// <summary>
    /// Enum member names are Chinese, so any text form of a value depends on these names; renaming
    /// one changes it.
    /// </summary>
    public enum WechatLoinSignalRStatue
    {
        /// <summary>
        /// Members 0 to 3 match BrainSignalRStatue; 4 marks a successful scan.
        /// </summary>
        连接断开 = 0,
        连接成功 = 1,
        正在连接 = 2,
        重新连接 = 3,
        扫码成功 = 4,
        // Aliases named by WechatLoinSignalRClient; an aliased value's ToString may give either name.
        Error = 连接断开, ConnectSuccess = 连接成功, Connecting = 正在连接, Reconnecting = 重新连接, WechatLogin = 扫码成功,
    }

    public enum BrainSignalRStatue
    {
        连接断开 = 0,
        连接成功 = 1,
        正在连接 = 2,
        重新连接 = 3,
        // Aliases named by BrainSignalRClient (离线/链接中/链接成功) and UserAccountManager (OffLine/Online).
        离线 = 连接断开, 链接成功 = 连接成功, 链接中 = 正在连接, OffLine = 离线, Online = 链接成功,
    }

    /// <summary>
    /// 第三方平台的枚举
    /// </summary>
    public enum PlatformTypeEnum
    {
        /// <summary>
        /// Value 1 is the only platform defined here.
        /// </summary>
        Wechart = 1
    }

    /// <summary>
    /// 事项状态
    /// </summary>
    public enum ScheduleStateEnum
    {
        /// <summary>
        /// 未激活
        /// </summary>
        NotActive = 0,
        /// <summary>
        /// 未推进
        /// </summary>
        Incomplete = 1,
        /// <summary>
        /// 已完成
        /// </summary>
        Complete = 2,
        /// <summary>
        /// 推进中
        /// </summary>
        Working = 3,
        /// <summary>
        /// 暂停
        /// </summary>
        Stop = 4
    }

    /// <summary>
    /// 事项角色类型
    /// </summary>
    public enum ScheduleRoleTypeEnum
    {
        /// <summary>
        /// Values step by 10, which leaves room to add roles between them.
        /// </summary>
        创建人 = 10,
        参与人 = 20
    }

    /// <summary>
    /// 目标权限类型
    /// </summary>
    public enum TargetAuthorityEnum
    {
        /// <summary>
        /// Lower values mean more authority, stepping by 10 from creator to onlooker.
        /// </summary>
        创建者 = 10,
        组织者 = 20,
        协作者 = 30,
        围观者 = 40,
        Owner = 创建者,
        Editer = 协作者
    }

    /// <summary>
    /// 事项操作类型
    /// </summary>
    public enum OperationTypeEnum
    {
        /// <summary>
        /// Zero marks a failed operation; 12 to 14 report conflicts instead of edits.
        /// </summary>
        事项操作异常 = 0,
        新增事项 = 1,
        修改事项名称 = 2,
        修改事项开始日期 = 3,
        修改事项开始时间 = 4,
        修改事项结束日期 = 5,
        修改事项结束时间 = 6,
        修改事项参与人 = 7,
        事项完成 = 8,
        事项未激活 = 9,
        事项取消完成 = 10,
        事项删除 = 11,
        有节点无事项 = 12,
        事项竞争无效操作 = 13,
        事项已被删除无效操作 = 14,
    }

    /// <summary>
    /// 业务来源类型
    /// </summary>
    public enum BusinessSourceTypeEnum
    {
        /// <summary>
        /// Schedule takes the value 2 by implicit increment.
        /// </summary>
        Target = 1,//目标
        Schedule//事项
    }

    /// <summary>
    /// 版本类型
    /// </summary>
    public enum VersionTypeEnum
    {
        /// <summary>
        /// 发行版
        /// </summary>
        发行版 = 0,

        /// <summary>
        /// 修订版
        /// </summary>
        修订版
    }

    /// <summary>
    /// 版本操作类型
    /// </summary>
    public enum VersionOperationEnum
    {
        /// <summary>
        /// Later members increment from 1, so 修订 is 2 and 迭代 is 3; reordering them changes those
        /// values.
        /// </summary>
        其他 = 0,

        新增发行版本 = 1,
        新增修订版本,
        迭代发行版本
    }
}
