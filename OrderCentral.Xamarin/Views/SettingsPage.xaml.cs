/*
 * The settings page: tells its view model when it appears or disappears.
 */
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// Forwards appearing and disappearing to the binding context, each after the ContentPage
        /// base handling.
        /// </summary>
        public SettingsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // The as-cast skips the call when the binding context is null or is not a
            // ViewModelBase.
            base.OnAppearing();
            (BindingContext as ViewModelBase)?.OnPageAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as ViewModelBase)?.OnPageDisappearing();
        }
    }
}
