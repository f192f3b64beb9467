/*
 * One order template's rows: delete a row, or start an order from the template.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleTemplatePage : ContentPage
    {
        public SingleTemplatePage()
        {
            InitializeComponent();
        }
    }
}
