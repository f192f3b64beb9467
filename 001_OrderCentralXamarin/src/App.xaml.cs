/*
 * Builds the application: it loads the shared resources, passes the logger resolved through
 * ViewModelLocator to LogManager and shows the root page. On start it begins App Center crash and
 * usage reporting, and ChangeTab turns a notification type into navigation.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OrderCentral.Xamarin.Common.Diagnostics;
using OrderCentral.Xamarin.Services.NavigationService;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.ViewModels;
using OrderCentral.Xamarin.ViewModels.Base;

namespace OrderCentral.Xamarin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Numbers a notification can carry. ChangeTab compares them to its int argument: 0 opens
        /// the delivery list and 1 opens the message list.
        /// </summary>
        private enum EboCoreMessageType
        {
            TMS = 0,
            EboCore = 1
        }

        public bool DidCheckStoreUpdates = false;

        public App()
        {
            // Loads the App.xaml resources before the root page is built, so pages can find the
            // shared fonts and colours.
            InitializeComponent();
            ConfigureApplication();
            MainPage = new Views.RootPage();
        }

        void ConfigureApplication()
        {
            var logger = ViewModelLocator.Resolve<ILoggerProvider>();

            LogManager.LogProvider = (ILoggerProvider)logger;
        }

        protected override void OnStart()
        {
            // Handle when your app starts
            AppCenter.Start("android={android-app-secret};" +
                "ios={ios-app-secret};",
                typeof(Analytics), typeof(Crashes));
        }

        public void ChangeTab(int notificationType)
        {
            var settings = ViewModelLocator.Resolve<ISettingsService>();

            // When messages are switched off, no notification type leads to navigation.
            if (!settings.MessagesEnabled)
            {
                return;
            }

            // With messages enabled, -1 and any value other than 0 or 1 leave the current page as
            // it is. For example, ChangeTab(0) opens the delivery page.
            if (notificationType == -1)
            {
                return;
            }

            else if (notificationType == (int)EboCoreMessageType.TMS)
            {
                var navigationService = ViewModelLocator.Resolve<INavigationService>();

                navigationService.NavigateToAsync<DeliveryPageViewModel>(true);
            }
            else if (notificationType == (int)EboCoreMessageType.EboCore)
            {
                var navigationService = ViewModelLocator.Resolve<INavigationService>();

                navigationService.NavigateToAsync<MessageListTabbedPageViewModel>(true);
            }
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
