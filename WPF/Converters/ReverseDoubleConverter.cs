/*
 * Binding converter that divides BaseValue, optionally multiplied by a numeric parameter, by the
 * bound value; it converts one way only.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace WPF.Converters
{
    public class ReverseDoubleConverter : IValueConverter
    {
        public ReverseDoubleConverter()
        {
            BaseValue = 1;
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
          
            double baseValue = BaseValue;
            if (parameter != null)
            {
                double parameterDoubleValue = 0;
                if (double.TryParse(parameter.ToString(), out parameterDoubleValue))
                {
                    baseValue *= parameterDoubleValue;
                }

            }

            // Both value and parameter are parsed from their string form: e.g. BaseValue 1,
            // parameter 2 and value 4 give 0.5. A zero or unparsable value gives null, while an
            // unparsable parameter is ignored.
            double scale = 0;
            if (double.TryParse(value.ToString(), out scale))
            {
                if (scale != 0)
                {
                    return baseValue / scale;
                }
                return null;
            }
            return null;

        }

        #region IValueConverter Members

        public double BaseValue { get; set; }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

 
    }
}
