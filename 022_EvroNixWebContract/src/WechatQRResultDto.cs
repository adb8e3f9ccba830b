namespace EvroNix.Web.Contract
{
    /// <summary>
    /// Outcome of a WeChat QR request; Message carries the error text when Success is false.
    /// </summary>
    public class WechatQRResultDto
    {
        /// <summary>
        /// 是否请求成功
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 服务器返回的信息，包括同步或者异步下载的信息
        /// </summary>
        public string LKey { get; set; }

        /// <summary>
        /// 错误的异常信息
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// Expire and ticket together describe one issued QR code.
    /// </summary>
    public class WechatQRStrSceneOutPutDto
    {
        /// <summary>
        /// 二维码有效失效时间
        /// </summary>
        public int expire { get; set; }

        /// <summary>
        /// 获取到的二维码ticket
        /// </summary>
        public string ticket { get; set; }
    }
}
