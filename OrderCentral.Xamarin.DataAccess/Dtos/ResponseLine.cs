/*
 * One result line returned for a submitted order. It gives the item, quantity, row number, status
 * and its description, unit, delivery date, and a price with its use flag.
 */
#region Usings

using System;
using Newtonsoft.Json;

#endregion

namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    /// <summary>
    /// Objekt som representerar en svarsrad under en skickad order.
    /// </summary>
    public class ResponseLine
    {
        #region Properties

        [JsonProperty("ItemID")]
        public string ItemId { get; set; }

        public double Quantity { get; set; }
        public int RowNo { get; set; }
        public string Status { get; set; }
        public string StatusDescription { get; set; }
        public string Unit { get; set; }
        public DateTime DeliveryDate { get; set; }
        /// <summary>
        /// Internal, so Newtonsoft.Json ignores it by default and only this assembly can set it.
        /// </summary>
        internal string ItemDescription { get; set; }
        public double Price  { get; set; }
        public bool UsePrice  { get; set; }
        #endregion
    }
}
