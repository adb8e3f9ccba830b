/*
 * Main window that lives in the system tray. Closing only hides it: the tray menu's Open item
 * restores it, and its Exit item ends the process. A dedicated thread listens on a named pipe, and
 * each "show" line brings the window forward, so another process can raise this one. The window is
 * shown on the ShowMainWindowView message and hidden when logout finishes.
 */
using Castle.Core.Internal;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.LogService.LogLocal;
using Miverio.IA.WebApiClient;
using Newtonsoft.Json;
using RelationshipDepict;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Application = System.Windows.Application;
using Control = System.Windows.Controls.Control;
using Image = System.Windows.Controls.Image;
using Icon = System.Drawing.Icon;
using MenuItem = System.Windows.Controls.MenuItem;
using Thread = System.Threading.Thread;

namespace RelationshipDepict
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : MetroWindow
    {

        public MainWindow()
        {
            InitializeComponent();
            InitNotifyIcon();
            // A Thread created this way is a foreground thread, and this one loops forever.
            // exit_Click ends the process with Environment.Exit regardless.
            Thread thread = new Thread(ThreadReceive);
            thread.Start();
            //监听主界面启动完成事件 ->显示启动页面
            MessageEventBus.Instance.Subscribe(MessageTokens.ShowMainWindowView, WindowStartComplete);
            MessageEventBus.Instance.Subscribe(MessageTokens.LoginOutFinishedEvent, LoginOutEventHandler);
        }
        private readonly NotifyIcon nIcon = new NotifyIcon();
        private void InitNotifyIcon()
        {
            nIcon.Visible = true;
            // The icon is loaded from Resources under the application base directory. The Icon
            // constructor throws if the file is missing.
            string path = AppDomain.CurrentDomain.BaseDirectory + "Resources\\logo.ico";
            Icon icon = new Icon(path);
            nIcon.Icon = icon;
            nIcon.Text = "脑力图";
            // A click with any mouse button on the tray icon and the Open menu item both go to
            // show_Click.
            nIcon.MouseClick += show_Click;
            ContextMenuStrip newContextMenu = new ContextMenuStrip();
            ToolStripMenuItem menuItem = new ToolStripMenuItem("打开");
            menuItem.Click += show_Click;
            newContextMenu.Items.Add(menuItem);
            ToolStripMenuItem menuItemExit = new ToolStripMenuItem("退出");
            menuItemExit.Click += exit_Click;
            newContextMenu.Items.Add(menuItemExit);
            nIcon.ContextMenuStrip = newContextMenu;
        }
        private void exit_Click(object sender, EventArgs e)
        {
            // A registered AppClosingEvent can veto the exit: only an explicit true continues, and
            // null or false cancels.
            Func<object, bool?> sysExitHandle = SystemContext.AppClosingEvent;
            if (sysExitHandle != null)
            {
                var b = sysExitHandle(null);
                if (b == null || !b.Value)
                {
                    return;
                }
            }
            // A tracking message for the exit is published before the process terminates.
            MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() { Argument = new HCommandTracking() { ModuleType = "系统登录", EventOpera = "退出", OperaType = "退出系统" } });
            Environment.Exit(0);
        }

        private void show_Click(object Sender, EventArgs e)
        {
            // The window is restored from minimized in every case, but shown and activated only
            // once a user is logged in.
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Normal;
            }
            if (SystemContext.IsLogined)
            {
                this.Show();
                this.Activate();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancelling the close keeps the window alive and only hides it. The process ends
            // through the tray Exit item.
            e.Cancel = true;
            this.Hide();
            base.OnClosing(e);
        }
        /// <summary>退出登录后隐藏主窗口</summary>
        private void LoginOutEventHandler(object sender, MessageEventArgs args)
        {
            // The logout message may arrive off the UI thread, so the hide is marshalled onto it.
            ViewModelBase.InvokeOnUIThread(() =>
            {
                this.Hide();
            });
        }
        private void ThreadReceive()
        {
            try
            {
                while (true)
                {
                    // Each pass creates a new pipe server, waits for one client and reads lines.
                    // Reading stops at the first line that is not "show", or at end of stream,
                    // where ReadLine returns null. The pipe is then disposed and the loop opens a
                    // fresh one. Any exception ends the loop after logging, so later show requests
                    // go unanswered.
                    using (NamedPipeServerStream pipeServer = new NamedPipeServerStream("BrainMapPipe"))
                    {
                        pipeServer.WaitForConnection();
                        using (StreamReader reader = new StreamReader(pipeServer))
                        {
                            while (reader.ReadLine() == "show")
                            {
                                // Dispatcher.Invoke runs the show on the UI thread and waits for
                                // it before reading the next line.
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    if (this.WindowState == WindowState.Minimized)
                                    {
                                        this.WindowState = WindowState.Normal;
                                    }
                                    this.Show();
                                    this.Activate();
                                }));
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LogLocalFactory.LogError("管道接收数据失败", ex);
            }
        }

        /// <summary>主界面启动完成</summary>
        private void WindowStartComplete(object sender, MessageEventArgs args)
        {
            MessageEventBus.Instance.UnSubscribe(MessageTokens.WindowStartComplete, WindowStartComplete);
            ViewModelBase.InvokeOnUIThread(() =>
            {
                // Showing is marshalled to the UI thread because the message can be published from
                // another thread.
                this.Show();
                this.Activate();
            });
        }
    }
}
