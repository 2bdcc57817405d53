/*
 * A WPF binding converter that maps true to Visible and false to Collapsed, and falls back to
 * Visible for null or non-boolean input.
 */
namespace Talrotro.OfficeTools.HotKeyManager.Converter
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class BooleanToCollapsedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return Visibility.Visible;
            if (!(value is bool))
                return Visibility.Visible;

            return ((bool) value) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hands the value back unchanged, so a two-way binding receives a Visibility rather
            // than a bool.
            return value;
        }
    }
}
