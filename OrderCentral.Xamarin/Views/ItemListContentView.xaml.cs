/*
 * Slides a product detail panel in and out when show and hide messages arrive, and ties the
 * panel's view model and message handling to this view's visibility. OnAppearing subscribes to
 * both messages, notifies the view model and starts the panel's handling; OnDisappearing undoes
 * each step, so callers should pair the two calls.
 */
using System;
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemListContentView : ContentView
    {
        public ItemListContentView()
        {
            InitializeComponent ();
        }
        
        public void OnAppearing()
        {
            // Passing this as subscriber lets OnDisappearing remove exactly these handlers.
            MessagingCenter.Subscribe<object>(this, "ShowProductDetailDialog", (a) =>
            {
                // Messages may arrive off the UI thread, so the animation is marshalled onto it.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Translating to (0, 0) returns the panel to its laid-out position over 500
                    // ms.
                    ProductDetail.TranslateTo(0, 0, 500u, Easing.BounceIn);
                });
            });
            
            MessagingCenter.Subscribe<object>(this, "HideProductDetailDialog", (a) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Moves the panel 1000 units left of its laid-out position.
                    ProductDetail.TranslateTo(-1000f, 0, 500u, Easing.BounceOut);
                });
            });
            // A null binding context, or one that is not a ViewModelBase, skips the lifecycle
            // call.
            if (ProductDetail.BindingContext is ViewModelBase viewModel)
            {
                viewModel.OnPageAppearing();
            }
            ProductDetail.SubscribeToMessages();
        }
        
        public void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<object>(this, "ShowProductDetailDialog");
            MessagingCenter.Unsubscribe<object>(this, "HideProductDetailDialog");
            if (ProductDetail.BindingContext is ViewModelBase viewModel)
            {
                viewModel.OnPageDisappearing();
            }
            ProductDetail.UnsubscribeFromMessages();
        }
    }
}
