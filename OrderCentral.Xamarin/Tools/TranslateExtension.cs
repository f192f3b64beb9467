/*
 * XAML markup extension that translates its Text key. It reads the culture from ILocalize when the
 * extension is created and looks the key up in the app's localization resources.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using OrderCentral.Xamarin.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Tools
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        readonly CultureInfo ci;
        const string ResourceId = "OrderCentral.Xamarin.Resources.Localization";

        public TranslateExtension()
        {
            ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                // A missing Text gives an empty string rather than null.
                return "";
            }

            var translation = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly).
            GetString(Text, ci);

            // If the key has no translation for the culture or its fallbacks, the key itself is
            // shown, so untranslated text still appears.
            if (translation == null)
            {
                translation = Text;
            }

            return translation;
        }
    }
}
