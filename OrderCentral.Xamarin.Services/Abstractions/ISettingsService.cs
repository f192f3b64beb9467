/*
 * Declares app settings, most of them both readable and writable, covering customer, store and
 * server identity, feature switches, warning toggles, storage paths and sync timestamps.
 */
using System;

namespace OrderCentral.Xamarin.Services.Abstractions
{
	public interface ISettingsService
	{
		/// <summary>
		/// Like LogPath, Os and ClientId, this has no setter, so callers can only read it through
		/// this interface.
		/// </summary>
		string ImagesBasePath { get; }

		bool UseItemImages { get; set; }

		string PersonalFolder { get; set; }

		string LogPath { get; }

		string CustomerId { get; set; }

		string CustomerName { get; set; }

		string StoreId { get; set; }

		string ServerAddress { get; set; }

		string SharedKey { get; set; }

		DateTime LastUpdated { get; set; }

        bool UseDefaultUnitItemLookupRule { get; set; }

        string Os { get; }

		string ClientId { get; }

		bool ShouldWarnOnBigQuantity { get; set; }

		bool ShouldWarnOnBigInventory { get; set; }

        bool ShouldWarnOnDoubleTap { get; set; }

        bool MessagesEnabled { get; set; }

        string TokenForMessagesApi { get; set; }

        bool FavoritesEnabled { get; set; }

        /// <summary>
        /// Counted in whole days.
        /// </summary>
        int DaysToKeepOrderHistory { get; set; }

        bool IsLabelQuantityVisible { get; set; }

        bool IsItemsInPackVisible { get; set; }

        DateTime LastFullSync { get; set; }
    }
}
