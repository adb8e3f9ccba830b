/*
 * Pairs a machine code with an account id for unbundling.
 */
namespace EvroNix.Web.Contract
{
    public class UnbundleDto
    {
        public string MachineCode { get; set; }
        public string accountId { get; set; }
    }
}
