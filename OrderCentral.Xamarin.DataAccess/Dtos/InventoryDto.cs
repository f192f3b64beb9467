/*
 * A stock count sent to the server. It identifies the store, device serial number, creation time,
 * client type, name and session, with one line per counted item.
 */
#region Usings

using System;
using System.Collections.Generic;

#endregion

namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    /// <summary>
    /// Inventeringsorder som skickas i kommuniktionen mellan klient och server.
    /// </summary>
    public class InventoryDto
    {
        #region Properties

        public long Id { get; set; }
        public List<InventoryLineDto> Lines { get; set; }
        public string StoreId { get; set; }
        public string SerialNumber { get; set; }
        public DateTime ClientCreated { get; set; }
        /// <summary>
        /// A plain int rather than the ClientType enum.
        /// </summary>
        public int ClientType { get; set; }
        public string Name { get; set; }
        public string SessionId { get; set; }
        #endregion
    }
}
