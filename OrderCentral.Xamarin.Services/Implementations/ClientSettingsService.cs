/*
 * Downloads a client's settings from the server and keeps them as key/value rows in a local
 * repository, then exposes single settings as typed read-only properties with fallbacks.
 * LoadClientSettings must run first, because every getter reads the rows it inserted. Before a
 * load, or after a failed one, each property returns its default.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using OrderCentral.Xamarin.DataAccess.Abstractions;
using OrderCentral.Xamarin.DataAccess.Implementations;
using OrderCentral.Xamarin.DataAccess.Requests;
using OrderCentral.Xamarin.Domain.Models.ClientSettings;
using OrderCentral.Xamarin.Services.Abstractions;

namespace OrderCentral.Xamarin.Services.Implementations
{
    public class ClientSettingsService : IClientSettingsService
    {
        private readonly IOrderCentralApiProxy _orderCentralApiProxy;
        private IRepository<ClientSettingRow, int> _settingsRepository;

        public ClientSettingsService(IRestRepository restRepository, ISettingsService settingsService, IRepository<ClientSettingRow, int> clientSettings)
        {
            // The proxy starts with the address held by the settings service; LoadClientSettings
            // can later point it at another server.
            _orderCentralApiProxy = new OrderCentralApiProxy(restRepository, settingsService.ServerAddress);
            _settingsRepository = clientSettings;
        }


        /// <summary>
        /// Returns true only when the server answered without error and with a result; an empty
        /// serverAddress keeps the proxy's current address.
        /// </summary>
        public async Task<bool> LoadClientSettings(string sharedKey, string clientId, string storeId, string serverAddress = "")
        {
            if (!string.IsNullOrEmpty(serverAddress))
            {
                _orderCentralApiProxy.UpdateServerAddress(serverAddress);
            }
            // Stored rows are cleared before the request is sent, so a failed request leaves no
            // settings at all rather than the previous ones, and the getters fall back to their
            // defaults.
            _settingsRepository.DeleteAll();
            var request = new GetClientSettingsRequest
            {
                CustomerId = clientId,
                SharedKey = sharedKey,
                StoreId = storeId,
            };
            var result = await _orderCentralApiProxy.GetClientSettings(request);
            if(result.HasError || result.Result == null)
            {
                return false;
            }
            // Each pair becomes one row whose key is the setting name that the getters look up.
            foreach (var settingsKeyVal in result.Result.AllSettingsAsKeyValuePairs)
            {
                _settingsRepository.Insert(new ClientSettingRow()
                {
                    Value = settingsKeyVal.Value,
                    Key = settingsKeyVal.Key
                });
            }
            return true;
        }
        
        /// <summary>
        /// Returns -1 when no rows are stored or no row has this key; otherwise the stored text is
        /// converted to an integer, so "3" gives 3.
        /// </summary>
        public int DaysToShowOutdatedItems
        {
            get
            {
                if (_settingsRepository.All().Any())
                {
                    var setting = _settingsRepository.All().Where(a => a.Key == nameof(DaysToShowOutdatedItems)).FirstOrDefault();
                    if(setting != null)
                    {
                        return Convert.ToInt32(setting.Value);
                    }
                }
                return -1;
            }
        }

        public string MessageApiUrl
        {
            get
            {
                if (_settingsRepository.All().Any())
                {
                    var setting = _settingsRepository.All().Where(a => a.Key == nameof(MessageApiUrl)).FirstOrDefault();
                    if (setting != null)
                    {
                        return setting.Value;
                    }
                }
                //default message api url
                return "";
            }
        }

        public string AzureHubName
        {
            get
            {
                // Unlike the nameof lookups, this uses a fixed key that differs from the property
                // name; a missing row gives an empty string.
                var setting = _settingsRepository.All().Where(i => i.Key == "NotificationHubName").FirstOrDefault();

                if (setting != null)
                {
                    return setting.Value;
                }

                return "";
            }
        }

        public string AzureHubListenConnectionString
        {
            get
            {
                var setting = _settingsRepository.All().Where(i => i.Key == "ListenConnectionString").FirstOrDefault();

                if (setting != null)
                {
                    return setting.Value;
                }

                return "";
            }
        }

        /// <summary>
        /// Defaults to true when no rows are stored, when the key is missing, or when the value
        /// does not parse as a boolean; "False" gives false, while "no" fails TryParse and gives
        /// true.
        /// </summary>
        public bool UseStoreItems
        {
            get
            {
                if (_settingsRepository.All().Any())
                {
                    var setting = _settingsRepository.All().Where(a => a.Key == nameof(UseStoreItems)).FirstOrDefault();
                    if (setting == null)
                    {
                        return true;
                    }
                    else if (Boolean.TryParse(setting.Value, out var useStoreItemsSetting))
                    {
                        return useStoreItemsSetting;
                    }
                }
                return true;
            }
        }
    }
}
