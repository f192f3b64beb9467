/*
 * Code-behind that builds the page's XAML layout and, on each appearance, hands the event to its
 * bound view model.
 */
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderTemplatePage : ContentPage
    {
        public OrderTemplatePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Pages whose binding context is null or not a ViewModelBase skip the notification
            // silently.
            if (BindingContext is ViewModelBase contextBase)
            {
                contextBase.OnPageAppearing();
            }
        }
    }
}
