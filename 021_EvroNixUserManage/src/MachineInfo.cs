/*
 * Serializable plain data record for one machine: its identifiers, names, type, an integer state,
 * an account id and a last login time, with no logic of its own.
 */
using System;

namespace EvroNix.UserManage
{
    /// <summary>
    /// 机器信息
    /// </summary>
    [Serializable]
    public class MachineInfo
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string ComputerName { get; set; }
        public string Type { get; set; }
        public int State { get; set; }
        public string AccountID { get; set; }
        public DateTime LastLoginTime { get; set; }
    }
}
