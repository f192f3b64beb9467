/*
 * Runs text searches over the Item table with SQLite LIKE patterns, binding the phrase as
 * parameters, and returns rows lazily or as a list.
 */
using System.Collections.Generic;
using OrderCentral.Xamarin.DataAccess.Abstractions;
using OrderCentral.Xamarin.Domain.Models;

namespace OrderCentral.Xamarin.DataAccess.Implementations
{
    public class ExtendedItemRepository : Repository<Item, string>, IExtendedItemRepository
    {
        public ExtendedItemRepository(ISqLiteContext context) : base(context)
        {
        }

        public IEnumerable<Item> SearchItems(string searchPhrase)
        {
            // A trailing % makes a prefix match, so "milk" becomes "milk%". Any % or _ typed into
            // the phrase also acts as a LIKE wildcard.
            var searchPhrasePart = $"{searchPhrase}%";

            // Matches ItemId, CityGrossItemId and Description by prefix, and Description also by
            // suffix, only for rows with DefaultSearchUnit=1. DeferredQuery runs the query as the
            // result is enumerated.
            var searchResult = this.Connection.DeferredQuery<Item>(@"SELECT * FROM Item WHERE (ItemId LIKE ? OR Description LIKE ? OR Description LIKE ? OR CityGrossItemId LIKE ?) AND DefaultSearchUnit=1",
                searchPhrasePart, 
                searchPhrasePart, 
                $"%{searchPhrase}",
                searchPhrasePart);
            return searchResult;
        }

        public IEnumerable<Item> SearchDistinctItemIdsById(string partOfId)
        {
            var searchPhrasePart = $"{partOfId}%";

            // The subquery collects each ItemId whose Id starts with the phrase; the join then
            // returns the DefaultSearchUnit rows of those items.
            var searchResult = this.Connection.DeferredQuery<Item>(@"Select * from Item 
                                                    join (SELECT DISTINCT ItemId FROM Item WHERE (Id LIKE ?)) as itemIds
                                                    on Item.ItemId=itemIds.ItemId 
                                                    where Item.DefaultSearchUnit=1",
                searchPhrasePart);
            return searchResult;
        }

        public IList<Item> GetByItemId(string itemId)
        {
            // Returns every row for the ItemId, with no DefaultSearchUnit filter.
            return this.Connection.Query<Item>(
                @"SELECT * FROM Item WHERE ItemId = ?", itemId);
        }
    }
}
