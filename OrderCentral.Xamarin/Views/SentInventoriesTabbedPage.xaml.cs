/*
 * Code-behind that only loads the XAML layout; the XAML's locator setting attaches the view model.
 */
using OrderCentral.Xamarin.ViewModels;
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SentInventoriesTabbedPage : ContentPage
    {
        public SentInventoriesTabbedPage()
        {
            // Builds the controls declared in XAML; without it the page shows nothing.
            InitializeComponent();
        }
    }
}
