/*
 * One order line: the item id, the quantity as a double and how the item was scanned. ItemId
 * appears as "ItemID" in JSON.
 */
#region Usings

using Newtonsoft.Json;

#endregion

namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    /// <summary>
    /// Produkt (eller liknande) i orderlistan.
    /// </summary>
    public class OrderItemDto
    {
        #region Properties

        [JsonProperty("ItemID")]
        public string ItemId { get; set; }
        public double Quantity { get; set; }
        public int ItemScanType { get; set; }
        #endregion
    }
}
