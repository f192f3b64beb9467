/*
 * One line of a label order: the item, how it was scanned, line type and a price or factor. It
 * also holds the server's result message, status and item description.
 */
#region Usings

using Newtonsoft.Json;

#endregion

namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    /// <summary>
    /// Label line DTO class
    /// </summary>
    public class LabelLineDto
    {
        #region Properties

        /// <summary>
        /// Appears as "ItemID" in JSON.
        /// </summary>
        [JsonProperty("ItemID")]
        public string ItemId { get; set; }  // Internally just called ItemId
        public int ItemScanType { get; set; }
        public int LineType { get; set; }
        public double PriceOrFactor { get; set; }
        public string ResultMessage { get; set; }
        public string ResultStatus { get; set; }
        public string ResultItemDescription { get; set; }
        #endregion
    }
}
