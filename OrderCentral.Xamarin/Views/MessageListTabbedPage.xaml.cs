/*
 * Keeps a static index of the tab that was showing when the page last disappeared, and switches
 * back to it when a "ShowSentTab" message arrives through MessagingCenter. Appearing and
 * disappearing are passed on to the bound view model when it derives from ViewModelBase.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OrderCentral.Xamarin.ViewModels.Base;
using OrderCentral.Xamarin.Tools;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageListTabbedPage : TabbedPage
    {
        /// <summary>
        /// Static, so every instance shares the remembered index and it outlives a rebuilt page; it
        /// starts at the first tab.
        /// </summary>
        static int _lastSelectedTabNumber = 0;
        public MessageListTabbedPage()
        {
            InitializeComponent();

            MessagingCenter.Subscribe<object>(this, "ShowSentTab", a => {
                // CurrentPage changes the UI, so the switch is queued onto the main thread.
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
            var vm = BindingContext as ViewModelBase;
            if (vm != null)
            {
                vm.OnPageAppearing();
            }
        }

        void SetLastTab()
        {
            // If no child matches CurrentPage, the earlier index stays.
            for (int i = 0; i < Children.Count; i++)
            {
                if (CurrentPage == Children[i])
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
            var vm = BindingContext as ViewModelBase;
            if (vm != null)
            {
                vm.OnPageDisappearing();
            }
        }
    }
}
