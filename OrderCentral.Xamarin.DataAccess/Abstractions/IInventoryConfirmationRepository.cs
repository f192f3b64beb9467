/*
 * Int-keyed storage for stock-count confirmations. It inserts, lists and clears each confirmation
 * together with its rows.
 */
using System.Collections.Generic;
using OrderCentral.Xamarin.Domain.Models.Inventory;

namespace OrderCentral.Xamarin.DataAccess.Abstractions
{
    public interface IInventoryConfirmationRepository :
        IRepository<InventoryConfirmation, int>
    {
        void InsertWithRows(InventoryConfirmation inventoryConfirmation);
        IList<InventoryConfirmation> AllWithRows();
        void DeleteAllWithRows();
    }
}
