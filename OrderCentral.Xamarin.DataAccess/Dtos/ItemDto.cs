/*
 * An item sent to the client: identifiers, description, size and package size with their units,
 * supplier, size text, default-unit flags, validity end and last update time.
 */
#region Usings

using System;
using Newtonsoft.Json;

#endregion

namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    /// <summary>
    /// Item skickad i meddelanden till klienten
    /// </summary>
    public class ItemDto
    {
        #region Properties

        public string ItemId { get; set; }
        /// <summary>
        /// Appears as "GTIN" in JSON.
        /// </summary>
        [JsonProperty("GTIN")]
        public string Gtin { get; set; }
        public string Description { get; set; }
        public string JalteLixItemId { get; set; }
        public double Size { get; set; }
        /// <summary>
        /// Newtonsoft.Json writes enums as their numbers unless a StringEnumConverter is
        /// configured.
        /// </summary>
        public ItemSizeUnit SizeUnit { get; set; }
        public double PackageSize { get; set; }
        public ItemPackageSizeUnit PackageSizeUnit { get; set; }
        public SupplierDto Supplier { get; set; }
        public string SizeDescription { get; set; }
        public DateTime UpdatedOnUtc { get; set; }
        public bool DefaultUnit { get; set; }
        public bool DefaultSearchUnit { get; set; }
        public DateTime ValidTo { get; set; }
        #endregion
    }
}
