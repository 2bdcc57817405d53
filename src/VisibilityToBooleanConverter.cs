/*
 * Converts a Visibility to a boolean for one-way bindings: Visible gives true, and Hidden and
 * Collapsed both give false. Converting back always throws NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Talrotro.OfficeTools.HotKeyManager
{
    public class VisibilityToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (Visibility)value == Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
