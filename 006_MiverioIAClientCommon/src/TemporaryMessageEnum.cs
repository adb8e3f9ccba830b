using System;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 临时消息类型
    /// </summary>
    [Obsolete("请使用 MessageTokens.LightMessageEvent + LightMessageArgs 组合")]
    public enum TemporaryMessageEnum
    {
        /// <summary>
        /// 网络消息
        /// </summary>
        NetWorkLost,
        /// <summary>
        /// 接受，添加核心成员成功
        /// </summary>
        AddCoopSuccess,
        /// <summary>
        /// 接受，已存在核心成员
        /// </summary>
        AddCoopRepeat,
        /// <summary>
        /// 接受，节点权限与被评价人相同
        /// </summary>
        AppointSuccess,
        /// <summary>
        /// 接受，协同领导者权限设置成功
        /// </summary>
        SetUpSuccess,
        /// <summary>
        /// 接受，加亲友成功
        /// </summary>
        FriendToCoopSuccess,
        /// <summary>
        /// 接受，删亲友成功
        /// </summary>
        CoopToFriendSuccess,
        /// <summary>
        /// 接受，删亲友重复
        /// </summary>
        CoopToFriendRepeat,
        /// <summary>
        /// 接受，删亲友需要验证
        /// </summary>
        CoopToFrienVerify,
        /// <summary>
        /// 接受， 复制成功
        /// </summary>
        CopyInviteCodeSuccess,
        /// <summary>
        /// 接受，使用邀请码成功
        /// </summary>
        JoinBrainByInviteSuccess,
        /// <summary>
        /// 移入未完成，日程
        /// </summary>
        ScheduleStateToNone = 40,
        /// <summary>
        /// 移入已完成，日程
        /// </summary>
        ScheduleStateToUnDone,
        /// <summary>
        /// 移入取消，日程
        /// </summary>
        ScheduleStateToDone,
        /// <summary>
        /// 删除日程
        /// </summary>
        ScheduleDeleted = 48,
        /// <summary>
        /// 设置保护节点成功
        /// </summary>
        SetEncryptionSuccess = 50,
        /// <summary>
        /// 修改密码成功
        /// </summary>
        UpdateEncryptionSuccess,
        /// <summary>
        /// 解除密码保护服务
        /// </summary>
        CancelEncryptionSuccess
    }
}
