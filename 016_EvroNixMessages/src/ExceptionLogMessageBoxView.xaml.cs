/*
 * Shows an exception-log dialog whose main button either closes it or reveals Path_block and
 * queues UpLoad on the UI dispatcher; while Path_block is visible, the window refuses to close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Miverio.IA.Client.Common;
using EvroNix.Quartz;

namespace EvroNix.Messages
{
    public partial class ExceptionLogMessageBoxView :Miverio.IA.Client.Navigation.MetroWindow
    {
        public Action ConfirmComplated;

        private delegate void UpLoadDelegate();

        public ExceptionLogMessageBoxView()
        {
            this.InitializeComponent();
            this.Closing += this.ExceptionLogMessageBoxView_Closing;
        }

        private void ExceptionLogMessageBoxView_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling here blocks every close path while Path_block is showing, including
            // Button_Click_1 and the title bar.
            if (this.Path_block.Visibility == Visibility.Visible)
            {
                e.Cancel = true;
                return;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Content is compared as text, so the button acts as a close button only once its
            // label has been set to exactly this value.
            if (this.btnOk.Content.ToString() == "关闭")
            {
                this.Close();
                return;
            }
            this.Path_block.Visibility = Visibility.Visible;
          
            this.Dispatcher.BeginInvoke(
                       new UpLoadDelegate(UpLoad),
                       System.Windows.Threading.DispatcherPriority.Normal);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
          this.Close();
        }

      
    }
}
