using System;
using System.Net.NetworkInformation;
using System.Threading;

namespace Miverio.IA.WebApiClient
{
    /// <summary>
    /// 网络探测
    /// </summary>
    public class NetWorkDetection
    {
        Ping pingSender = new Ping();
        /// <summary>
        /// 检查是否断网
        /// </summary>
        public static bool IsNetDisconnected =false;
        /// <summary>
        /// 检查出断网以后的次数
        /// </summary>
        int Number=1;
        private static NetWorkDetection _Instance = new NetWorkDetection();
        public static NetWorkDetection Instance => _Instance;
        public static event Action<bool> NetWorkReConnectedEvent;//委托

        private System.Threading.Timer timer;

        public void Init()
        {
            // First check runs at once, then every 5 seconds on a thread-pool thread.
            timer =new System.Threading.Timer(new TimerCallback(Doworke));
            timer.Change(0, 5000);

        }
        private void Doworke(object state)
        {
            // Milliseconds, below the 5-second check interval so a ping ends before the next
            // check starts. An exception or a reply with a non-success status counts as a failure.
            int timeout = 3000;
            try
            {
                // The host is the AppContext setting "networkdetectionhost" when the program sets it.
                reply = pingSender.Send(AppContext.GetData("networkdetectionhost") as string ?? "www.baidu.com", timeout);
                if (reply.Status == IPStatus.Success)
                {
                    if (IsNetDisconnected)
                    {
                        //在网络重复连接后，发送指定事件
                        if (NetWorkReConnectedEvent != null)
                        {
                            // The reconnect event fires only if someone subscribes; otherwise the
                            // flag is cleared below without notice.
                            IsNetDisconnected = false;
                            NetWorkReConnectedEvent(true);
                        }
                    }
                    IsNetDisconnected = false;
                    // Successes do not reset the count, so scattered failures add up. Number
                    // starts at 1, so the first restart needs six failures (30 s at 5 s ticks);
                    // after the reset to 0 it needs seven.
                    if (Number > 6)
                    {
                        Number = 0;
                        //网络异常
                        BrainSignalRClient.Instance.Restart();
                    }
                }
                else
                {
                    Number++;
                    IsNetDisconnected = true;
                }
            }
            catch (Exception)
            {
                Number++;
                IsNetDisconnected = true;
 
            }
        }

        PingReply reply;
    }
}
