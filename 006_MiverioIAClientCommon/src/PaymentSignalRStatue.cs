namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// Values are fixed explicitly, so integers received or stored elsewhere map back unchanged.
    /// </summary>
    public enum PaymentSignalRStatue
    {
        /// <summary>
        /// 连接断开
        /// </summary>
        连接断开 = 0,
        /// <summary>
        /// 连接成功
        /// </summary>
        连接成功 = 1,
        /// <summary>
        /// 支付成功
        /// </summary>
        支付成功 = 2,
        /// <summary>
        /// 支付失败
        /// </summary>
        支付失败 = 3,
    }
}
