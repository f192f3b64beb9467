/*
 * Models a delivery notice with status, date, time window and arrival estimate, its deliveries,
 * and each delivery's load carriers, each kept in its own table. Lists on a parent are not stored,
 * so children link back through id columns.
 */
using System;
using System.Collections.Generic;
using OrderCentral.Xamarin.Domain.Models.Base;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models.DeliveryMessage
{
    public class DeliveryMessage : IBaseEntity<int>
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// Numeric status with StatusText beside it; MessageStatus separately tracks read state.
        /// </summary>
        public int Status { get; set; }
        public string StatusText { get; set; }
        public MessageStatus MessageStatus { get; set; }
        public string TransportId { get; set; }
        public string MessageId { get; set; }

        [Ignore]
        public IList<Delivery> Deliveries { get; set; }
        public DateTimeOffset DeliveryDate { get; set; }
        public TimeSpan DeliveryWindowStart { get; set; }
        public TimeSpan DeliveryWindowEnd { get; set; }
        public TimeSpan EstimatedTimeOfArrival { get; set; }
        public DateTimeOffset Updated { get; set; }

        public DeliveryMessage()
        {
            // Starts empty so deliveries can be added without a null check.
            Deliveries = new List<Delivery>();
        }
    }

    public class Delivery : IBaseEntity<int>
    {
        /// <summary>
        /// Int, matching the type of DeliveryMessage.Id.
        /// </summary>
        public int DeliveryMessageId { get; set; }
        public string DeliveryId { get; set; }
        public string FreightClass { get; set; }
        [Ignore]
        public string FreightClassDisplay { get; set; }
        [Ignore]
        public List<DeliveryLoadCarrier> LoadCarriers { get; set; }
        [Ignore]
        public string LoadCarriersText { get; set; }


        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
    }

    public class DeliveryLoadCarrier : IBaseEntity<int>
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string CarrierId { get; set; }
        public string CarrierType { get; set; }
        /// <summary>
        /// String, matching Delivery.DeliveryId rather than the int Delivery.Id.
        /// </summary>
        public string DeliveryId { get; set; }
    }
}
