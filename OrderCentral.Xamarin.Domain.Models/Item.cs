/*
 * Describes a stocked product as one SQLite table row keyed by a string Id. It holds supplier,
 * size and package units, and validity and update times. The image bytes live only in memory,
 * while ImageSource is stored.
 */
using System;
using OrderCentral.Xamarin.Domain.Models.Base;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models
{
    public enum ItemSizeUnit
    {
        Unknown = 0,
        Liter = 1,
        Centiliter = 2,
        Mililiter = 3,
        Gram = 10,
        Kilogram = 11,
    }

    public enum ItemPackageSizeUnit
    {
        Unknown = 0,
        Piece = 1,
        Weight = 2,
    }

    public class Item : IBaseEntity<string>
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Supplier { get; set; }
        public int SupplierId { get; set; }

        [Indexed]
        public string Description { get; set; }
        [Column("CityGrossItemId")]
        public string JalteLixItemId { get; set; }
        public double Size { get; set; }

        /// <summary>
        /// Not stored. Shows SizeDescription when it holds any non-blank text, otherwise the number
        /// in Size formatted with the current culture, so 0.5 may read "0,5".
        /// </summary>
        [Ignore]
        public string VisibleSize
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(SizeDescription))
                    return SizeDescription;
                return Size.ToString();
            }
        }

        public ItemSizeUnit SizeUnit { get; set; }
        public double PackageSize { get; set; }
        public ItemPackageSizeUnit PackageSizeUnit { get; set; }
        [Indexed] public string ItemId { get; set; }
        /// <summary>
        /// Not stored; of the image fields only ImageSource is kept in the table.
        /// </summary>
        [Ignore] public byte[] Image { get; set; }
        public string ImageSource { get; set; }
        public DateTime UpdatedOnUtc { get; set; }
        public string SizeDescription { get; set; }
        public bool DefaultUnit { get; set; }
        public bool DefaultSearchUnit { get; set; }
        public DateTime ValidTo { get; set; }
    }
}
