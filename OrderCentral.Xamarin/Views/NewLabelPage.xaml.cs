/*
 * Code-behind for the new-label screen, which passes page lifecycle events to its view model and
 * then to the embedded item list (PageBody), each time after the base handler has run.
 */
using OrderCentral.Xamarin.Tools;
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewLabelPage : ContentPage
    {
        public NewLabelPage()
        {
            // Builds the XAML tree and assigns PageBody, which the lifecycle overrides below
            // depend on.
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // If the binding context is not a ViewModelBase, including when it is null, only the
            // view model call is skipped and the list is still notified.
            if (BindingContext is ViewModelBase vm)
            {
                vm.OnPageAppearing();
            }

            PageBody.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (BindingContext is ViewModelBase vm)
            {
                vm.OnPageDisappearing();
            }

            PageBody.OnDisappearing();
        }

    }
}
