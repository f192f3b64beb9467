/*
 * Represents a supplier order saved as one table row with status, requested delivery and send
 * times. Its rows are attached in memory through IBaseRow and searched by item Id.
 */
using System;
using System.Collections.Generic;
using OrderCentral.Xamarin.Domain.Models.Base;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models.Order
{
    public enum OrderStatus
    {
        NotSent = 0,
        PendingConfirmation = 1,
        Confirmed = 2,

        Error = 10,

        /// <summary>
        /// The names the services and view models use: not sent yet, and sent and confirmed.
        /// </summary>
        Active = NotSent,
        Ready = NotSent,
        Unsent = NotSent,
        Sent = Confirmed
    }

    public class Order : IBaseEntity<int>, IBaseOrder
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string OrderId { get; set; }

        public OrderStatus Status { get; set; }

        public DateTimeOffset RequestedDelivery { get; set; }

        /// <summary>
        /// Alias for RequestedDelivery to satisfy IBaseOrder; it is ignored so the date is stored
        /// only once.
        /// </summary>
        [Ignore]
        public DateTimeOffset DeliveryDate
        {
            get { return RequestedDelivery; }
            set { RequestedDelivery = value; }
        }
        /// <summary>
        /// Not stored; it must be filled before ContainsItem or GetRowByItem, which iterate it.
        /// </summary>
        [Ignore]
        public IList<IBaseRow> Rows { get; set; }

        public DateTimeOffset Created { get; set; }


        public DateTimeOffset Sent { get; set; }


        public string Supplier { get; set; }
        public int SupplierId { get; set; }
        public string Customer { get; set; }
        public string CustomerId { get; set; }
        public string StoreId { get; set; }

        public string TemplateName { get; set; }

        /// <summary>
        /// Linear search comparing each row's Item.Id with item.Id, so every row needs a non-null
        /// Item.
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

        /// <summary>
        /// Returns the first row whose item Id matches, or null when none does.
        /// </summary>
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
