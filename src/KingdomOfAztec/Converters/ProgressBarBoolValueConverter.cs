/*
 * Converts a bound int to true once it reaches a threshold passed as a numeric string parameter:
 * value 3 with parameter "2" gives true. Converting back throws.
 */
using System;
using System.Globalization;

namespace KingdomOfAztec.Converters
{
    internal class ProgressBarBoolValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (int)value >= int.Parse((string)parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
