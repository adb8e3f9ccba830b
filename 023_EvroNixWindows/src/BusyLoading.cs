/*
 * A lock-guarded counter decides which call touches the window. Only the ShowBusy that raises it
 * from 0 to 1 creates the window, and only the CloseBusy that lowers it from 1 to 0 closes it.
 * Both are marshalled through Invoke to the UI dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace EvroNix.Windows
{
    /// <summary>
    /// 忙碌提示：ShowBusy 在主窗口上显示“加载中”，CloseBusy 关闭；成对调用可嵌套，最后一次 CloseBusy 才关闭。
    /// Init 在程序启动时记下界面线程的调度器，之后可在任意线程调用。
    /// </summary>
    public static class BusyLoading
    {
        private static readonly object Gate = new object();
        private static Dispatcher dispatcher;
        private static Window window;
        /// <summary>
        /// Number of open ShowBusy calls. It never drops below zero because CloseBusy ignores calls
        /// at zero.
        /// </summary>
        private static int count;

        public static void Init()
        {
            dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
        }

        public static void ShowBusy(string message = "加载中...")
        {
            lock (Gate)
            {
                count++;
                if (count > 1)
                {
                    // Nested calls only count; their message is ignored, so the first caller's
                    // text stays shown.
                    return;
                }
            }
            Invoke(() =>
            {
                if (window != null)
                {
                    return;
                }
                Window owner = Application.Current?.MainWindow;
                window = new Window
                {
                    WindowStyle = WindowStyle.None,
                    AllowsTransparency = true,
                    Background = new SolidColorBrush(Color.FromArgb(0x66, 0, 0, 0)),
                    ShowInTaskbar = false,
                    Topmost = owner == null,
                    WindowStartupLocation = owner != null && owner.IsVisible ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    Content = new TextBlock { Text = message, Foreground = Brushes.White, Margin = new Thickness(24, 16, 24, 16) }
                };
                // With no main window at all, the busy window is Topmost and centred on screen.
                // With a visible main window, it is owned by it and centred over it. An invisible
                // main window gets neither.
                if (owner != null && owner.IsVisible)
                {
                    window.Owner = owner;
                }
                window.Show();
            });
        }

        public static void CloseBusy()
        {
            lock (Gate)
            {
                if (count == 0)
                {
                    return;
                }
                count--;
                if (count > 0)
                {
                    return;
                }
            }
            Invoke(() =>
            {
                window?.Close();
                window = null;
            });
        }

        private static void Invoke(Action action)
        {
            // Falls back to the application dispatcher when Init was never called. With neither
            // dispatcher, the action is dropped even though the count has already changed.
            Dispatcher ui = dispatcher ?? Application.Current?.Dispatcher;
            if (ui == null)
            {
                return;
            }
            if (ui.CheckAccess())
            {
                action();
            }
            else
            {
                // BeginInvoke queues without waiting, so callers off the UI thread return before
                // the window appears or closes.
                ui.BeginInvoke(action);
            }
        }
    }
}
