/*
 * Looks up localized strings with a new ResourceManager on each call. The culture is read once
 * from the platform's ILocalize service when the class is first used, and the comment argument is
 * ignored.
 */
using OrderCentral.Xamarin.Interfaces;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.Tools
{
    public class Localize
    {
        static readonly CultureInfo ci;

        static Localize()
        {
            ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        }

        public static string GetString(string key, string comment)
        {
            var resourceManager = new ResourceManager("OrderCentral.Xamarin.Resources.Localization", typeof(Localize).GetTypeInfo().Assembly);

            return resourceManager.GetString(key, ci);
        }
    }
}
