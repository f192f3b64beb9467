/*
 * Persists one counted line of a stock count: the item, quantity, optional price and the int
 * InventoryId it belongs to.
 */
using System;
using OrderCentral.Xamarin.Domain.Models.Base;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models.Inventory
{
    public class InventoryRow : IBaseEntity<int>, IBaseRow
    {
        [NotNull]
        public int InventoryId { get; set; }

        [NotNull]
        public string ItemId { get; set; }

        [NotNull]
        public double Quantity { get; set; }

        public double? Price { get; set; }

        public DateTime Created { get; set; }
        [Ignore]
        public Item Item { get; set; }
        [Ignore]
        public bool IsUpdatingQty { get; set; }

        /// <summary>
        /// Copies all fields, Id included, so saving the copy targets the same row; the Item
        /// reference is shared.
        /// </summary>
        public InventoryRow MakeCopy()
        {
            return new InventoryRow
            {
                Id = Id,
                ItemId = ItemId,
                Quantity = Quantity,
                InventoryId = InventoryId,
                Price = Price,
                IsUpdatingQty = IsUpdatingQty,
                Item = Item,
                Created = Created
            };
        }

        /// <summary>
        /// Declared last but still the table's primary key, assigned by SQLite on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
    }
}
