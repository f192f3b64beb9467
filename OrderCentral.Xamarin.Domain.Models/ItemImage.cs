/*
 * Holds an item image's metadata for storage; only Id, Name and UpdatedOnUtc reach the table,
 * while the path, data, bytes and Deleted flag stay in memory.
 */
using System;
using OrderCentral.Xamarin.Domain.Models.Base;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models
{
    public class ItemImage : IBaseEntity<string>
    {
        public ItemImage()
        {
            UpdatedOnUtc = DateTime.UtcNow;
        }

        [PrimaryKey]
        public string Id { get; set; }
        [Ignore]
        public string FullFilePath { get; set; }
        public DateTime UpdatedOnUtc { get; set; }
        [Ignore]
        public string Data { get; set; }
        [Ignore]
        public byte[] Bytes { get; set; }
        public string Name { get; set; }
        [Ignore]
        public bool Deleted { get; set; }
    }
}
