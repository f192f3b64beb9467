/*
 * Persists the app's preferences through the cross-platform settings store from Plugin.Settings,
 * one string key per value. Each property reads and writes that store directly on every access, so
 * nothing is cached and the last write wins. The exceptions are LogPath, which is held in memory,
 * and Os and ClientId, which come from the injected device info. ImagesBasePath is rebuilt from
 * ServerAddress on each read, so it follows address changes at once.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using OrderCentral.Xamarin.DataAccess.Implementations;

using OrderCentral.Xamarin.Services.Abstractions;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace OrderCentral.Xamarin.Services.Implementations
{
    public class SettingsService : ISettingsService
    {
        private readonly IDeviceInfo deviceInfo;
        private readonly ISettings appSettings;

        #region Constants

        // ReSharper disable RedundantNameQualifier
        private const string LogFile = "log.txt";
        /// <summary>
        /// These strings are the names stored on the device. Renaming one leaves values already
        /// saved under the old name unread, so its property returns its default again.
        /// </summary>
        private const string KeyUseItemImages = "use_item_images";
        private const string KeyPersonalFolder = "log_path";
        private const string KeyCustomerId = "customer_id";
        private const string KeyCustomerName = "customer_name";
        private const string KeyStoreId = "store_id";
        private const string KeyServerAddress = "server_address";
        private const string KeySharedKey = "shared_key";
        private const string KeyLastUpdated = "last_updated";
        private const string KeyWarnOnBigQuantity = "warn_on_big_quantity";
        private const string KeyWarnOnBigInventory = "warn_on_big_inventory";
        private const string KeyWarnOnDoubleTap = "warn_on_double_tap";
        private const string KeyUseDefaultUnitItemLookupRule = "use_default_unit_item_lookup_rule";
        private const string KeyDaysToKeepOrderHistory = "days_to_keep_order_history";
        private const string KeyMessagesEnabled = "messages_enabled";
        private const string KeyFavoritesEnabled = "favorites_enabled";
        private const string KeyLabelQuantityVisible = "label_quantity_visible";
        private const string KeyIsItemsInPackVisible = "items_in_pack_visible";
        private const string KeyUseStoreItems = "use_store_items";
        private const string KeyLastFullItemSync = "last_full_item_sync";
        private const string KeyTokenForMessagesApi = "token_for_messages_api";
        // ReSharper restore RedundantNameQualifier

        #endregion

        public string LogPath { get; private set; }

        /// <summary>
        /// The base URL comes from the API proxy's service path for the current ServerAddress, with
        /// the images segment appended.
        /// </summary>
        public string ImagesBasePath => OrderCentralApiProxy.CreateServicePath(ServerAddress) + @"images/";

        public bool UseItemImages
        {
            // The getters return their given default until a value has been written. These are
            // true for most flags and false for IsLabelQuantityVisible and IsItemsInPackVisible.
            // The string settings default to empty.
            get => appSettings.GetValueOrDefault(KeyUseItemImages, true);
            set => appSettings.AddOrUpdateValue(KeyUseItemImages, value);
        }

        public string ServerAddress
        {
            // Falls back to a built-in default address, so the getter never returns empty before
            // the first write.
            get => appSettings.GetValueOrDefault(KeyServerAddress, "https://orderservice.example");
            set => appSettings.AddOrUpdateValue(KeyServerAddress, value);
        }

        public string TokenForMessagesApi
        {
            get => appSettings.GetValueOrDefault(KeyTokenForMessagesApi, string.Empty);
            set => appSettings.AddOrUpdateValue(KeyTokenForMessagesApi, value);
        }

        public string PersonalFolder
        {
            get => appSettings.GetValueOrDefault(KeyPersonalFolder, string.Empty);
            set
            {
                appSettings.AddOrUpdateValue(KeyPersonalFolder, value);
                // PersonalFolder is read back from the store after the write. For a folder
                // "/data/user", LogPath becomes "/data/user/log.txt".
                LogPath = Path.Combine(PersonalFolder, LogFile);
            }
        }

        public string CustomerId
        {
            get => appSettings.GetValueOrDefault(KeyCustomerId, string.Empty);
            set => appSettings.AddOrUpdateValue(KeyCustomerId, value);
        }

        public string StoreId
        {
            get => appSettings.GetValueOrDefault(KeyStoreId, string.Empty);
            set => appSettings.AddOrUpdateValue(KeyStoreId, value);
        }

        public string SharedKey
        {
            get => appSettings.GetValueOrDefault(KeySharedKey, string.Empty);
            set => appSettings.AddOrUpdateValue(KeySharedKey, value);
        }

        public bool UseDefaultUnitItemLookupRule
        {
            get => appSettings.GetValueOrDefault(KeyUseDefaultUnitItemLookupRule, true);
            set => appSettings.AddOrUpdateValue(KeyUseDefaultUnitItemLookupRule, value);
        }

        /// <summary>
        /// This value and ClientId are read from the device info on each access and are never
        /// written to the settings store.
        /// </summary>
        public string Os => deviceInfo.Os;

        public string ClientId => deviceInfo.ClientId;

        public string CustomerName
        {
            get => appSettings.GetValueOrDefault(KeyCustomerName, string.Empty);
            set => appSettings.AddOrUpdateValue(KeyCustomerName, value);
        }

        public DateTime LastUpdated
        {
            // Reads return a fixed default until the first sync time is written. This default and
            // the one in LastFullSync are built differently but give the same DateTime.
            get => appSettings.GetValueOrDefault(KeyLastUpdated, new DateTime(1970, 1, 1));
            set => appSettings.AddOrUpdateValue(KeyLastUpdated, value);
        }

        public bool MessagesEnabled
        {
            get => appSettings.GetValueOrDefault(KeyMessagesEnabled, true);
            set => appSettings.AddOrUpdateValue(KeyMessagesEnabled, value);
        }

        public bool FavoritesEnabled
        {
            get => appSettings.GetValueOrDefault(KeyFavoritesEnabled, true);
            set => appSettings.AddOrUpdateValue(KeyFavoritesEnabled, value);
        }

        public int DaysToKeepOrderHistory
        {
            // The default is 5. The setter does no range check, so zero or negative values are
            // stored as given.
            get => appSettings.GetValueOrDefault(KeyDaysToKeepOrderHistory, 5);
            set => appSettings.AddOrUpdateValue(KeyDaysToKeepOrderHistory, value);
        }

        public bool ShouldWarnOnBigQuantity
        {
            get => appSettings.GetValueOrDefault(KeyWarnOnBigQuantity, true);
            set => appSettings.AddOrUpdateValue(KeyWarnOnBigQuantity, value);
        }

        public bool ShouldWarnOnBigInventory
        {
            get => appSettings.GetValueOrDefault(KeyWarnOnBigInventory, true);
            set => appSettings.AddOrUpdateValue(KeyWarnOnBigInventory, value);
        }

        public bool ShouldWarnOnDoubleTap
        {
            get => appSettings.GetValueOrDefault(KeyWarnOnDoubleTap, true);
            set => appSettings.AddOrUpdateValue(KeyWarnOnDoubleTap, value);
        }

        public bool IsLabelQuantityVisible
        {
            get => appSettings.GetValueOrDefault(KeyLabelQuantityVisible, false);
            set => appSettings.AddOrUpdateValue(KeyLabelQuantityVisible, value);
        }

        public bool IsItemsInPackVisible
        {
            get => appSettings.GetValueOrDefault(KeyIsItemsInPackVisible, false);
            set => appSettings.AddOrUpdateValue(KeyIsItemsInPackVisible, value);
        }

        public DateTime LastFullSync
        {
            get => appSettings.GetValueOrDefault(KeyLastFullItemSync, DateTime.Parse("1970-01-01"));
            set => appSettings.AddOrUpdateValue(KeyLastFullItemSync, value);
        }

        public SettingsService(IDeviceInfo deviceInfo)
        {
            this.deviceInfo = deviceInfo;
            // The settings store is captured once here. The device info is not checked for null,
            // so a null argument only fails later, when Os or ClientId is read.
            appSettings = CrossSettings.Current;
        }
    }
}
