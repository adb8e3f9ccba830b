/*
 * Checks a web API for a newer product version and, on command, downloads the update package and
 * launches it. CheckedUpdate runs at initialization on a background task and fills the file URL,
 * version text and State that the update command relies on. UpdateCommandEccute downloads the
 * package while its callback writes progress into Pvalue, MaxNum and Num. A five-second
 * DispatcherTimer reads that progress and ends the process once the download stalls. When the
 * download completes, the window closes and the downloaded file is started.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;

using EvroNix.Windows;

using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.LogService.LogLocal;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.WebApiClient;

namespace RelationshipDepict.View
{
    [RegisterViewModelUrl(typeof(VersionInfoView))]
    public class VersionInfoViewModel : HViewModelBase
    {
        /// <summary>
        /// Set only by CheckedUpdate when the server reports a newer version; UpdateCommandEccute
        /// rejects the command while fileUrl is still null or empty.
        /// </summary>
        private string fileUrl;
        private string fileName;
        private string updateInfoText;
        /// <summary>
        /// Written by the download progress callback: bytes received so far and total size, which
        /// both the progress bar and the stall timer read.
        /// </summary>
        private long pvalue;
        private long maxNum;
        private int num;
        /// <summary>
        /// Starts as Checking, the enum's first member, until CheckedUpdate or the command changes
        /// it.
        /// </summary>
        private VesionState state;
        /// <summary>
        /// 是否强更
        /// </summary>
        public bool IsForeceUpdate
        {
            get;
            set;
        }
        public string UpdateInfoText
        {
            get { return updateInfoText; }
            set { updateInfoText = value; RaisePropertyChanged("UpdateInfoText"); }
        }
        public long Pvalue
        {
            get { return pvalue; }
            set { pvalue = value; RaisePropertyChanged("Pvalue"); }
        }
        /// <summary>
        /// 获取下载文件总大小
        /// </summary>
        public long MaxNum
        {
            get { return maxNum; }
            set { maxNum = value; RaisePropertyChanged("MaxNum"); }
        }
        public int Num
        {
            get { return num; }
            set { num = value; RaisePropertyChanged("Num"); }
        }
        public VesionState State
        {
            get { return state; }
            set { state = value; RaisePropertyChanged("State"); }
        }
        public enum VesionState
        {
            Checking,
            /// <summary>
            /// 最新版
            /// </summary>
            MaxVersion,

            Updated,

            Downloading,
            /// <summary>
            /// 更新失败
            /// </summary>
            Failed
        }
        private string maxVersion;
        public string MaxVersion
        {
            get { return maxVersion; }
            set { maxVersion = value; RaisePropertyChanged("MaxVersion"); }
        }
        /// <summary>
        /// Recomputed on every timer tick; true only when progress moved since the previous tick.
        /// </summary>
        private bool IsDownLoad= true;
        public VersionInfoViewModel()
        {
            CheckedTime = DateTime.Now;
            UpdateCommand = new HCommand(UpdateCommandEccute);
            IsShowTitle = false;
            // Created but not started here; UpdateCommandEccute starts it after the download
            // begins.
            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Interval = TimeSpan.FromSeconds(5);
            dispatcherTimer.Tick += TimeEventHandler;
        }
        private DateTime checkedTime;
        private int count = 0;
        private DispatcherTimer dispatcherTimer;
        private long curValue = 0;
        public DateTime CheckedTime
        {
            get { return checkedTime; }
            set { checkedTime = value; RaisePropertyChanged("CheckedTime"); }
        }
        /// <summary>
        /// Stall watchdog. Suppose tick A sees new progress: count resets to 0 and ends at 1.
        /// Stalled tick B finds count 1, which is not above 1, so it only raises count to 2.
        /// Stalled tick C finds count 2 with IsDownLoad false, so it shows the network error and
        /// exits, about ten seconds after the last progress was seen.
        /// </summary>
        private void TimeEventHandler(object obj, EventArgs e)
        {
            if (Pvalue != 0 && Pvalue != curValue && Pvalue!= MaxNum)
            {
                curValue = Pvalue;
                IsDownLoad = true;
                count = 0;
            }
            else 
            {
                IsDownLoad = false;
            }

            if (count > 1)
            {
                if (Pvalue == 0 || !IsDownLoad)
                {
                    VTAMessageBox.ShowInfo("网络异常，下载升级包失败，请重新启动脑力图进行升级。", DialogInfoTypes.Error);
                    this.Windowbase.Close();
                    dispatcherTimer.Stop();
                    Environment.Exit(0);
                    Process.GetCurrentProcess().Kill();
                }
            }
            // Once received bytes reach the total, the watchdog stops.
            if (MaxNum <= Pvalue)
            {
                dispatcherTimer.Stop();
            }
            count += 1;
        }
        /// <summary>
        /// The returned task is not awaited, so initialization finishes before the version check
        /// does.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();
            CheckedUpdate();
        }
        /// <summary>
        /// 更新升级命令执行
        /// </summary>
        private void UpdateCommandEccute(object obj)
        {
            // If no URL is known, State drops back to Updated so the update action stays offered.
            State = VesionState.Downloading;
            if (string.IsNullOrEmpty(fileUrl))
            {
                State = VesionState.Updated;
                VTAMessageBox.ShowInfo("升级包路径无效。", DialogInfoTypes.Error);
                return;
            }
            string localPath = FileAndFolderConstants.LocalApplicationDataPath + "\\update" + DateTime.Now.ToString("yyyy-MM-dd") + System.IO.Path.GetExtension(fileName);
            try
            {
                // The first callback reports progress and the second reports completion, with a
                // cancel flag and any exception.
                WebApiClient.DownFile(fileUrl, localPath, (de, t1) =>
                {
                    Pvalue = de;
                    MaxNum = t1;
                    // Percentage for the view; for example, 512 of 2048 bytes gives 25.
                    this.Num = (int)((double)this.Pvalue / (double)this.MaxNum*100);
                }, (concel, exception) =>
                {
                    if (exception != null)
                    {
                        ExceptionHelper.CatchAndLog(exception);
                        VTAMessageBox.ShowInfo("网络异常，下载升级包失败，请重新启动脑力图进行升级。", DialogInfoTypes.Error);
                        Windowbase?.Close();
                        Environment.Exit(0);
                        Process.GetCurrentProcess().Kill();
                        return;
                    }
                    // A cancelled download, or a disposed view model, only stops the watchdog and
                    // launches nothing.
                    if (DisposeState || concel)
                    {
                        dispatcherTimer.Stop();
                        return;
                    }
                    try
                    {
                        Windowbase?.Close();
                        // The downloaded package runs with argument "2" for a forced update and
                        // "1" otherwise.
                        ProcessHelper.RunProcessInNewWindow(localPath, IsForeceUpdate ? "2" : "1");
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.Show(ex);
                        return;
                    }
                }
                );
                // The watchdog starts only after DownFile returns without throwing.
                dispatcherTimer.Start();
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }
        public Task<bool> CheckedUpdate()
        {
            // Runs on a thread-pool task, so property changes here are raised off the UI thread.
            return Task.Factory.StartNew(() =>
            {
                string newVersion = string.Empty;
                try
                {
                    var requestModel = new { productId = SystemContext.Product.ProductId, platform = "1", softwareType = "1", curVersion = "",installedVersion= SystemContext.Product.InstalledVersion?.ToString() };
                    dynamic result = WebApiClient.Post<dynamic>(WebApiUrl.GetNewVersion, null, requestModel);
                    // With no data, only the server message is logged and State stays unchanged.
                    if (result.data == null)
                    {
                        LogLocalFactory.LogInfo($"{result.message}");
                        return IsForeceUpdate;
                    }
                    newVersion = result.data.version;
                    // An unparsable version string falls to the else branch and is treated as
                    // already current.
                    if (Version.TryParse(newVersion, out Version targetVersion) && SystemContext.Product.InstalledVersion < targetVersion)
                    {
                        string updateTime = result.data.updateTime;
                        fileUrl = result.data.url;
                        fileName = result.data.fileName;
                        object content = result.data.updateContent;
                        this.UpdateInfoText = $"版本号：{newVersion} 更新日期：{updateTime}{Environment.NewLine}{content}";
                        IsForeceUpdate = result.data.isforceUpdate;
                        MaxVersion = newVersion;
                        State = VesionState.Updated;
                        // Published only when a newer version is found.
                        MessageEventBus.Instance.Publish(MessageTokens.WindowStartComplete,null,null);
                    }
                    else
                    {
                        State = VesionState.MaxVersion;
                        MaxVersion = SystemContext.Product.InstalledVersion.ToString();
                    }
                }
                catch (System.Net.Sockets.SocketException ex)
                {
                    // A socket failure is shown to the user but, unlike other exceptions, leaves
                    // State unchanged rather than setting Failed.
                    ExceptionHelper.Show(ex, ex.Message);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex);
                    State = VesionState.Failed;
                }
                // Logged on every path that reaches the end of the task, including after caught
                // exceptions.
                LogLocalFactory.LogInfo($"是否强制升级版本{IsForeceUpdate}当前版本{SystemContext.Product.InstalledVersion?.ToString()}目标版本信息{newVersion}");
                return IsForeceUpdate;
            }
            );
        }
        public ICommand UpdateCommand { get; set; }
    }
}
