using System;

namespace EvroNix.Web.Contract
{
    /// <summary>
    /// Moves an account from an old machine code to a new one. Type 1 means the hardware changed
    /// and 2 means an upgrade to one code per machine.
    /// </summary>
    public class OldMachineCodeToNewDto : WepApiBaseDto
    {
        /// <summary>
        /// 账号
        /// </summary>
        public string AccountID { get; set; }
        /// <summary>
        /// 旧注册机器码
        /// </summary>
        public string OldMachineCode { get; set; }

        /// <summary>
        /// 新注册机器码
        /// </summary>
        public string NewMachineCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 计算机名
        /// </summary>
        public string ComputerName { get; set; }

        /// <summary>
        /// 系统版本号
        /// </summary>
        public string SystemVersion { get; set; }

        /// <summary>
        /// 转化类型：1：硬件变化了。2：一机一码升级了。
        /// </summary>
        public string Type { get; set; }
    }
}
