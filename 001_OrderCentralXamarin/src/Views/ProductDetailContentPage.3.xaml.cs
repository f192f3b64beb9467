/*
 * Declares a content view marked for compiled XAML. Its constructor runs no statements, so
 * construction adds nothing beyond what ContentView itself does.
 */
using OrderCentral.Xamarin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OrderCentral.Xamarin;
using OrderCentral.Xamarin.CustomViews;
using OrderCentral.Xamarin.ViewModels.Base;
using OrderCentral.Xamarin.Services.NavigationService;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductDetailContentPage : ContentView
    {
        public ProductDetailContentPage()
        {
        }
    }
}
