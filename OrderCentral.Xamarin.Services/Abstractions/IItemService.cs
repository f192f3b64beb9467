/*
 * Declares local item storage: bulk upsert, single add, delete by id or all, text search, lookup
 * by id or by item id, and fetching the last item.
 */
using System.Collections.Generic;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.Domain.Models;

namespace OrderCentral.Xamarin.Services.Abstractions
{
    public interface IItemService
    {
        RepositoryResult<int> UpsertAll(IEnumerable<Item> items);

        Item Get(string id);

		bool Delete(string id);

		bool DeleteAll();

        Item GetLastItemId();

        IList<Item> SearchForItems(string text);

        int Add(Item item);

        IList<Item> GetByItemId(string itemId);
    }
}
