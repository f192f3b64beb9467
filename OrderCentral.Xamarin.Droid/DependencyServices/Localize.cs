/*
 * Bridges the Android default locale to .NET cultures. It either returns the locale as a
 * CultureInfo or applies it to the current thread's culture and UI culture.
 */
using OrderCentral.Xamarin.Interfaces;
using System;
using System.Globalization;
using System.Threading;

namespace OrderCentral.Xamarin.Droid.DependencyServices
{
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            var androidLocale = Java.Util.Locale.Default;
            var netLanguage = androidLocale.ToString().Replace("_", "-"); // turns pt_BR into pt-BR

            System.Console.WriteLine("android:" + androidLocale.ToString());
            System.Console.WriteLine("net:" + netLanguage);
            System.Console.WriteLine(Thread.CurrentThread.CurrentCulture);
            System.Console.WriteLine(Thread.CurrentThread.CurrentUICulture);

            try
            {
                return new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException)
            {
                // A locale name that .NET does not recognise falls back to this fixed culture
                // instead of throwing.
                return new CultureInfo("sv-SE");
            }
        }

        public void SetLocale()
        {
            var androidLocale = Java.Util.Locale.Default;
            var netLanguage = androidLocale.ToString().Replace("_", "-"); // turns pt_BR into pt-BR

            // Unlike GetCurrentCultureInfo, there is no fallback here. An unrecognised locale name
            // throws from this constructor and leaves the thread cultures unchanged.
            var ci = new CultureInfo(netLanguage);
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }
    }
}
