/*
 * Carries a light message's text and icon; when no icon is assigned, MessageImage starts as
 * MessageImages.Success.
 */
namespace Miverio.IA.Client.Common
{
    public class LightMessageArgs
    {
        /// <summary>
        /// 消息提示的文本
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 消息提示中显示的图片
        /// </summary>
        public MessageImages MessageImage { get; set; } = MessageImages.Success;
    }
}
