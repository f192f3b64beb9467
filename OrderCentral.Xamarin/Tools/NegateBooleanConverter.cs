/*
 * Binding converter that inverts a bool in both directions; a null or non-bool value throws on the
 * cast.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using OrderCentral.Xamarin.Domain.Models;

namespace OrderCentral.Xamarin.Tools
{

    class NegateBooleanConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
        #endregion


    }
}
