/*
 * Persists a named stock count with a Responsible name, store and status, reusing OrderStatus.
 * Counted rows sit in an in-memory list searched by item Id.
 */
using System;
using System.Collections.Generic;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Domain.Models.Order;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models.Inventory
{
    public class Inventory : IBaseEntity<int>, IBaseOrder
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [NotNull]
        public string Name { get; set; }
        [NotNull]
        public string Responsible { get; set; }
        [NotNull]
        public DateTimeOffset Created { get; set; }

        [Ignore]
        public IList<IBaseRow> Rows { get; set; }

        public string StoreId { get; set; }

        public string CustomerId { get; set; }
        public string ClientId { get; set; }

        public OrderStatus Status { get; set; }

        /// <summary>
        /// Aliases Created to meet IBaseOrder, so setting a delivery date rewrites the creation
        /// time.
        /// </summary>
        [Ignore]
        public DateTimeOffset DeliveryDate
        {
            get { return Created; }
            set { Created = value; }
        }

        public Inventory()
        {
            // Starts empty, so the search methods work on a new instance without setup.
            Rows = new List<IBaseRow>();
        }

        /// <summary>
        /// Returns true at the first row whose Item.Id equals item.Id; each row needs an Item
        /// attached.
        /// </summary>
        public bool ContainsItem(Item item)
        {
            foreach (var r in Rows)
            {
                if (r.Item.Id == item.Id)
                    return true;
            }
            return false;
        }

        public IBaseRow GetRowByItem(Item item)
        {
            foreach (var r in Rows)
            {
                if (r.Item.Id == item.Id)
                    return r;
            }
            return null;
        }
    }
}
