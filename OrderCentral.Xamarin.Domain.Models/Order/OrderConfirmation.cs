/*
 * Stores a supplier's confirmation of an order under a string Id, adding a status message and
 * confirm time to the shared confirmation fields.
 */
using System;
using System.Collections.Generic;
using OrderCentral.Xamarin.Domain.Models.Base;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models.Order
{
    public class OrderConfirmation : BaseConfirmation, IBaseEntity<string>
    {

        public OrderConfirmation()
        {
            // Starts empty so callers can add rows at once; the list itself is not stored.
            Rows = new List<OrderRowConfirmation>();
        }
        public DateTime ConfirmedOnUtc { get; set; }

        [PrimaryKey]
        public string Id { get; set; }

        public string StatusMessage { get; set; }
        [Ignore]
        public IList<OrderRowConfirmation> Rows { get; set; }

        public string TemplateName { get; set; }
    }
}
