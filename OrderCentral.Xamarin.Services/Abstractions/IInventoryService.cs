/*
 * Declares handling of stock counts: creating an inventory with a name and a responsible person,
 * adding, saving and deleting its rows, updating and deleting inventories, sending one by id to
 * get a confirmation, and rebuilding an inventory from a past confirmation.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.Domain.Models.Inventory;

namespace OrderCentral.Xamarin.Services.Abstractions
{
	public interface IInventoryService
	{
		Task<ServiceResult<InventoryConfirmation>> SendInventory(int inventoryId);

		RepositoryResult<Inventory> CreateInventory(string inventoryName, string inventoryResponsibleName);

		RepositoryResult<InventoryRow> SaveInventoryRow(InventoryRow row);

		IList<Inventory> GetAllActiveInventories();

		IList<Inventory> GetAllActiveInventoryHeaders();

		Inventory Get(int inventoryId);

		/// <summary>
		/// shouldSaveToDB chooses whether the added row is also persisted.
		/// </summary>
		void AddInventoryRowToInventory(Inventory inventory, InventoryRow row, bool shouldSaveToDB);

		Inventory DeleteRowFromOrder(Inventory inventory, InventoryRow row);

		bool UpdateInventory(Inventory inventory);

		IList<InventoryConfirmation> GetHistory();

		Inventory CreateInventoryFromConfirmation(InventoryConfirmation confirmation);

		void DeleteInventory(Inventory inventory);

		void DeleteAll();
	}
}
