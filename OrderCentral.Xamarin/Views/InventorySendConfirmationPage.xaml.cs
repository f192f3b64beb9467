/*
 * Code-behind with no logic of its own: the constructor loads the compiled XAML layout, whose
 * controls bind to the page's BindingContext.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventorySendConfirmationPage : ContentPage
    {
        public InventorySendConfirmationPage()
        {
            // Builds the control tree declared in the XAML; without this call the page stays
            // empty.
            InitializeComponent();
        }
    }
}
