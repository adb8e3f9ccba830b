/*
 * Extends the base order output with exchange codes and an invoice, both starting as empty
 * instances rather than null.
 */
using System.Collections.Generic;

namespace EvroNix.Web.Contract
{
    public class OrderOutputDto: BaseOrderOutputDto
    {
        public List<ExchangeCodesInfo> ExchangeCodes { get; set; } = new List<ExchangeCodesInfo>();
        public InvoinceDto Invoince { get; set; } = new InvoinceDto();
    }
}
