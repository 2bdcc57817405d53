using System;
using System.Windows;
using System.Windows.Data;

namespace Talrotro.OfficeTools.HotKeyManager
{
    /// <summary>
    /// Only Visible maps to true; Hidden and Collapsed both give false. The value must be a
    /// Visibility, or the cast throws.
    /// </summary>
    public class VisibilityToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var val = (Visibility)value;
            return val == Visibility.Visible ? true : false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
