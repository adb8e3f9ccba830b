/*
 * Keeps one SignalR connection to the brain site's friend hub and reports its state through a
 * static event. Start builds the connection with automatic reconnect and raises 链接中. It then
 * starts the connection and calls PostServiceAddAccount, which registers the current user ID on
 * the hub and raises 链接成功. Closing or a failed start raises 离线 with an exception, and a reconnect
 * registers the user again. Restart stops and disposes the current hub before Start replaces the
 * shared hub field.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Infrastructure.Core.Configuration;
using Miverio.IA.Infrastructure.Core.Exceptions;
using Miverio.IA.LogService.LogLocal;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Threading.Tasks;
using EvroNix.Web.Contract;

namespace Miverio.IA.WebApiClient
{
    public class BrainSignalRClient
    {
        /// <summary>
        /// Built once, when the singleton is created: the trimmed BrainWebSite setting followed by
        /// the hub path, which begins with a slash.
        /// </summary>
        private string _address = ApplicationSettingsFactory.GetApplicationSettings().BrainWebSite.Trim() + WebApiUrl.FriendSingalRAddress;

        private static BrainSignalRClient _Instance = new BrainSignalRClient();
        public static BrainSignalRClient Instance => _Instance;

        public static event Action<BrainSignalRStatue, object, Exception> SignalRStateChangedEvent;//委托

        public  static void AppDataChanged(BrainSignalRStatue @enum,object dto=null,Exception ex=null)
        {
            if (SignalRStateChangedEvent == null) return;
            // Returning early when nothing is subscribed avoids invoking a null delegate.
            // DynamicInvoke calls every subscriber through reflection.
            SignalRStateChangedEvent.DynamicInvoke(@enum, dto, ex);
        }
        HubConnection hub;

        /// <summary>
        /// 重启智脑成员消息通道
        /// </summary>
        public async void Restart()
        {
            try
            {
                if(hub!=null)
                {
                    await hub.StopAsync();
                    await hub.DisposeAsync();
                }
                // Start is async void and not awaited, so its failures are handled by its own
                // catch, not by this one.
                Start();
             }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }
        public async void Start()
        {
            try
            {
                hub = new HubConnectionBuilder().WithUrl(_address)
                    .WithAutomaticReconnect()
                    .Build();
                // StopAsync also ends here with a null error, so Close and Restart raise 離线 too.
                // Either way subscribers get an exception.
                hub.Closed += async (error) =>
                {
                    if (error != null)
                    {
                        LogLocalFactory.LogInfo("【SignalR】Hub_Closed事件，异常关闭！");
                        AppDataChanged(BrainSignalRStatue.离线,null,error);
                    }
                    else
                    {
                        LogLocalFactory.LogInfo("【SignalR】Hub_Closed事件，手动关闭！");
                        AppDataChanged(BrainSignalRStatue.离线, null,new MiverioException("SignalR HubClosed事件，连接关闭！",null));
                    }
                };

                // A reconnected client is a new connection to the server, so the user ID is
                // registered again.
                hub.Reconnected += async (error) =>
                {
                    await PostServiceAddAccount();
                };
                AppDataChanged(BrainSignalRStatue.链接中);
                await hub.StartAsync();
 
                // Registration needs a started connection, so it must follow StartAsync.
                await PostServiceAddAccount();
            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError("创建SignalR连接失败！",ex);
                AppDataChanged(BrainSignalRStatue.离线,null, new MiverioException("【SignalR】SignalRInit方法，StartAsync连接失败！",null));
            }
        }


        /// <summary>
        /// 链接成功通知SignalR服务器
        /// </summary>
        /// <returns></returns>
        public async Task PostServiceAddAccount()
        {
            // With no address or no logged-in user ID, the hub call is skipped and 链接成功 is never
            // raised.
            if (string.IsNullOrEmpty(_address) || string.IsNullOrEmpty(SystemContext.User?.UserID))
            {
                LogLocalFactory.LogInfo("【SignalR】PostServiceAddAccont方法，地址和用户参数缺失！");
                return;
            }
            await hub.InvokeAsync<bool>("PostServiceAddAccount", SystemContext.User?.UserID);
            AppDataChanged(BrainSignalRStatue.链接成功);
        }

        /// <summary>
        /// 链接手动关闭
        /// </summary>
        public void Close()
        {
            // Not awaited, so the method returns before the connection stops. The Closed handler
            // later raises 离线.
            hub?.StopAsync();
        }
    }
}
