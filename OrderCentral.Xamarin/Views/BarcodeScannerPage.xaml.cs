/*
 * Ties the page's lifecycle to its own view model and the embedded product detail view. Appearing
 * notifies both view models, subscribes the detail view to messages and sets up the toolbar back
 * button through a platform service. Disappearing undoes these steps in the same order, then asks
 * a platform service to clear send buttons.
 */
using OrderCentral.Xamarin.Tools;
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarcodeScannerPage : ContentPage
    {
        private System.Windows.Input.ICommand toolbarBindingCommand;

        public BarcodeScannerPage()
        {
            InitializeComponent();
            ScannedItemsList.ItemTemplate = CreateScannedItemTemplate();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ViewModelBase barcodeScannerVm = BindingContext as ViewModelBase;
            // The null-conditional call skips the notification when BindingContext is not a
            // ViewModelBase.
            barcodeScannerVm?.OnPageAppearing();

            ViewModelBase productVm = ProductDetailView.BindingContext as ViewModelBase;
            productVm?.OnPageAppearing();

            ProductDetailView.SubscribeToMessages();

            DependencyService.Get<IHandleToolbarBackButton>().InitializeToolbar(true);
        }

        private void OnSendClick()
        {
            // Marshals to the main thread and executes the command only when CanExecute with a
            // null parameter allows it.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (toolbarBindingCommand.CanExecute(null))
                {
                    toolbarBindingCommand.Execute(null);
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            ViewModelBase barcodeScannerVm = BindingContext as ViewModelBase;
            barcodeScannerVm?.OnPageDisappearing();

            ViewModelBase productVm = ProductDetailView.BindingContext as ViewModelBase;
            productVm?.OnPageDisappearing();

            // Pairs with the SubscribeToMessages call in OnAppearing.
            ProductDetailView.UnsubscribeFromMessages();

            var handler = DependencyService.Get<IBarcodeScannerPageClearSendButtons>();
            // When no platform registers this service, the clearing step is skipped.
            handler?.ClearSendButtons();
        }
    }
}
