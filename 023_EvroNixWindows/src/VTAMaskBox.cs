/*
 * Returns the first active window that is not a MessageBoxView. If no such window exists, it
 * returns the application's main window.
 */
using Miverio.IA.Client.Common;
using System.Collections;
using System.Windows;

namespace EvroNix.Windows
{
    public class VTAMaskBox
    {
        /// <summary>
        /// 获取当前活动窗体
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Window Show(UIElement element)
        {
            IEnumerator ie = Application.Current.Windows.GetEnumerator();
            while (ie.MoveNext())
            {
                var window = ie.Current as Window;
                // Open message boxes are skipped even when they are active.
                if (!(window is MessageBoxView))
                    if (window != null && window.IsActive)
                    {
                        return window;
                    }
            }
            // This is reached when no other window is active, for example while the application is
            // in the background; MainWindow itself may be null.
            return Application.Current.MainWindow;
        }
    }

}
