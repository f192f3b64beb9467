/*
 * Looks up, searches, adds, upserts and deletes catalogue items through two repositories. Every
 * single lookup and search result passes IsItemDateValid, which hides items whose ValidTo lies
 * further in the past than the client setting for outdated days allows. Get resolves a code in
 * stages. It first checks the primary key, then ItemId, then the alternate JalteLixItemId code,
 * also trying that code without one leading zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OrderCentral.Xamarin.Common.Diagnostics;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.DataAccess.Abstractions;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Services.Abstractions;

namespace OrderCentral.Xamarin.Services.Implementations
{
    public class ItemService : IItemService
    {
        private readonly IRepository<Item, string> itemRepository;
        private readonly ISettingsService settingsService;
		private readonly IExtendedItemRepository extendedItemRepository;
        private readonly IClientSettingsService clientSettingsService;
        private readonly ILogger logger = LogManager.ForContext<ItemService>();

        public ItemService(IRepository<Item, string> itemRepository, ISettingsService settingsService, 
                           IExtendedItemRepository extendedItemRepository, IClientSettingsService clientSettingsService)
        {
            this.itemRepository = itemRepository;
            this.settingsService = settingsService;
            this.extendedItemRepository = extendedItemRepository;
            this.clientSettingsService = clientSettingsService;
        }

        public bool Delete(string id)
        {
            logger.LogInformation($"Deleting item with id '{id}'");
            return itemRepository.Delete(id) > 0;
        }

        public bool DeleteAll()
        {
            logger.LogInformation("Deleting all items");
            return itemRepository.DeleteAll() > 0;
        }

        public Item Get(string id)
        {
            // If the argument is a primary key, its ItemId replaces it, so the searches below run
            // on the item code.
            var item = itemRepository.Get(id);
            if (item != null)
            {
                id = item.ItemId;
            }

            string trimmed = "";
            // Strips exactly one leading zero: "00123" becomes "0123". The trimmed form is used
            // only in the JalteLixItemId fallback.
            if (id.StartsWith("0"))
            {
                trimmed = id.Substring(1);
            }

            // Only items marked as the default search unit match, so one code resolves to one
            // unit.
            item = itemRepository.Get(f => f.ItemId == id && f.DefaultSearchUnit == true);

            if (item == null)
            {
                if (String.IsNullOrEmpty(trimmed))
                {
                    // With no leading zero there is no trimmed form, so only the exact code is
                    // tried.
                    item = itemRepository.Get(f => f.JalteLixItemId == id && f.DefaultSearchUnit == true);
                }
                else
                {
                    // For example, "0123" with no ItemId match finds an item whose JalteLixItemId
                    // is "0123" or "123".
                    item = itemRepository.Get(f => (f.JalteLixItemId == id && f.DefaultSearchUnit == true) ||
                                                   (f.JalteLixItemId == trimmed && f.DefaultSearchUnit == true));
                }
            }

            return IsItemDateValid(item) ? item : null;
        }

        /// <summary>
        /// A null item is invalid. A non-positive day setting or an unset ValidTo (MinValue) means
        /// the item is always shown.
        /// </summary>
        private bool IsItemDateValid(Item item)
        {
            if (item != null)
            {
                if (clientSettingsService.DaysToShowOutdatedItems > 0 && item.ValidTo != DateTime.MinValue)
                {
                    DateTime dateToShowTo;
                    try
                    {
                        // For example, with 30 days, an item whose ValidTo was 29 days ago is
                        // shown, and one whose ValidTo was 31 days ago is hidden.
                        dateToShowTo = item.ValidTo.AddDays(clientSettingsService.DaysToShowOutdatedItems);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // If adding the days would pass DateTime.MaxValue, the cutoff falls back
                        // to ValidTo itself.
                        dateToShowTo = item.ValidTo;
                    }

                    if (DateTime.UtcNow > dateToShowTo)
                    {
                        return false;
                    }
                }
                return true;
            }

            return false;
        }

        public Item GetLastItemId()
        {
            // Returns the whole item, or null when the repository is empty.
            var lastItem = itemRepository.All().OrderByDescending(i => i.UpdatedOnUtc).FirstOrDefault();

            logger.LogInformation($"Last updated item id '{lastItem?.Id}' and itemid '{lastItem?.ItemId}'");
            return lastItem;
        }

		public IList<Item> SearchForItems(string text)
		{
            int maxItems = 200;
            // Filtering comes before Take, so expired items do not use up the 200-item cap.
            var items = extendedItemRepository.SearchItems(text).Where(item => IsItemDateValid(item)).Take(maxItems).ToList();
            if (items.Count != maxItems)
            {
                // Fills only the remaining quota. For example, 150 first-pass hits allow at most
                // 50 more. AddRange does not remove items that appear in both searches.
                var itemsById = extendedItemRepository.SearchDistinctItemIdsById(text).Where(item => IsItemDateValid(item)).Take(maxItems - items.Count).ToList();
                items.AddRange(itemsById);
            }

            return items;
		}

        public int Add(Item item)
        {
            logger.LogInformation($"Adding item with Id '{item.Id}' and ItemId '{item.ItemId}'");
            return itemRepository.Insert(item);
        }

		public IList<Item> GetByItemId(string itemId)
		{
			return extendedItemRepository.GetByItemId(itemId);
		}

		public RepositoryResult<int> UpsertAll(IEnumerable<Item> items)
		{
			try
			{
				// Any exception is logged and turned into an error result carrying its message, so
				// callers see no throw.
				return new RepositoryResult<int>(itemRepository.InsertOrReplaceAll(items), UpsertAction.Update);
			}
			catch (Exception ex)
			{
                logger.LogError("Error upserting items", ex);
				return new RepositoryResult<int>(ex.Message);
			}
		}
	}
}
