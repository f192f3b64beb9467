/*
 * Code-behind for the sent-orders page; its list, bindings and button are all declared in the
 * compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OrderCentral.Xamarin.ViewModels;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SentOrdersTabbedPage : ContentPage
    {
        public SentOrdersTabbedPage()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
