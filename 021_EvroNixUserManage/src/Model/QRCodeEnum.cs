/*
 * Lists the states of a payment QR code. QRCodeModel.QREnum starts at Normal, and Success marks a
 * completed payment.
 */
namespace EvroNix.UserManage.Model
{
    /// <summary>
    /// 支付二维码的状态（RelationshipDepict.Diagram.QRCodeSelector 据此选模板）
    /// </summary>
    public enum QRCodeEnum
    {
        /// <summary>二维码尚未取得</summary>
        Normal,
        GetError,
        NoLogin,
        AliPay,
        WechatPay,
        /// <summary>已支付</summary>
        Success
    }
}
