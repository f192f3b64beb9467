/*
 * Stores one client setting as a key and value string pair; Key is not unique, so duplicates can
 * exist.
 */
using OrderCentral.Xamarin.Domain.Models.Base;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models.ClientSettings
{
    public class ClientSettingRow : IBaseEntity<int>
    {
        public string Value { get; set; }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Key { get; set; }
    }
}
