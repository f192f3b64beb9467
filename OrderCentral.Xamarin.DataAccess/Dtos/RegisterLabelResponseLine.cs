/*
 * One result line returned for a label registration. It gives the item, quantity, row number,
 * status and its description, unit and delivery date.
 */
#region Usings

using System;
using Newtonsoft.Json;

#endregion

namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    /// <summary>
    /// Svarsrad för label-operation
    /// </summary>
    public class RegisterLabelResponseLine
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
        /// Internal, so Newtonsoft.Json neither writes nor fills it by default; only code in this
        /// assembly can set it.
        /// </summary>
        internal string ItemDescription { get; set; }
        #endregion
    }
}
