/*
 * Builds the label-send confirmation page from its XAML layout, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabelSendConfirmationPage
	{
		public LabelSendConfirmationPage ()
		{
			// Creates the controls declared in the XAML, so it runs before any use of them.
			InitializeComponent ();
		}
	}
}
