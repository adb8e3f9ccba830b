/*
 * Runs an action with its parameter only while the network is connected. Otherwise it publishes a
 * warning on the message bus and returns without calling the action.
 */
using System;
using Miverio.IA.Client.Common;
using Miverio.IA.WebApiClient;

namespace EvroNix.AttachFileManage
{
    /// <summary>
    /// 需要联网的操作：断网时只提示，不执行。
    /// </summary>
    public static class NetConnectCommandHelper
    {
        public static void Execute(Action<object> action, object parameter = null)
        {
            if (NetWorkDetection.IsNetDisconnected)
            {
                MessageEventBus.Instance.Publish(MessageTokens.LightMessageEvent,
                    new LightMessageArgs { Message = "网络连接已断开，请联网后再试", MessageImage = MessageImages.Warning }, new MessageEventArgs());
                return;
            }
            action(parameter);
        }
    }
}
