/*
 * Keeps one shared error window for Alert calls: Alert builds it or reuses the open one, stores
 * the upload callback and sets the tips text. UpLoad then runs that callback, shows the outcome in
 * the same text and turns the upload button into a close button. The static field is cleared when
 * the window closes, so the next Alert builds a new window.
 */
using System;
using System.Windows;

namespace EvroNix.Messages
{
    public partial class ExceptionLogMessageBoxView
    {
        private static ExceptionLogMessageBoxView current;
        private bool upLoaded;

        /// <summary>
        /// 提示出错；点“上传”时执行 upLoad（上传日志，false 为服务器未收下）。已有一个在显示时只换提示文字。
        /// </summary>
        public static void Alert(Func<bool> upLoad, string tips)
        {
            if (current == null)
            {
                current = new ExceptionLogMessageBoxView { Owner = Application.Current?.MainWindow };
                if (current.Owner == null)
                {
                    current.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                // Clearing the static reference on close makes the next Alert create a new window
                // instead of reusing one that is already closed.
                current.Closed += (s, e) => current = null;
                current.Show();
            }
            var view = current;
            // The callback captures the local view rather than the static field, so the upload
            // result still lands on this window even after current has been reset to null on
            // close.
            view.ConfirmComplated = () => view.upLoaded = upLoad();
            current.txtTips.Text = tips;
            current.btnOk.Content = "上传";
            current.Activate();
        }

        /// <summary>
        /// 上传日志，之后“上传”变成“关闭”
        /// </summary>
        private void UpLoad()
        {
            try
            {
                // Reset first, so a missing callback or a callback that throws leaves the failure
                // message rather than a stale success.
                upLoaded = false;
                ConfirmComplated?.Invoke();
                txtTips.Text = upLoaded ? "日志已上传，感谢您的反馈！" : "日志上传失败，请稍后再试。";
            }
            catch (Exception ex)
            {
                txtTips.Text = "日志上传失败：" + ex.Message;
            }
            finally
            {
                // This sits in finally so that success, failure and an exception all leave the
                // button as a close button.
                Path_block.Visibility = Visibility.Collapsed;
                btnOk.Content = "关闭";
            }
        }
    }
}
