/*
 * Builds the stock-count setup page by loading its compiled XAML layout, whose bindings connect to
 * an auto-wired view model.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InventorySetupPage: ContentPage
	{
        public InventorySetupPage ()
		{
			try
			{
                InitializeComponent ();
			}
			catch (Exception)
			{
			}
		}
    }
}
