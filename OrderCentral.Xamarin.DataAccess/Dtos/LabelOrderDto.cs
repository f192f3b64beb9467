/*
 * A label order sent to the server with its lines, store, device serial, creation time and client
 * type. It also holds the overall result message, status, error flag and integration type.
 */
#region Usings

using System;
using System.Collections.Generic;

#endregion

namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    /// <summary>
    /// Label order DTO class
    /// </summary>
    public class LabelOrderDto
    {
        #region Properties

        public long Id { get; set; }
        public List<LabelLineDto> Lines { get; set; }
        public string StoreId { get; set; }
        public string SerialNumber { get; set; }
        public DateTime ClientCreated { get; set; }
        /// <summary>
        /// A plain int rather than the ClientType enum.
        /// </summary>
        public int ClientType { get; set; }
        public string ResultMessage { get; set; }
        public string ResultStatus { get; set; }
        public bool Error { get; set; }
        public string IntegrationType { get; set; }
        #endregion
    }
}
