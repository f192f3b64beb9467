/*
 * Code-behind for the labelling list that builds the XAML controls and tells the bound view model
 * each time the page appears.
 */
using Xamarin.Forms;

using Xamarin.Forms.Xaml;



using OrderCentral.Xamarin.ViewModels.Base;

using OrderCentral.Xamarin.Services;



namespace OrderCentral.Xamarin.Views

{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabelListPage : ContentPage

    {

        public LabelListPage()
        {
            InitializeComponent ();
        }



        protected override void OnAppearing()

        {

            base.OnAppearing();



            // A null or non-ViewModelBase binding context fails this pattern, so the call is
            // skipped.
            if ((BindingContext as ViewModelBase) is ViewModelBase viewModelBase)

            {

                viewModelBase.OnPageAppearing();
            }

        }
    }
}
