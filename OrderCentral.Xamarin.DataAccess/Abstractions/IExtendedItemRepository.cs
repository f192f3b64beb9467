/*
 * String-keyed item storage. It adds a phrase search, a search on part of an id, and a lookup that
 * returns every item row sharing one item id.
 */
using System.Collections.Generic;
using OrderCentral.Xamarin.Domain.Models;

namespace OrderCentral.Xamarin.DataAccess.Abstractions
{
	public interface IExtendedItemRepository : IRepository<Item, string>
	{
		IEnumerable<Item> SearchItems(string searchPhrase);

		IEnumerable<Item> SearchDistinctItemIdsById(string partOfId);

		IList<Item> GetByItemId(string itemId);
	}
}
