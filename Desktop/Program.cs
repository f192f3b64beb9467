/*
 * The desktop start: does the host's part of the Android head's MainActivity on this machine and
 * runs the real App. It registers the platform classes, sets up Xamarin.Forms, starts the app,
 * passes a "--type N" notification extra to App.ChangeTab and then runs the typed-command console.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using OrderCentral.Xamarin.Common.Diagnostics;
using OrderCentral.Xamarin.Droid;
using OrderCentral.Xamarin.Interfaces;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Services.PushNotificationService;
using OrderCentral.Xamarin.Tools;
using OrderCentral.Xamarin.ViewModels.Base;
using OrderCentral.Xamarin.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace OrderCentral.Xamarin.Desktop
{
    public static class DesktopHost
    {
        /// <summary>The toolbar send button that MainActivity adds on the scanner page.</summary>
        public static bool SendButtonShown { get; set; }

        private static TaskCompletionSource<string> _pendingAnswer;

        public static void Main(string[] args)
        {
            // The app keeps its settings, database and log in the personal folder, which a device has.
            System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
            var typeIndex = Array.IndexOf(args, "--type");
            var notificationType = typeIndex >= 0 && typeIndex + 1 < args.Length ? args[typeIndex + 1] : "-1";
            var console = new DesktopConsole();
            MainLoop.Post(() =>
            {
                Start(notificationType);
                console.ShowWhenIdle();
            });
            new Thread(() => console.ReadCommands(Console.In)) { IsBackground = true }.Start();
            MainLoop.Run();
        }

        private static void Start(string notificationType)
        {
            // As InitXamarinForms: services first, since the shared app resolves them.
            ViewModelLocator.Register<ILoggerProvider, Droid.Diagnostics.SerilogLoggerProvider>();
            ViewModelLocator.Register<DataAccess.ISqLiteContext, DroidSqLiteContext>();
            ViewModelLocator.Register<IDeviceInfo, DeviceInfoDesktop>();

            // What Forms.Init sets up on a device.
            Device.PlatformServices = new DesktopPlatformServices();
            Device.Info = new DesktopDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, DesktopSystemResourcesProvider>();
            DependencyService.Register<ILocalize, Localize>();
            DependencyService.Register<IGetAppVersion, GetAppVersion>();
            DependencyService.Register<IHandleToolbarBackButton, HandleToolbarBackButton>();
            DependencyService.Register<IBarcodeScannerPageClearSendButtons, BarcodeScannerPageClearSendButtons>();
            DependencyService.Register<IPushNotificationService, PushNotificationService>();
            UserDialogs.ReadLine = () => (_pendingAnswer = new TaskCompletionSource<string>()).Task;

            // Set before the app is built (MainActivity sets it just after), so the log file has its
            // folder from the first line on.
            var settings = ViewModelLocator.Resolve<ISettingsService>();
            settings.PersonalFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            var app = new App();
            Application.Current = app;
            typeof(Application).GetMethod("SendStart", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(app, null);

            if (int.TryParse(notificationType, out int idx))
            {
                app.ChangeTab(idx);
            }
        }

        /// <summary>Answers the dialog that waits for typed input; false when none waits.</summary>
        public static bool Answer(string text)
        {
            var pending = _pendingAnswer;
            _pendingAnswer = null;
            return pending != null && pending.TrySetResult(text);
        }

        /// <summary>MainActivity.OnBackPressed: the scanner page takes the back action itself.</summary>
        public static void OnBackPressed()
        {
            if (Application.Current.MainPage is RootPage rootPage && rootPage.Detail is CustomNavigationView detailPage)
            {
                if (detailPage.CurrentPage is BarcodeScannerPage)
                {
                    MessagingCenter.Send<object>(rootPage, "ScannerPageBackPressed");
                }
                else if (detailPage.Navigation.NavigationStack.Count > 1)
                {
                    detailPage.PopAsync();
                }
            }
        }

        /// <summary>MainActivity.OnClick: the toolbar send button.</summary>
        public static void OnSendClick() => MessagingCenter.Send<object>(Application.Current, "BarcodeScannerPageSend");

        /// <summary>MainActivity.OnPause and OnResume.</summary>
        public static void OnPause() => MessagingCenter.Send<object>(Application.Current, "OnStopActivity");

        public static void OnResume() => MessagingCenter.Send<object>(Application.Current, "OnStartActivity");
    }
}
