/*
 * Forwards page lifecycle events to the bound view model, when it derives from ViewModelBase, and
 * then to the embedded item list view named PageBody.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OrderCentral.Xamarin.ViewModels;
using OrderCentral.Xamarin.ViewModels.Base;

namespace OrderCentral.Xamarin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InventoryPage : ContentPage
	{
		public InventoryPage ()
		{
			InitializeComponent ();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
            if (BindingContext is ViewModelBase viewModelBase)
				viewModelBase.OnPageAppearing();

            // The item list view is told after the view model, both on appearing and on
            // disappearing.
            PageBody.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			if (BindingContext is ViewModelBase viewModelBase)
				viewModelBase.OnPageDisappearing();
			PageBody.OnDisappearing();
		}
	}
}
