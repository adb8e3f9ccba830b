/*
 * Result of creating an Alipay order, carrying the payment form body as a string.
 */
namespace EvroNix.Web.Contract
{
    public class AliPayOrderOutputDto
    {
        /// <summary>
        /// 支付宝支付form表单
        /// </summary>
        public string FormBody { get; set; }
    }
}
