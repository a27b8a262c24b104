/*
 * Binding converter that turns a double into a uniform Thickness with the same value on all four
 * sides; it converts one way only.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace WPF.Converters
{
    public class DoubleToThicknessConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new Thickness((double)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
