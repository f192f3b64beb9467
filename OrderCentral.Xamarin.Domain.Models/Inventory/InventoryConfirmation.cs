/*
 * Stores a stock count's confirmation with an SQLite-assigned Id, the int InventoryId, a name and
 * a registration time. Row confirmations are held only in memory, starting as an empty list.
 */
using System;
using System.Collections.Generic;
using OrderCentral.Xamarin.Domain.Models.Base;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models.Inventory
{
    public class InventoryConfirmation : BaseConfirmation, IBaseEntity<int>
    {
        public InventoryConfirmation()
        {
            Confirmations = new List<InventoryRowConfirmation>();
        }

        [Ignore]
        public IList<InventoryRowConfirmation> Confirmations { get; set; }

        public int InventoryId { get; set; }

        [AutoIncrement, PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime Registered { get; set; }
    }
}
