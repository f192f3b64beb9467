/*
 * Holds one scanned item as a lightweight row and turns it into an order, label or inventory row
 * on demand. Each converter builds a new row with Id 0 and copies Created, Item, ItemId, Quantity
 * and IsUpdatingQty unchanged, so the three results differ only in their type.
 */
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Domain.Models.Inventory;
using OrderCentral.Xamarin.Domain.Models.Label;
using OrderCentral.Xamarin.Domain.Models.Order;
using System;

namespace OrderCentral.Xamarin.BusinessLogic
{
    internal class SearchRow : IBaseRow
    {
        public DateTime Created { get; set; }

        public Item Item { get; set; }

        public bool IsUpdatingQty { get; set; }

        public string ItemId { get; set; }

        public double Quantity { get; set; }

        /// <summary>
        /// SearchScannerActions fills these fields from a scan before any conversion runs. It sets
        /// Quantity to 1 and takes ItemId from the item's Id.
        /// </summary>
        public OrderRow ToOrderRow() =>
            new OrderRow
            {
                Id = 0,
                Created = Created,
                Item = Item,
                ItemId = ItemId,
                Quantity = Quantity,
                IsUpdatingQty = IsUpdatingQty
            };

        public LabelRow ToLabelRow() =>
            new LabelRow
            {
                Id = 0,
                Created = Created,
                Item = Item,
                ItemId = ItemId,
                Quantity = Quantity,
                IsUpdatingQty = IsUpdatingQty
            };

        public InventoryRow ToInventoryRow() =>
            new InventoryRow
            {
                Id = 0,
                Created = Created,
                Item = Item,
                ItemId = ItemId,
                Quantity = Quantity,
                IsUpdatingQty = IsUpdatingQty
            };
    }
}
