/*
 * Saves a named, reusable order whose rows each store an item and quantity under a key built from
 * template id and item id.
 */
using System;
using System.Collections.Generic;
using OrderCentral.Xamarin.Domain.Models.Base;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models.OrderTemplate
{
    public class OrderTemplate : IBaseEntity<int>
    {
        /// <summary>
        /// Both stamps take one captured time, so they start equal.
        /// </summary>
        public OrderTemplate()
        {
            var now = DateTime.UtcNow;
            CreatedOnUtc = now;
            UpdatedOnUtc = now;
        }

        /// <summary>
        /// There is no AutoIncrement, so the caller must set a distinct Id.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        [NotNull, Unique]
        public string Name { get; set; }

        [Ignore]
        public IList<OrderTemplateRow> Rows { get; set; }

        public DateTime CreatedOnUtc { get; set; }
        public DateTime UpdatedOnUtc { get; set; }
    }

    public class OrderTemplateRow : IBaseEntity<string>
    {
        [PrimaryKey]
        public string Id
        {
            // Key derived from both ids: template 7 and item "A12" give "7_A12". The setter drops
            // values, so loading can't change it.
            get { return string.Format("{0}_{1}", OrderTemplateId, ItemId); }
            set { }
        }

        [NotNull]
        public string ItemId { get; set; }

        [NotNull]
        public int OrderTemplateId { get; set; }
        public double Quantity { get; set; }
    }
}
