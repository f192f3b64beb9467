/*
 * Code-behind for the rounded icon-and-caption button, whose markup binds its color, icon, text
 * and tap command to the BindingContext.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IconizedButtonView : ContentView
    {
        public IconizedButtonView()
        {
            InitializeComponent();
        }
    }
}
