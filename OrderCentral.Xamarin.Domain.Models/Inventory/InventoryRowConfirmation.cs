/*
 * Confirms one counted line under a non-null OrderId string, with an optional Price and a UsePrice
 * flag; Item stays in memory.
 */
using OrderCentral.Xamarin.Domain.Models.Base;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models.Inventory
{
    public class InventoryRowConfirmation : BaseRowConfirmation, IBaseEntity<int>
    {
        [NotNull]
        public string OrderId { get; set; }

        [Ignore]
        public override Item Item { get; set; }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public double? Price { get; set; }
        public bool UsePrice { get; set; }
    }
}
