/*
 * Keeps inventory confirmations and their row confirmations in two SQLite tables, where a row
 * belongs to a confirmation when its OrderId equals that confirmation's InventoryId as text. Reads
 * attach the rows to each confirmation, and inserts merge by InventoryId, updating a stored
 * confirmation and replacing its rows when exactly one matches. Writes run under the base class's
 * DbLock.
 */
using System.Collections.Generic;
using System.Linq;
using OrderCentral.Xamarin.Domain.Models.Inventory;
using OrderCentral.Xamarin.DataAccess.Abstractions;

namespace OrderCentral.Xamarin.DataAccess.Implementations
{
    public class InventoryConfirmationRepository : Repository<InventoryConfirmation, int>, IInventoryConfirmationRepository
    {
        public InventoryConfirmationRepository(ISqLiteContext context) : base(context)
        {
        }

        public IList<InventoryConfirmation> AllWithRows()
        {
            lock (DbLock)
            {
                var list = Connection.Table<InventoryConfirmation>().ToList();
                foreach (var invConf in list)
                {
                    // Converted before the query so the predicate compares the text OrderId column
                    // to a plain string; InventoryId 42 matches rows with OrderId "42".
                    var invId = invConf.InventoryId.ToString();

                    invConf.Confirmations = Connection.Table<InventoryRowConfirmation>()
                        .Where(o => o.OrderId == invId)
                        .ToList();
                }
                return list;
            }
        }

        public void DeleteAllWithRows()
        {
            lock (DbLock)
            {
                // Clears both tables unconditionally.
                Connection.DeleteAll<InventoryConfirmation>();
                Connection.DeleteAll<InventoryRowConfirmation>();
            }
        }

        public void InsertWithRows(InventoryConfirmation inventoryConfirmation)
        {
            var invId = inventoryConfirmation.InventoryId;
            var existingClosingReports = this.Connection.Table<InventoryConfirmation>().Where(o => o.InventoryId == invId).ToList();
            InventoryConfirmation existingClosingReport = null;
            // Only a single match counts as existing; none or several lead to a fresh insert.
            if (existingClosingReports != null && existingClosingReports.Count == 1)
            {
                existingClosingReport = existingClosingReports.First();
            }

            lock  (DbLock)
            {
                // Insert operation is currently performed with remote ids instead of local primary keys.
                if (existingClosingReport == null)
                {
                    Connection.Insert(inventoryConfirmation);
                }
                else
                {
                    // Taking the stored Id turns the write into an update of that row; its stored
                    // row confirmations are removed, as the new ones are inserted below.
                    inventoryConfirmation.Id = existingClosingReport.Id;
                    Connection.Update(inventoryConfirmation);
                    var rowOrderId = invId.ToString();
                    Connection.Table<InventoryRowConfirmation>().Delete(o => o.OrderId == rowOrderId);
                }
                // The true argument runs all the row inserts in one transaction.
                Connection.InsertAll(inventoryConfirmation.Confirmations, true); // Recursive Insert replacement to sqlite.net-pcl
            }
        }
    }
}
