/*
 * Reads the current culture and applies the locale setting.
 */
using System.Globalization;

namespace OrderCentral.Xamarin.Interfaces
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale();
    }
}
