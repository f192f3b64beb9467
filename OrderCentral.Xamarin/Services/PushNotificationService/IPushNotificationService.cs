/*
 * Registers the device with an Azure notification hub under a tag, and reports whether
 * notification permission was granted.
 */
using System.Threading.Tasks;

namespace OrderCentral.Xamarin.Services.PushNotificationService
{
    public interface IPushNotificationService
    {
        Task RegisterInAzureServerAsync(string tag, string azureHubName, string azureListenConnectionString);
        bool GrantedNotificationPermission();
    }
}
