/*
 * Records whether a module, keyed by a string Id, is active; ModuleType holds named string
 * constants for module kinds.
 */
using OrderCentral.Xamarin.Domain.Models.Base;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models
{
    public class Module : IBaseEntity<string>
    {
        [PrimaryKey] public string Id { get; set; }

        public bool Active { get; set; }
    }

    /// <summary>
    /// The values mix casing, so exact string comparisons must use them unchanged.
    /// </summary>
    public class ModuleType
    {
        public const string Order = "order";
        public const string Inventory = "inventory";
        public const string Labels = "label";
        public const string Deliveries = "DeliveryMessages";
        public const string Messages = "Messages";
        public const string Favorites = "favorites";
    }
}
