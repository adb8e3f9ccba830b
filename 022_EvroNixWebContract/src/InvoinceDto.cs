/*
 * Invoice details: title, taxpayer number, receiving email and invoice type as an int.
 */
namespace EvroNix.Web.Contract
{
    public class InvoinceDto
    {
        public string InvoiceTitle { get; set; }

        public string TaxpayerNumber { get; set; }

        public string ReceiveEmail { get; set; }

        public int InvoiceType { get; set; }
    }
}
