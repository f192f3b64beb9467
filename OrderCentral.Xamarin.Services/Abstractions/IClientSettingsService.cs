/*
 * Declares how client settings are loaded and then read back as read-only values.
 */
using System.Threading.Tasks;

namespace OrderCentral.Xamarin.Services.Abstractions
{
    public interface IClientSettingsService
    {
	    /// <summary>
	    /// serverAddress defaults to an empty string when callers leave it out.
	    /// </summary>
	    Task<bool> LoadClientSettings(string sharedKey, string clientId, string storeId, string serverAddress = "");

        int DaysToShowOutdatedItems { get; }

        string MessageApiUrl { get; }

        bool UseStoreItems { get; }

        string AzureHubListenConnectionString { get; }

        string AzureHubName { get; }
    }
}
