namespace EvroNix.Web.Contract
{
    using System;

    /// <summary>
    /// Order summary; amounts are decimals to keep money exact.
    /// </summary>
    public class BaseOrderOutputDto
    {
        public string OrderId { get; set; }

        public string OrderCode { get; set; }

        public string PromotionCode { get; set; }

        /// <summary>
        /// 续费的时候，是否是最新的价格.
        /// </summary>
        public bool IsActiveCurrent { get; set; }

        /// <summary>
        /// 订单总额.
        /// </summary>
        public decimal OrderTotalAmount { get; set; }

        /// <summary>
        /// 订单实付金额.
        /// </summary>
        public decimal OrderPayAmount { get; set; }

        /// <summary>
        /// Example: total 100.00 and discount 20.00 give a paid amount of 80.00, if the server sets
        /// them that way.
        /// </summary>
        public decimal DiscountAmount { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime? PayTime { get; set; }

        /// <summary>
        /// An int with no unit given in this type.
        /// </summary>
        public int OrderTimeExpire { get; set; }

        /// <summary>
        /// 支付方式名称.
        /// </summary>
        public string PayTypeName { get; set; }

        /// <summary>
        /// 当前订单状态的中文值.
        /// </summary>
        public string OrderStatusName { get; set; }

        /// <summary>
        /// 需要发票.
        /// </summary>
        public bool NeedInvoince { get; set; }

        public string ProductName { get; set; }

        public string AccountPhone { get; set; }

        # region SKU相关

        /// <summary>
        ///SKUId(商品买什么规格)
        /// </summary>
        public string SkuId { get; set; }

        /// <summary>
        /// 对应服务的购买数量.
        /// </summary>
        public int BuyCount { get; set; }

        /// <summary>
        /// SKU的时长，有效期的值.
        /// </summary>
        public int EffectivePeriod { get; set; }

        /// <summary>
        /// sku有效期描述，例如1年.
        /// </summary>
        public string EffectivePeriodName { get; set; }

        /// <summary>
        /// sku 单价.
        /// </summary>
        public decimal SkuPrice { get; set; }
        #endregion
    }
}
