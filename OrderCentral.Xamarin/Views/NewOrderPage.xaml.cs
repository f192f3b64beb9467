/*
 * Code-behind for the new-order screen, which resolves its view model up front and forwards
 * appearing and disappearing events first to the view model, then to the item list.
 */
using System;
using OrderCentral.Xamarin.Tools;
using OrderCentral.Xamarin.ViewModels;
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewOrderPage : ContentPage
    {
        public NewOrderPage()
        {
			try
			{
            // The view model is assigned before InitializeComponent, so bindings such as PageTitle
            // and the toolbar commands already have their source when the XAML loads.
            BindingContext = ViewModelLocator.Resolve<NewOrderPageViewModel>();
            InitializeComponent();
			}
			catch(Exception ex)
			{
			// Any failure in resolving or building the page is caught here and only its message is
			// written, so the constructor still returns.
			Console.Write(ex.Message);
			}
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (BindingContext is ViewModelBase vm)
            {
                vm.OnPageAppearing();
            }
            PageBody.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (BindingContext is ViewModelBase vm)
            {
                vm.OnPageDisappearing();
            }

            PageBody.OnDisappearing();
        }

    }
}
