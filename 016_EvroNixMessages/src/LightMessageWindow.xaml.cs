/*
 * Shows short toast-style messages near the bottom centre of the work area. MessageHandle queues
 * messages published on the event bus under LightMessageEvent. A background loop, started once in
 * MessageConsumerInit, drains the queue whenever the shared AutoResetEvent is set. Of the messages
 * waiting at one moment, only the newest is shown: the UI thread places it and makes it visible,
 * it stays up for about 2.6 seconds and is then hidden, and the loop waits for that cycle before
 * reading on.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Miverio.IA.Client.Common;
using System.Threading.Tasks;

namespace EvroNix.Messages
{
    /// <summary>
    /// LightMessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LightMessageWindow : Window
    {
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
            "Message", typeof (string), typeof (LightMessageWindow), new PropertyMetadata(default(string)));

        public string Message
        {
            get { return (string) GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public static readonly DependencyProperty MessageImageProperty = DependencyProperty.Register(
            "MessageImage", typeof (int), typeof (LightMessageWindow), new PropertyMetadata(default(int)));

        public int MessageImage
        {
            get { return (int) GetValue(MessageImageProperty); }
            set { SetValue(MessageImageProperty, value); }
        }

        /// <summary>
        /// The queue belongs to each instance, while the event and lock below are static and shared
        /// by every instance.
        /// </summary>
        private ConcurrentQueue<LightMessageArgs> MessageConsumeQueue;
        private static AutoResetEvent msgConsumeEvent;
        private static object lockObj=new object();

        public LightMessageWindow()
        {
            
           
            InitializeComponent();
            this.Visibility = Visibility.Hidden;

            MessageEventBus.Instance.Subscribe(MessageTokens.LightMessageEvent, MessageHandle);
            MessageConsumerInit();
            
        }

        CancellationTokenSource ShowCancelTokenSource = new CancellationTokenSource();

        public void MessageHandle(object sender, MessageEventArgs args)
        {
            if (MessageConsumeQueue != null)
            {
                // The payload is read from sender, not from args; anything that is not a
                // LightMessageArgs is dropped.
                LightMessageArgs messageArgs = sender as LightMessageArgs;
                if (messageArgs != null)
                {
                    MessageConsumeQueue.Enqueue(messageArgs);
                    // Setting the event wakes the consumer loop; if the loop is busy draining, the
                    // signal stays set, so its next WaitOne returns at once and the new item is
                    // still picked up.
                    msgConsumeEvent.Set();

                }
            }
        }

      
        private void MessageConsumerInit()
        {
            if (MessageConsumeQueue == null)
            {
                lock (lockObj)
                {
                    if (MessageConsumeQueue == null)
                    {
                        MessageConsumeQueue = new ConcurrentQueue<LightMessageArgs>();
                        // Created signalled, so the first WaitOne after the initial MsgConsume
                        // returns at once, and the loop only blocks from its second wait onward.
                        msgConsumeEvent = new AutoResetEvent(true);
                        Task.Factory.StartNew(() =>
                        {
                            while (true)
                            {
                                MsgConsume();
                                if (!msgConsumeEvent.WaitOne())
                                {
                                    break;
                                }
                            }
                        });
                    }
                }
            }
        }

        private void MsgConsume()
        {
            while (MessageConsumeQueue.Count > 0)
            {
                if(MessageConsumeQueue.TryDequeue(out var msgArg))
                {
                    // When more messages are waiting, the one just dequeued is discarded; a burst
                    // of three shows only the third.
                    if(MessageConsumeQueue.Count>0)
                    continue;
                    // Wait() blocks the consumer thread for the whole show/hide cycle, about 200 +
                    // 2600 + 200 ms plus UI work, so two messages are never on screen at once.
                    Task.Run(() => //信息源更新后需要等数据重新加载才提示 之前是table直接拿得sql的数据
                    {
                        Thread.Sleep(200);
                         this.Dispatcher.Invoke(() =>
                            {
                                double theHeight = SystemParameters.WorkArea.Height;
                                this.Top = theHeight - 100;
                                this.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                                this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                                Message = msgArg.Message;
                                MessageImage = (int) msgArg.MessageImage;
                                this.Visibility = Visibility.Visible;

                                // The text is measured at size 12 with the window's font family
                                // and the monitor's DPI, and its width centres the window; a work
                                // area 1920 wide and text 300 wide give Left = 810.
                                DpiScale dpi = VisualTreeHelper.GetDpi(this);

                                FormattedText txt = new FormattedText(msgArg.Message,
                                    CultureInfo.CurrentCulture,
                                    FlowDirection.LeftToRight,
                                    new Typeface(this.FontFamily.ToString()), 12, System.Windows.Media.Brushes.Black,
                                    dpi.PixelsPerDip);

                                this.Left = (SystemParameters.WorkArea.Width - txt.Width)/2;
                            });

                            //隐藏 让它消失
                            Thread.Sleep(2600);
                            this.Dispatcher.Invoke(() =>
                            {
                                this.Visibility = Visibility.Hidden;
                            });
                            Thread.Sleep(200);
                        }, ShowCancelTokenSource.Token).Wait();
                }
                       
                    
            }
        }

        private void userControl_Loaded(object sender, RoutedEventArgs e)
        {
            
                // Same vertical placement MsgConsume uses: 100 units above the bottom of the work
                // area.
                double theHeight = SystemParameters.WorkArea.Height;
                this.Top = theHeight - 100;
            

        }
    }
}
