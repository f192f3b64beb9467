/*
 * Code-behind that tells a ViewModelBase binding context when the page appears or disappears. On
 * each appearance it also maps the page's AutomationId to a tab type number and broadcasts it
 * through MessagingCenter.
 */
using OrderCentral.Xamarin.Tools;
using OrderCentral.Xamarin.ViewModels.Base;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericSingleTabPage : ContentPage
    {
        public GenericSingleTabPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts at 0 and keeps its last value when the AutomationId matches no case.
        /// </summary>
        int TabType;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A binding context of any other type gives null here, so the notification is skipped.
            var viewModel = BindingContext as ViewModelBase;
            if (viewModel != null)
            {
                viewModel.OnPageAppearing();
            }

            // For example, "4" gives 2, "5" gives 1 and "6" gives 3.
            if (this.AutomationId == "4")
                TabType = ConstantDefinitions.TabTypeOngoing;
            else if (this.AutomationId == "5")
                TabType = ConstantDefinitions.TabTypeSent;
            else if (this.AutomationId == "6")
                TabType = ConstantDefinitions.TabTypeFavorites;

            // Sent on every appearance, after OnPageAppearing, with this page as sender.
            MessagingCenter.Send<Object, int>(this, "SetGenericTabPageVMType", TabType);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            var viewModel = BindingContext as ViewModelBase;
            if (viewModel != null)
            {
                viewModel.OnPageDisappearing();
            }
        }

    }
}
