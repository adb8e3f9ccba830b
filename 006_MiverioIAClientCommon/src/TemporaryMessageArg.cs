/*
 * Wraps one TemporaryMessageEnum value as a temporary-message payload; marked obsolete like the
 * enum.
 */
namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 临时消息参数
    /// </summary>
    [System.Obsolete("请使用 MessageTokens.LightMessageEvent + LightMessageArgs 组合")]
    public class TemporaryMessageArg
    {
        /// <summary>
        /// 文本提示类型
        /// 如果是接受，就由APP发送过来，不管界面是否打开与激活，都会接受并显示
        /// 如果是发送，就由某组件发送过来，显示，也用来接受，缺点是当组件窗口关闭了就收不到了
        /// </summary>
        public TemporaryMessageEnum MessageEnum
        {
            // Left unset, it holds 0, which is NetWorkLost, the enum's first member.
            get; set;
        }
    }
}
