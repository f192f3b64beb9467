/*
 * Code-behind for a search page that slides an embedded product detail view on and off screen by
 * animating its horizontal translation in response to show and hide messages. Those subscriptions,
 * the detail view's own message subscriptions and both view models' appearing hooks are set up in
 * OnAppearing and undone in OnDisappearing, so they are active only while the page is shown.
 * Focusing the search bar also hides the panel.
 */
using OrderCentral.Xamarin.ViewModels.Base;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : ContentPage
    {
        /// <summary>
        /// Set by the first hide message, so only that hide gives the search bar focus; later hides
        /// take focus away instead.
        /// </summary>
        bool _isInitialized;

        public SearchPage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }

            SearchView.Focused += (sender, args) =>
            {
                // A TranslationX of 0 means the panel is showing; at its starting -1000 from the
                // XAML the check skips a needless animation.
                if (ProductDetail.TranslationX >= 0)
                {
                    ProductDetail.TranslateTo(-1000, 0, 500, Easing.BounceOut);
                }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Subscribe<object>(this, "ShowProductDetailDialog", (sender) =>
            {
                // Each message is acted on through the main thread because view changes must
                // happen there.
                Device.BeginInvokeOnMainThread(() =>
                      {
                            // Close keyoboard
                            if (SearchView.IsFocused)
                          {
                              SearchView.Unfocus();
                          }
                          ProductDetail.TranslateTo(0, 0, 500, Easing.BounceIn);
                      });
            });
            MessagingCenter.Subscribe<object>(this, "HideProductDetailDialog", (sender) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Open keyboard
                    ProductDetail.TranslateTo(-1000, 0, 500, Easing.BounceOut);

                    // Clearing focus here closes the keyboard when the panel hides.
                    if (SearchView.IsFocused && _isInitialized)
                    {
                        SearchView.Unfocus();
                    }
                    else if (!_isInitialized)
                    {
                        _isInitialized = true;
                        // The continuation may run off the UI thread, so focusing is posted back
                        // to the main thread after the 200 ms wait.
                        Task.Delay(200).ContinueWith(c =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                SearchView.Focus();
                            });
                        });
                    }
                });
            });
            (ProductDetail.BindingContext as ViewModelBase)?.OnPageAppearing();
            (BindingContext as ViewModelBase)?.OnPageAppearing();
            ProductDetail.SubscribeToMessages();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as ViewModelBase)?.OnPageDisappearing();
            (ProductDetail.BindingContext as ViewModelBase)?.OnPageDisappearing();
            // Unsubscribing mirrors OnAppearing, so a later appearance does not add a second
            // handler for each message.
            MessagingCenter.Unsubscribe<object>(this, "ShowProductDetailDialog");
            MessagingCenter.Unsubscribe<object>(this, "HideProductDetailDialog");
            ProductDetail.UnsubscribeFromMessages();
        }
    }
}
