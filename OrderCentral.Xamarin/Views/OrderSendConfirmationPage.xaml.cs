/*
 * A content page that only loads its compiled layout when it is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OrderSendConfirmationPage : ContentPage
	{
		public OrderSendConfirmationPage()
		{
			// Builds the page's layout elements, so nothing on the page exists before this call.
			InitializeComponent();
		}
	}
}
