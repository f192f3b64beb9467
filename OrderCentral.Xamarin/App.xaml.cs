/*
 * Builds the application: it loads the shared resources, passes the logger resolved through
 * ViewModelLocator to LogManager and shows the root page. On start it begins App Center crash and
 * usage reporting, and ChangeTab turns a notification type into navigation. With messages enabled
 * it creates the message handler, and a pull request (the handler's timer, a page's refresh or a
 * received notification) fetches messages and deliveries from the server and refreshes the pages.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OrderCentral.Xamarin.Common.Diagnostics;
using OrderCentral.Xamarin.Constants;
using OrderCentral.Xamarin.Interfaces;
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
            StartMessagePulling();
        }

        IMessageHandler _messageHandler;

        void StartMessagePulling()
        {
            var settings = ViewModelLocator.Resolve<ISettingsService>();
            if (!settings.MessagesEnabled)
            {
                return;
            }

            _messageHandler = ViewModelLocator.Resolve<IMessageHandler>();
            MessagingCenter.Subscribe<object>(this, MessageKeys.PullMessages, sender => Device.BeginInvokeOnMainThread(() => PullMessages(settings)));
            MessagingCenter.Subscribe<object>(this, MessageKeys.NotificationReceived, sender => Device.BeginInvokeOnMainThread(() => PullMessages(settings)));
        }

        async void PullMessages(ISettingsService settings)
        {
            MessagingCenter.Send<object>(this, MessageKeys.PullMessagesStarted);
            MessagingCenter.Send<object, bool>(this, MessageKeys.UpdateMessageViewEvent, true);
            await ViewModelLocator.Resolve<IMessageService>().GetMessagesFromServerAsync(settings.SharedKey, settings.CustomerId, settings.StoreId);
            MessagingCenter.Send<object, bool>(this, MessageKeys.UpdateMessageViewEvent, false);
            MessagingCenter.Send<object>(this, MessageKeys.UpdateMessageView);
            MessagingCenter.Send<object>(this, MessageKeys.UpdateDeliveryView);
            MessagingCenter.Send<object>(this, MessageKeys.MessagesPulled);
        }

        void ConfigureApplication()
        {
            var logger = ViewModelLocator.Resolve<ILoggerProvider>();

            LogManager.LogProvider = logger;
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
