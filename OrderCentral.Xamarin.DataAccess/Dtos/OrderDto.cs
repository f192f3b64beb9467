/*
 * An order sent to the server: its item lines, store, client type, creation time, device serial,
 * requested delivery date, supplier id and an order template name.
 */
#region Usings

using System;
using System.Collections.Generic;

#endregion

namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    /// <summary>
    /// Objekt som representerar en order i kommunikationen mellan server och klient.
    /// </summary>
    public class OrderDto
    {
        #region Properties

        public List<OrderItemDto> Lines { get; set; }
        public string StoreId { get; set; }
        /// <summary>
        /// A plain int rather than the ClientType enum.
        /// </summary>
        public int ClientType { get; set; }
        public DateTime ClientCreated { get; set; }
        public string SerialNumber { get; set; }
        public DateTime Delivery { get; set; }
        public int SupplierId { get; set; }

        public string TemplateName { get; set; }
        #endregion
    }
}
