/*
 * One counted line in a stock count. It carries quantity and an optional price with their use
 * flags, and receives the server's result message, status, error flag and item description. The
 * file also declares OriginType.
 */
#region Usings

using Newtonsoft.Json;

#endregion

namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    public class InventoryLineDto
    {
        #region Properties

        /// <summary>
        /// Appears as "ItemID" in JSON while named ItemId in code.
        /// </summary>
        [JsonProperty("ItemID")]
        public string ItemId { get; set; }
        public int ItemScanType { get; set; }
        public double Quantity { get; set; }
        public bool UsePrice { get; set; }
        public double Price { get; set; }
        public bool UseQuantity { get; set; }
        public string ResultMessage { get; set; }
        public string ResultStatus { get; set; }
        public bool Error { get; set; }
        public string ResultItemDescription { get; set; }
        public string Unit { get; set; }
        #endregion
    }

    /// <summary>
    /// By default numbering, ARTNR is 0 and GTIN is 1.
    /// </summary>
    public enum OriginType
    {
        ARTNR,
        GTIN
    }
}
