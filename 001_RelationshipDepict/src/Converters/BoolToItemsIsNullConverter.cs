/*
 * Turns a bound task collection into an "is empty" flag. The result is true unless the value is a
 * Collection<TaskInfoModel> holding at least one item.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;

namespace RelationshipDepict.Converters
{
    public class BoolToItemsIsNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool returnBool = true;
            try
            {
                if (value != null)
                {
                    // For a value of another type the as-cast gives null, so the lifted comparison
                    // null > 0 is false and true is returned.
                    returnBool = (value as Collection<TaskInfoModel>)?.Count > 0 ? false : true;
                }
            }
            catch (Exception)
            {
            }
            return returnBool;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
