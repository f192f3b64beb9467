/*
 * Stores a label request with status, date and store, and searches its in-memory rows by item Id
 * the same way Order does.
 */
using System;
using System.Collections.Generic;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Domain.Models.Order;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models.Label
{
    public class LabelOrder : IBaseEntity<int>, IBaseOrder
    {
        public DateTimeOffset Created { get; set; }

        /// <summary>
        /// No constructor sets this, so it stays null until assigned, and the search methods would
        /// then throw.
        /// </summary>
        [Ignore]
        public IList<IBaseRow> Rows { get; set; }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public OrderStatus Status { get; set; }

        /// <summary>
        /// Stored as its own column, unlike Order where it aliases RequestedDelivery.
        /// </summary>
        public DateTimeOffset DeliveryDate { get; set; }

        public string CustomerId { get; set; }
        public string StoreId { get; set; }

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
