/*
 * Holds one delivery message row as plain settable properties, which the detail card copies from
 * on selection. The card reads the transport, deliveries, date, window, status text and arrival
 * estimate with its colour. It does not read the id, numeric status, font attributes, status
 * colour or load carrier text.
 */
using Xamarin.Forms;
using System.Collections.Generic;
using OrderCentral.Xamarin.Domain.Models.DeliveryMessage;

namespace OrderCentral.Xamarin.ViewModels {
    class DeliveryMessageListItem {
        public int DeliveryMessageId { get; set; }
        public string TransportId { get; set; }
        public int Status { get; set; }

        public string StatusText { get; set; }
        /// <summary>
        /// The card's summary builder iterates this list and each delivery's LoadCarriers.
        /// </summary>
        public IList<Delivery> Deliveries { get; set; }
        public string DeliveryDate { get; set; }
        public string DeliveryWindowStart { get; set; }

        public string DeliveryWindowEnd { get; set; }
        public string EstimatedTimeOfArrival { get; set; }

        public Color EstimatedTimeOfArrivalColorText { get; set; }

        public FontAttributes MessageStatus { get; set; }
        public Color MessageStatusColor { get; set; }
        public string LoadCarrierText { get; set; }
    }
}
