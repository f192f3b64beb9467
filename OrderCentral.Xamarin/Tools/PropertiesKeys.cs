/*
 * Holds the single key string LastFullSyncOfItems as a static field.
 */
using OrderCentral.Xamarin.Domain.Models;

namespace OrderCentral.Xamarin.Tools
{
    public static class PropertiesKeys
    {
        public static string LastFullSyncOfItems = "LastFullSyncOfItems";
    }
}
