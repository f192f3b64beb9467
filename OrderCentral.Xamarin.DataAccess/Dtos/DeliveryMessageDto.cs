/*
 * A delivery notice exchanged with the server. It carries customer, date, transport and trip
 * identifiers, stop sequence and status, and the delivery window and planned and estimated arrival
 * as TimeSpan values kept separate from DeliveryDate.
 */
#region Usings

using System;
using System.Collections.Generic;

#endregion

namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    /// <summary>
    /// DTO till leveransmeddelande i kommunikationen mellan server och klient
    /// </summary>
    public class DeliveryMessageDto
    {
        #region Properties

        public string CustomerNumber { get; set; }
        public DateTime DeliveryDate { get; set; }
        public string TransportId { get; set; }
        public string TripNumber { get; set; }
        public string StopSeq { get; set; }
        public string Status { get; set; }
        public string StatusText { get; set; }
        public TimeSpan DeliveryWindowStart { get; set; }
        public TimeSpan DeliveryWindowEnd { get; set; }
        public TimeSpan PlannedTimeOfArrival { get; set; }
        public TimeSpan EstimatedTimeOfArrival { get; set; }

        /// <summary>
        /// Left null by Newtonsoft.Json when the payload omits it.
        /// </summary>
        public IList<DeliveryDto> Deliveries { get; set; }

        #endregion
    }
}
