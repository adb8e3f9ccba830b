using System;
using System.Globalization;
using System.Windows.Data;

namespace EvroNix.Schedules.ReadOnly.Controls
{
    /// <summary>
    /// 把多个绑定值合成 object[]，用作命令参数（时间选择器的确定命令收到 {DataContext, 选择器}）
    /// </summary>
    public class ValuesToArrayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns a copy, so the command parameter does not share the array handed in by the
            // binding.
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only; binding back throws.
            throw new NotSupportedException();
        }
    }
}
