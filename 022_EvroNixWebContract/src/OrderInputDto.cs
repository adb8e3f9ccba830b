namespace EvroNix.Web.Contract
{
    /// <summary>
    /// Carries a purchase request; Invoince starts as an empty object, so the invoice block is
    /// never null even when NeedInvoince is false.
    /// </summary>
    public class OrderInputDto
    {
        /// <summary>
        /// 产品ID
        /// </summary>
        public string ProductId { get; set; }

        /// <summary>
        /// SKUID
        /// </summary>
        public string SkuId { get; set; }

        /// <summary>
        /// 购买数量
        /// </summary>
        public double BuyCount { get; set; }

        /// <summary>
        /// 优惠码
        /// </summary>
        public string PromotionCode { get; set; }

        /// <summary>
        /// 是否续费本机账户
        /// </summary>
        public bool IsActiveCurrent { get; set; }

        /// <summary>
        /// 是否提交发票
        /// </summary>
        public bool NeedInvoince { get; set; }

        /// <summary>
        /// Initialized so a serialized request always includes an invoice object.
        /// </summary>
        public InvoinceDto Invoince { get; set; } = new InvoinceDto();
    }
}
