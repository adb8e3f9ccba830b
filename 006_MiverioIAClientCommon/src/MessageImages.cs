/*
 * Lists message-prompt icons valued 0 to 5; warning, Information, 成功 and IconOK are aliases that
 * reuse those values.
 */
namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 消息提示中显示的图片
    /// </summary>
    public enum MessageImages
    {
        None = 0,
        Success = 1,
        Warning = 2,
        Error = 3,
        Hit = 4,
        Notice = 5,
        warning = Warning,
        Information = Hit,
        成功 = Success,
        IconOK = Success,
    }
}
