/*
 * One requested label line holding the item, count, label type, optional price and the long
 * LabelOrderId of its request.
 */
using System;
using OrderCentral.Xamarin.Domain.Models.Base;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models.Label
{
    public enum LabelType
    {
        Price = 0,
        Factor = 1
    }

    public class LabelRow : IBaseEntity<int>, IBaseRow
    {
        public LabelRow()
        {
            // Defaults to one label per row.
            Quantity = 1;
        }

        [NotNull]
        public string ItemId { get; set; }

        [NotNull]
        public double Quantity { get; set; }

        [NotNull]
        public LabelType LabelType { get; set; }

        /// <summary>
        /// Null when no price is given.
        /// </summary>
        public double? Price { get; set; }

        /// <summary>
        /// Typed long, while LabelOrder.Id is int.
        /// </summary>
        [NotNull]
        public long LabelOrderId { get; set; }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Ignore]
        public Item Item { get; set; }

        public DateTime Created { get; set; }
        [Ignore]
        public bool IsUpdatingQty { get; set; }

        /// <summary>
        /// Copies every field including Id and IsUpdatingQty, so saving the copy targets the same
        /// row; the Item is shared, not cloned.
        /// </summary>
        public LabelRow MakeCopy()
        {
            return new LabelRow
            {
                Id = Id,
                ItemId = ItemId,
                Quantity = Quantity,
                LabelType = LabelType,
                Price = Price,
                LabelOrderId = LabelOrderId,
                Item = Item,
                IsUpdatingQty = IsUpdatingQty,
                Created = Created
            };
        }
    }
}
