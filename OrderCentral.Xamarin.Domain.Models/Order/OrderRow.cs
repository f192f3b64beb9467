/*
 * Persists one order line with item id, quantity and timestamps; the Item object is attached only
 * in memory.
 */
using System;
using OrderCentral.Xamarin.Domain.Models.Base;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models.Order
{
    public class OrderRow : IBaseEntity<int>, IBaseRow
    {
        public OrderRow()
        {
            // Uses local time, unlike the UTC stamps set elsewhere.
            Created = DateTime.Now;
            Updated = DateTime.Now;
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string ItemId { get; set; }
        [Ignore]
        public Item Item { get; set; }
        public string Description
        {
            get
            {
                // Falls back to the raw ItemId when no Item is attached, so item "A12" then shows
                // as "A12".
                if (Item == null)
                    return ItemId;
                return Item.Description;
            }
        }

        public int OrderId { get; set; }
        public double Quantity { get; set; }
        public int SupplierId { get; set; }
        public DateTime Updated { get; set; }
        public DateTime Created { get; set; }

        [Ignore]
        public bool IsUpdatingQty { get; set; }

        /// <summary>
        /// Shallow copy that keeps Id, so saving it updates the same row. It shares the same Item
        /// instance, and IsUpdatingQty starts false.
        /// </summary>
        public OrderRow MakeCopy()
        {
            var row = new OrderRow();
            row.Created = Created;
            row.Id = Id;
            row.Item = Item;
            row.ItemId = ItemId;
            row.OrderId = OrderId;
            row.Quantity = Quantity;
            row.SupplierId = SupplierId;
            row.Updated = Updated;
            return row;
        }
    }
}
