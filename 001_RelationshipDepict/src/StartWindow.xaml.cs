/*
 * Splash window that shows simulated loading progress until startup is reported done. After
 * Loaded, a 30 ms timer raises the bar one step per tick, capped at 90. The WindowStartComplete
 * bus message sets the bar to 99, stops the timer and closes the window, and a bar reaching
 * Maximum also closes it.
 */
using Miverio.IA.Client.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace RelationshipDepict
{
    /// <summary>
    /// Interaction logic for StartWindow.xaml
    /// </summary>
    public partial class StartWindow : Window
    {
        private DispatcherTimer timer;

        public StartWindow()
        {
            this.InitializeComponent();
            this.Loaded += StartWindow_Loaded;

            MessageEventBus.Instance.Subscribe(MessageTokens.WindowStartComplete, WindowStartComplete);
        }

        private void WindowStartComplete(object sender, MessageEventArgs args)
        {
            MessageEventBus.Instance.UnSubscribe(MessageTokens.WindowStartComplete, WindowStartComplete);
            // The bus handler may run off the UI thread, so the control updates and Close go
            // through the window's dispatcher.
            this.Dispatcher.Invoke(() =>
            {
                myProgressBar.Value = 99.0;
                // Null-conditional because completion can arrive before Loaded has created the
                // timer.
                timer?.Stop();
                this.Close();
            });            
        }

        private void MyProgressBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (myProgressBar.Value == myProgressBar.Maximum)
            {
                timer.Stop();//如果加载完成则关闭计时器
                this.Close();//关闭Splash画面
            }
        }

        private void StartWindow_Loaded(object sender, RoutedEventArgs e)
        {
            timer = new DispatcherTimer();      //创建计时器
            timer.Interval = TimeSpan.FromMilliseconds(30);   //设置计时器的时间间隔
            timer.Tick += Timer_Tick;                //绑定计时器
            timer.Start();                      //启动计时器
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // From 0, 90 ticks (about 2.7 s) reach the cap, where the bar waits for the completion
            // message.
            if (myProgressBar.Value >= 90)
            {
                myProgressBar.Value = 90;
            }
            else
            {
                myProgressBar.Value += 1;
            }            
        }
    }
}
