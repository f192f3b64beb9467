/*
 * Slides a message detail panel and a dimmed backdrop on and off screen in response to show and
 * hide messages, which it listens for only while the page is shown. On appearing it notifies both
 * view models, derives a tab type from AutomationId and broadcasts it; on disappearing it notifies
 * both again and unsubscribes.
 */
using OrderCentral.Xamarin.Tools;
using OrderCentral.Xamarin.ViewModels.Base;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageTemplatePage : ContentPage
    {
        /// <summary>
        /// Stays 0 unless AutomationId is "1" or "2".
        /// </summary>
        private int TabType;
        public MessageTemplatePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            (BindingContext as ViewModelBase)?.OnPageAppearing();

            if (AutomationId == "1")
                TabType = ConstantDefinitions.TabTypeAllMessages;

            else if (AutomationId == "2")
                TabType = ConstantDefinitions.TabTypeOtherMessages;

            MessagingCenter.Send<object, int>(this, "SetGenericTabPageVMType", TabType);

            MessagingCenter.Subscribe<object>(this, "ShowProductDetailDialog", (a) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Both panels start off screen at TranslationX -1000 in the markup; moving
                    // them to 0 shows them, the backdrop in 100 ms and the detail in 500 ms.
                    MessageDetail.TranslateTo(0, 0, 500, Easing.BounceIn);
                    MessageBackgroundDetail.TranslateTo(0, 0, 100, Easing.CubicIn);
                });
            }, null);

            MessagingCenter.Subscribe<object>(this, "HideProductDetailDialog", (a) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Hiding sends both back to -1000.
                    MessageBackgroundDetail.TranslateTo(-1000, 0, 100, Easing.CubicOut);
                    MessageDetail.TranslateTo(-1000, 0, 500, Easing.BounceOut);
                });
            }, null);

            (MessageDetail.BindingContext as ViewModelBase)?.OnPageAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            (BindingContext as ViewModelBase)?.OnPageDisappearing();
            (MessageDetail.BindingContext as ViewModelBase)?.OnPageDisappearing();

            // Pairs with the Subscribe calls in OnAppearing.
            MessagingCenter.Unsubscribe<object>(this, "ShowProductDetailDialog");
            MessagingCenter.Unsubscribe<object>(this, "HideProductDetailDialog");
        }
    }
}
