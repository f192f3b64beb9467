/*
 * Code-behind for the scanner page that only loads its compiled markup; the markup's
 * ViewModelLocator.AutoWireViewModel setting handles the binding context.
 */
using OrderCentral.Xamarin.ViewModels;
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarcodeScannerPage : ContentPage
    {
        public BarcodeScannerPage()
        {
            // Builds the markup's elements; named ones such as ProductDetailView are null until
            // this runs.
            InitializeComponent();
        }
    }
}
