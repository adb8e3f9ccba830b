/*
 * An exchange code with its id and a convertor name.
 */
namespace EvroNix.Web.Contract
{
    public class ExchangeCodesInfo
    {
        public string CodeId { get; set; }

        public string ExchangeCode { get; set; }

        public string ConvertorName { get; set; }
    }
}
