/*
 * Code-behind for the product card: it only loads the XAML, whose controls bind to a view model
 * the markup attaches.
 */
using OrderCentral.Xamarin.Tools;
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductDetailContentPage : ContentView
    {
        public ProductDetailContentPage()
        {
            // Builds the compiled XAML tree; named elements such as QuantityEntry stay null until
            // this runs.
            InitializeComponent();
        }
    }
}
