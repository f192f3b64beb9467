/*
 * Extracts the tapped item from ItemTappedEventArgs for a binding. Any other value, including
 * null, throws ArgumentException, and converting back always throws NotSupportedException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

 
namespace OrderCentral.Xamarin.Tools
{
    public class ItemTappedEventArgsConverter : global::Xamarin.Forms.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var tappedEventArgs = value as ItemTappedEventArgs;
            if (!(value is ItemTappedEventArgs))
                throw new System.ArgumentException("Expected TappedEventArgs as value", "value");

            return tappedEventArgs.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
