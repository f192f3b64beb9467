/*
 * Builds the delivery detail view from its XAML, then puts the close label on top of its siblings.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryDetailContentPage : ContentView
    {
        public DeliveryDetailContentPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which sets CloseButton; raising it draws it above
            // overlapping grid children so it gets taps.
            MainGrid.RaiseChild(CloseButton);
        }
    }
}
