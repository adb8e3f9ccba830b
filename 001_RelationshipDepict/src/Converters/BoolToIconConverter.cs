/*
 * Chooses the avatar brush for an online flag. The bound value is turned into text and parsed as a
 * bool: a true result gives the red brush, and anything else gives the gray one. Both brushes are
 * read once from the application resources when the type is first used. Converting back is not
 * supported and returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace RelationshipDepict.Converters
{
    /// <summary>
    /// 是否在线转换为在线头像或者离线头像
    /// </summary>
    public class BoolToIconConverter : IValueConverter
    {
        /// <summary>
        /// 灰色头像
        /// </summary>
        private static ImageBrush grayIcon = System.Windows.Application.Current.Resources["img_defaultUserIcon_Gray"] as ImageBrush;
        /// <summary>
        /// 红色头像
        /// </summary>
        private static ImageBrush redIcon = System.Windows.Application.Current.Resources["img_defaultUserIcon_Red"] as ImageBrush;



        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var useIcon = grayIcon;//默认灰色头像
            try
            {
                bool isOnline;
                // A null value becomes empty text, which fails to parse and leaves isOnline false.
                var text = value == null ? "" : value.ToString();
                // TryParse ignores case and surrounding spaces, so "True" or " true " give red,
                // while "1" or "yes" fail and give gray.
                bool.TryParse(text, out isOnline);
                if (isOnline)
                {
                    useIcon = redIcon;//返回在线头像
                }
                else
                {
                    useIcon = grayIcon;//返回离线头像
                }
            }
            catch (Exception)
            {
            }
            return useIcon;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
