/*
 * Maps a visibility bool to a translation offset: true gives 0 and false gives -500. Back again,
 * any negative number means false and zero or above means true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.Tools
{
    class VisibilityToTranslateConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if the bound value is null or not a bool; ConvertBack likewise
            // requires an int.
            if ((bool)value == true) return 0;
            else return -500;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((int)value < 0) return false;
            else return true;
        }
        #endregion
    }
}
