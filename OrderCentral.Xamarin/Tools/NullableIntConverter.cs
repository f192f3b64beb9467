/*
 * Converts between a nullable int and text. Null shows as an empty string, and Convert throws if
 * the value is neither null nor an int.
 */
using System;
using System.Globalization;
using Xamarin.Forms;


namespace OrderCentral.Xamarin.Tools
{
    class NullableIntConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int? nullable = (int?)value;
            string result = string.Empty;

            if (nullable.HasValue)
                result = nullable.Value.ToString();

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value as string;
            int number;
            int? result = null;

            // Parsing ignores the culture argument and uses the current culture; "12.5", "abc" or
            // empty text all become null rather than an error.
            if (int.TryParse(text, out number))
                result = number;

            return result;
        }
        #endregion
    }
}
