/*
 * Sends a machine code with source info, plus the Version inherited from WepApiBaseDto.
 */
namespace EvroNix.Web.Contract
{
    public class MachineCodeSourceDto : WepApiBaseDto
    {
        public string MachineCode { get; set; }
        /// <summary>
        /// 上一个参数存储的值
        /// </summary>
        public string SourceInfo { get; set; }
    }
}
