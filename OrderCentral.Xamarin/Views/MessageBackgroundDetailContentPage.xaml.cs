/*
 * Code-behind for a XAML-compiled content view whose constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MessageBackgroundDetailContentPage : ContentView
	{
		public MessageBackgroundDetailContentPage ()
		{
			// Generated from the XAML; without this call, the markup is never applied.
			InitializeComponent ();
		}
	}
}
