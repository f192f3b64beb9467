/*
 * The tab of ongoing orders: tells its view model when it appears or disappears, and on each
 * appearance gives it the tab type of active orders (2), from which the order list is built.
 */
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleTabPageOrder : ContentPage
    {
        public SingleTabPageOrder()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as ViewModelBase)?.OnPageAppearing();
            MessagingCenter.Send<object, int>(this, "SetGenericTabPageVMType", 2);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as ViewModelBase)?.OnPageDisappearing();
        }
    }
}
