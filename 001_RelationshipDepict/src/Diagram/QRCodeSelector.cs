/*
 * Picks the DataTemplate for a QR code area from the QREnum state of a QRCodeModel item. The six
 * template properties are assigned by whoever creates the selector, and any left unset are
 * returned as null.
 */
using System.Windows;
using System.Windows.Controls;
using EvroNix.UserManage;
using EvroNix.UserManage.Model;

namespace RelationshipDepict.Diagram
{
    public class QRCodeSelector : DataTemplateSelector
    {
        public DataTemplate FinishTemplate { get; set; }
        public DataTemplate NoLoginTemplate { get; set; }
        public DataTemplate LoadingTemplate { get; set; }
        public DataTemplate ErrorTemplate { get; set; }
        public DataTemplate AliPayTemplate { get; set; }
        public DataTemplate WechatTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var qrCode = item as QRCodeModel;
            if (qrCode != null)
            {
                switch (qrCode.QREnum)
                {
                    // Normal is shown with the loading template, the same one used when there is
                    // no model at all.
                    case QRCodeEnum.Normal:
                        return LoadingTemplate;
                    case QRCodeEnum.GetError:
                        return ErrorTemplate;
                    case QRCodeEnum.NoLogin:
                        return NoLoginTemplate;
                    case QRCodeEnum.AliPay:
                        return AliPayTemplate;
                    case QRCodeEnum.WechatPay:
                        return WechatTemplate;
                    case QRCodeEnum.Success:
                        return FinishTemplate;
                    // Any enum value not listed above falls back to the error template.
                    default:
                        return ErrorTemplate;
                }
            }
            else
            {
                // A null item, or an item that is not a QRCodeModel, gets the loading template.
                return LoadingTemplate;
            }
        }
    }
}
