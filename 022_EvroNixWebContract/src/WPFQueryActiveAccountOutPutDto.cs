/*
 * Reports an account, its order and SKU, and whether it has been paid.
 */
namespace EvroNix.Web.Contract
{
    public class WPFQueryActiveAccountOutPutDto
    {
        public string AccountId { get; set; }

        public string OrderId { get; set; }

        public string Skuid { get; set; }

        public bool HasPay { get; set; } 
    }
}
