/*
 * Code-behind for the deliveries page that passes its appearing and disappearing events on to the
 * page's view model and to the embedded detail panel's view model. While the page is visible, it
 * listens for two messages that slide the detail panel in (to x = 0) or back out (to x = -1000)
 * over 500 ms; both subscriptions are removed when the page disappears.
 */
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryPage : ContentPage
    {
        public DeliveryPage()
        {
            InitializeComponent();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (BindingContext is ViewModelBase viewModelBase)
                viewModelBase.OnPageAppearing();

            MessagingCenter.Subscribe<object>(this, "ShowProductDetailDialog", (sender) =>
            {
                // Messages may arrive on any thread, so the animation is marshalled to the UI
                // thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    DeliveryDetail.TranslateTo(0, 0, 500, Easing.BounceIn);
                });
            });

            MessagingCenter.Subscribe<object>(this, "HideProductDetailDialog", (sender) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // -1000 matches the panel's starting TranslationX in the XAML, which puts it
                    // back in its hidden position.
                    DeliveryDetail.TranslateTo(-1000, 0, 500, Easing.BounceOut);
                });
            });

            // The detail panel has its own binding context, so it gets its own lifecycle call.
            if (DeliveryDetail.BindingContext is ViewModelBase detailViewModel)
                detailViewModel.OnPageAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (BindingContext is ViewModelBase viewModelBase)
                viewModelBase.OnPageDisappearing();

            if (DeliveryDetail.BindingContext is ViewModelBase detailViewModel)
                detailViewModel.OnPageDisappearing();

            // Without this, the handlers would keep animating a page that is no longer shown.
            MessagingCenter.Unsubscribe<object>(this, "ShowProductDetailDialog");
            MessagingCenter.Unsubscribe<object>(this, "HideProductDetailDialog");
        }
    }
}
