/*
 * Code-behind for the send confirmation page: the constructor loads the compiled XAML, whose
 * bindings draw the page's data from the view model that the XAML auto-wires as binding context.
 */
namespace OrderCentral.Xamarin.Views
{
    using OrderCentral.Xamarin.Tools;
    using OrderCentral.Xamarin.ViewModels;
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;

    public partial class OrderSendConfirmationPage
        : ContentPage
    {
        private OrderSendConfirmationPageViewModel viewModel;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The as cast leaves the field null when the binding context is not this view model
            // type.
            this.viewModel = this.BindingContext as OrderSendConfirmationPageViewModel;
        }
    }
}
