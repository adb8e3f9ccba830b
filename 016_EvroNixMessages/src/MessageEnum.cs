namespace EvroNix.Messages
{
    /// <summary>
    /// 消息处理状态类型
    /// 默认 0， 同意 1，拒绝 2
    /// </summary>
    public enum MessageActionStateEnum
    {
        /// <summary>
        /// The numeric values match the integers stored in ActionState. Renumbering them would
        /// misread existing records.
        /// </summary>
        Default = 0,
        Agree = 1,
        Refuse = 2,

    }
    /// <summary>
    /// 消息数据类型
    /// </summary>
    public enum MessageDataStateEnum
    {
        /// <summary>
        /// These values are compared against the raw DataState integer, so each number must stay as
        /// it is.
        /// </summary>
        MessageData = 0,
        VerifyMessageData = 1,
        ScheduleMessage=2,
        RemindTimeMessage=3,
    }

    /// <summary>
    /// 消息类型是否已读
    /// 0未读，1忽略，2已读
    /// </summary>
    public enum MessageReadStateEnum
    {
        /// <summary>
        /// Ignore sits between UnRead and Read as the value 1. Read is therefore 2, not 1.
        /// </summary>
        UnRead = 0,
        Ignore = 1,
        Read = 2,
    }
}
