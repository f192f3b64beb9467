/*
 * Desktop versions of the Android head's platform services whose Droid files need Android: the
 * device info, the locale, the app version (no app store here), the toolbar send button that
 * MainActivity adds for the scanner page, and push notifications (no notification hub here: the
 * registration is only written to the log).
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using OrderCentral.Xamarin.Common.Diagnostics;
using OrderCentral.Xamarin.Interfaces;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Services.PushNotificationService;
using OrderCentral.Xamarin.Tools;

namespace OrderCentral.Xamarin.Desktop
{
    public class DeviceInfoDesktop : IDeviceInfo
    {
        public string ApplicationId => "dralevex.oc";
        public string ClientId => Environment.MachineName;
        public string Manufacturer => "Desktop";
        public string Model => Environment.OSVersion.Platform.ToString();
        public string Os => "Desktop";
        public string OsVersion => Environment.OSVersion.VersionString;
        public string ProgramVersion => typeof(App).Assembly.GetName().Version.ToString();
    }

    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo() => Thread.CurrentThread.CurrentUICulture;

        public void SetLocale()
        {
        }
    }

    public class GetAppVersion : IGetAppVersion
    {
        public string GetApplicationVersion() => "OrderCentral " + new DeviceInfoDesktop().ProgramVersion;

        public void IsUpdateInStoreAvailable(Action onUpdateAvailable)
        {
        }

        public void GoToAppStore()
        {
        }
    }

    public class HandleToolbarBackButton : IHandleToolbarBackButton
    {
        public void InitializeToolbar(bool force) => DesktopHost.SendButtonShown |= force;
    }

    public class BarcodeScannerPageClearSendButtons : IBarcodeScannerPageClearSendButtons
    {
        public void ClearSendButtons() => DesktopHost.SendButtonShown = false;
    }

    public class PushNotificationService : IPushNotificationService
    {
        public bool GrantedNotificationPermission() => true;

        public Task RegisterInAzureServerAsync(string tag, string azureHubName, string azureListenConnectionString)
        {
            LogManager.ForContext<PushNotificationService>().LogInformation($"Registered for notifications of hub '{azureHubName}' under tag '{tag}'");
            return Task.CompletedTask;
        }
    }
}
