using System;

namespace RelationshipDepict
{
    /// <summary>
    /// Fields not filled stay at their defaults: null strings, State 0, and LastLoginTime as
    /// DateTime.MinValue.
    /// </summary>
    [Serializable]
    public class MachineInfo
    {
        /// <summary>
        /// 机器ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 机器码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 机器名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 计算机名
        /// </summary>
        public string ComputerName { get; set; }

        /// <summary>
        /// 机器码类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// 数据所属人机器对应的用户账号ID
        /// </summary>
        public string AccountID { get; set; }

        /// <summary>
        /// 上次登录时间
        /// </summary>
        public DateTime LastLoginTime { get; set; }
    }
}
