/*
 * Reports a payment outcome: order and SKU ids, an integer state and an error message.
 */
namespace EvroNix.Web.Contract
{
    public class PaymentResultDto
    {
        public string OrderId { get; set; }
        public string SkuId { get; set; }
        public int State { get; set; }
        public string ErrorMessage { get; set; }
    }
}
