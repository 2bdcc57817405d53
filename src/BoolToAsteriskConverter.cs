/*
 * Maps a boolean to a marker for display: true becomes an asterisk and false a single space, and
 * only an exact asterisk string converts back to true.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Talrotro.OfficeTools.HotKeyManager
{
    internal class BoolToAsteriskConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxes without a check, so the bound value must be a Boolean.
            return (Boolean)value ? "*" : " ";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return false;

            if (value is string)
                return (string)value == "*";
                
            return false;
        }
    }
}
