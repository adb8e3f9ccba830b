/*
 * Holds a payment QR code's state, which is Normal until something sets it.
 */
namespace EvroNix.UserManage.Model
{
    /// <summary>
    /// 支付二维码：当前状态
    /// </summary>
    public class QRCodeModel
    {
        public QRCodeEnum QREnum { get; set; } = QRCodeEnum.Normal;
    }
}
