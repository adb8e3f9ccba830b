/*
 * Connects to a SignalR hub for WeChat login, forwards each message pushed on a named callback,
 * and reports connection changes through one static event. The constructor builds and starts the
 * hub; PostServiceAddAccount then registers a key with the server. Start, reconnect and close
 * outcomes update a static state field and raise the event from task continuations or hub
 * callbacks, so handlers may run off the caller's thread. Because the event and the state are
 * static, every instance shares them, and a closed hub disposes itself.
 */
using Miverio.IA.Infrastructure.Core.Exceptions;
using Miverio.IA.LogService.LogLocal;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Threading.Tasks;
using EvroNix.Web.Contract;

namespace Miverio.IA.WebApiClient
{
    public class WechatLoinSignalRClient : IDisposable
    {
        private HubConnection hub;
        /// <summary>
        /// Shared by all instances; the arguments are the status, an optional payload (the pushed
        /// message for WechatLogin) and an optional exception.
        /// </summary>
        public static event Action<WechatLoinSignalRStatue, Object, Exception> SignalRStateChangedEvent;
        /// <summary>
        /// Static, so every instance writes the same value and the latest change wins.
        /// </summary>
        private static HubConnectionState _hubConnectionState = HubConnectionState.Disconnected;
        /// <summary>
        /// Returns quietly when no handler is attached, so raising with no subscribers does not
        /// throw.
        /// </summary>
        public static void AppDataChanged(WechatLoinSignalRStatue @enum, Object dto = null, Exception ex = null)
        {
            if (WechatLoinSignalRClient.SignalRStateChangedEvent == null)
            {
                return;
            }
            WechatLoinSignalRClient.SignalRStateChangedEvent(@enum, dto, ex);
        }

        #region 属性
        private string _address = "";
        private string key = "";
        #endregion
        public WechatLoinSignalRClient(string address, string key, string callbackname)
        {
            _hubConnectionState = HubConnectionState.Disconnected;
            // With an empty address the hub is never built and _address stays empty, which makes
            // later PostServiceAddAccount calls return early.
            if (string.IsNullOrEmpty(address))
            {
                AppDataChanged(WechatLoinSignalRStatue.Error, null, new MiverioException("【SignalR WechatLoinSignalRClient】构造函数， 服务器地址和用户信息不全！"));
                return;
            }
            this.key = key;
            _address = address;
            SignalRInit(callbackname);
        }
        private void SignalRInit(string callbackname)
        {
            try
            {
                hub = new HubConnectionBuilder()
                .WithUrl(_address)//对应集线器的URL
                .WithAutomaticReconnect(new HubRetryPolicy())
                .Build();
                hub.Closed += Hub_Closed;
                hub.Reconnected += Hub_Reconnected;
                hub.Reconnecting += Hub_Reconnecting;

                // Each string pushed under callbackname is raised as WechatLogin with the message
                // as its payload.
                hub.On<string>(callbackname, (msg) =>
                {
                    AppDataChanged(WechatLoinSignalRStatue.WechatLogin, msg);
                });
                AppDataChanged(WechatLoinSignalRStatue.Connecting);
                // StartAsync is not awaited: the state moves to Connecting at once, and the
                // continuation later sets Connected or Disconnected and raises the matching
                // status.
                var connectionResult = hub.StartAsync();
                _hubConnectionState = HubConnectionState.Connecting;
                connectionResult.ContinueWith(t =>
                {
                    // t.Exception is an AggregateException wrapping the start error; the event
                    // receives a new exception without it, so only the log keeps the cause.
                    if (t.Exception != null)
                    {
                        LogLocalFactory.LogError("【SignalR】WechatLoinSignalRClient.SignalRInit方法，StartAsync连接失败！", t.Exception);
                        _hubConnectionState = HubConnectionState.Disconnected;
                        AppDataChanged(WechatLoinSignalRStatue.Error, null, new MiverioException("【SignalR】WechatLoinSignalRClient.SignalRInit方法，StartAsync连接失败"));
                        return;
                    }
                    _hubConnectionState = HubConnectionState.Connected;
                    AppDataChanged(WechatLoinSignalRStatue.ConnectSuccess);
                });
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError("【SignalR】WechatLoinSignalRClient.SignalRInit方法，StartAsync连接失败！", ex);
                AppDataChanged(WechatLoinSignalRStatue.Error, null, new MiverioException("【SignalR】WechatLoinSignalRClient.SignalRInit方法，StartAsync连接失败！"));
                // A synchronous failure retries once by starting the same hub again; if hub was
                // never built there is nothing to retry.
                if (hub != null)
                {
                    ReConnectionSignalR();
                }
            }
        }


        /// <summary>
        ///  连接，必须按住账户登录的套路，这边多了个依赖，调用完连接后，再交代账户是谁，跟微信关联的。
        /// </summary>
        /// <param name="key"></param>
        public void PostServiceAddAccount(string key)
        {
            // Checks the key passed in, not the stored field; both the address and the key must be
            // non-empty before the hub is called.
            if (string.IsNullOrEmpty(_address) || string.IsNullOrEmpty(key))
            {
                LogLocalFactory.LogInfo("【SignalR】PostServiceAddAccont方法，地址和用户参数缺失！");
                return;
            }
            // The server method answers with a bool; true is logged as success, and any other
            // answer marks the shared state Disconnected.
            hub.InvokeAsync<bool>("PostLoginKey", key).ContinueWith(t =>
            {
                if (t.IsCompleted && t.Result == true)
                {
                    LogLocalFactory.LogInfo("【SignalR】PostServiceAddAccont方法，账号连接成功！");
                }
                else
                {
                    _hubConnectionState = HubConnectionState.Disconnected;
                    LogLocalFactory.LogInfo("【SignalR】PostServiceAddAccont方法，账号连接失败！");
                }
            });
        }

        /// <summary>
        /// 重新连接signalr
        /// </summary>
        public void ReConnectionSignalR()
        {
            // Restarts the existing hub instead of building a new one, so the event handlers and
            // the callback registration stay attached.
            _hubConnectionState = HubConnectionState.Reconnecting;
            hub.StartAsync().ContinueWith(t =>
            {
                if (t.Exception != null)
                {
                    _hubConnectionState = HubConnectionState.Disconnected;
                    LogLocalFactory.LogError("WechatLoinSignalRClient.ReConnectionSignalR hub.StartAsync", t.Exception);
                    AppDataChanged(WechatLoinSignalRStatue.Error, null, new MiverioException("【SignalR】WechatLoinSignalRClient.ReConnectionSignalR方法，重新连接失败！"));
                    return;
                }
                _hubConnectionState = HubConnectionState.Connected;
                AppDataChanged(WechatLoinSignalRStatue.ConnectSuccess);
            });
        }

        /// <summary>
        /// 关闭状态，连接关闭后通知外部并停止连接
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        async Task Hub_Closed(Exception ex)
        {
            LogLocalFactory.LogInfo("【SignalR】WechatLoinSignalRClient Hub_Closed事件，连接关闭！");
            Console.WriteLine("SignalR】WechatLoinSignalRClient Hub_Closed事件，连接关闭！");
            // Runs when the connection ends, including after automatic reconnect gives up; a null
            // ex means a normal close, which is still reported as Error with a generated
            // exception.
            _hubConnectionState = HubConnectionState.Disconnected;
            if (ex != null)
            {
                AppDataChanged(WechatLoinSignalRStatue.Error, null, ex);
            }
            else
            {
                AppDataChanged(WechatLoinSignalRStatue.Error, null, new MiverioException("SignalR WechatLoinSignalRClient HubClosed事件，连接关闭！"));
            }
            // Stops the hub without awaiting it, so this handler returns before the stop finishes.
            Dispose();
        }

        /// <summary>
        /// 服务器发出重连事件
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        async Task Hub_Reconnecting(Exception ex)
        {
            LogLocalFactory.LogInfo("【SignalR】 WechatLoinSignalRClient Hub_Reconnecting事件，重试连接中...");
            Console.WriteLine("SignalR】WechatLoinSignalRClient Hub_Reconnecting事件，重试连接中...");
            _hubConnectionState = HubConnectionState.Reconnecting;
            // The exception that started the reconnect goes out as the event's third argument.
            AppDataChanged(WechatLoinSignalRStatue.Reconnecting, null, ex);

        }


        /// <summary>
        /// 重试连接成功后再重新启动接受服务器推送
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        async Task Hub_Reconnected(string result)
        {
            LogLocalFactory.LogInfo("【SignalR】 WechatLoinSignalRClient Hub_Reconnected事件，重试连接成功！");
            Console.WriteLine("SignalR】 WechatLoinSignalRClient Hub_Reconnected事件，重试连接成功！");
            // Connected is set before the hub is checked; if the hub is not actually connected, a
            // manual restart follows, which sets Reconnecting again.
            _hubConnectionState = HubConnectionState.Connected;
            if (hub.State == HubConnectionState.Connected)
            {
                _hubConnectionState = HubConnectionState.Connected;
                AppDataChanged(WechatLoinSignalRStatue.ConnectSuccess);
                return;
            }
            ReConnectionSignalR();
        }
        public void Dispose()
        {
            _hubConnectionState = HubConnectionState.Disconnected;
            // StopAsync is started but not awaited, and a hub that was never built because the
            // address was empty is skipped.
            hub?.StopAsync();
        }
    }
}
