/*
 * Hosts the ongoing and sent count tabs, records which tab was showing when the page disappears,
 * and switches back to that tab when a "ShowSentTab" message arrives. Lifecycle events are
 * forwarded to the view model when it derives from ViewModelBase.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OrderCentral.Xamarin.ViewModels.Base;
using OrderCentral.Xamarin.ViewModels;


namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryRootTabbedPage : TabbedPage
    {
        /// <summary>
        /// Static, so the index is shared by every instance and outlives a recreated page; it stays
        /// 0, the first tab, until a disappearance records one.
        /// </summary>
        private static int _lastSelectedTabNumber;

        public InventoryRootTabbedPage()
        {
            InitializeComponent();

            MessagingCenter.Subscribe<object>(this, "ShowSentTab", (sender) =>
            {
                // Changing CurrentPage touches the UI, so the switch is posted to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (Children.Count >= _lastSelectedTabNumber)
                    {
                        CurrentPage = Children[_lastSelectedTabNumber];
                    }
                });                 
            });


        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (BindingContext is ViewModelBase viewModelBase)
                viewModelBase.OnPageAppearing();
        }

        private void SetLastTab ()
        {
            for (int i = 0; i < Children.Count; i++)
            {
                if (CurrentPage == Children [i])
                {
                    _lastSelectedTabNumber = i;
                    break;
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            SetLastTab();
            if (BindingContext is ViewModelBase viewModelBase)
                viewModelBase.OnPageDisappearing();
        }
    }
}
