/*
 * Builds the page from its markup and tells its bound view model when the page appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using OrderCentral.Xamarin.ViewModels.Base;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdatePage : ContentPage
    {
        public UpdatePage() => InitializeComponent();

        protected override void OnAppearing()
        {
            // Base handling runs first; a null binding context, or one that isn't a ViewModelBase,
            // is skipped.
            base.OnAppearing();
            (BindingContext as ViewModelBase)?.OnPageAppearing();
        }
    }
}
