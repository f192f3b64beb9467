/*
 * Sets up child controls once in the constructor; the quantity-focus message is handled only
 * between SubscribeToMessages and UnsubscribeFromMessages, both keyed to this instance.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductDetailContentPage : ContentView
    {
        public ProductDetailContentPage()
        {
            InitializeComponent();
            // Needs InitializeComponent first, which creates MainGrid and CloseButton.
            MainGrid.RaiseChild(CloseButton);

            PriceEntry.IsDoubleTapWarnEnabled = false;
            QuantityEntry.IsDoubleTapWarnEnabled = true;
        }

        public void SubscribeToMessages() {
            MessagingCenter.Subscribe<object>(this, "ItemDetailRequestQuantityFocus", (obj) => {
                // Message handlers may run off the UI thread, so focus is marshalled to the main
                // thread.
                Device.BeginInvokeOnMainThread(() => {
                    QuantityEntry.Focus();
                });
            });
        }

        public void UnsubscribeFromMessages() {
            // Message name and sender type must match the subscription, or it stays registered.
            MessagingCenter.Unsubscribe<object>(this, "ItemDetailRequestQuantityFocus");
        }
    }
}
