/*
 * Keeps stock count sheets on the device and exchanges them with the order server. Sheets and
 * their rows sit in two repositories linked by the row's InventoryId, so reads reload the rows by
 * that key, newest id first, and attach article details from the item service, using a
 * NonExistingItem placeholder for unknown articles. Sending maps the sheet and its rows to DTOs,
 * posts them with the store id and shared key, maps the reply to a confirmation and stores it with
 * its rows as history. A stored confirmation can be turned into a new sheet through
 * CreateInventory and AddInventoryRowToInventory. Most public methods catch exceptions, log them
 * and return an error result, an empty list or null instead of throwing.
 */
using OrderCentral.Xamarin.Common.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.DataAccess.Abstractions;
using OrderCentral.Xamarin.DataAccess.Dtos;
using OrderCentral.Xamarin.DataAccess.Implementations;
using OrderCentral.Xamarin.DataAccess.Requests;
using OrderCentral.Xamarin.DataAccess.Responses;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Domain.Models.Inventory;
using OrderCentral.Xamarin.Domain.Models.Order;
using OrderCentral.Xamarin.Services.Abstractions;

namespace OrderCentral.Xamarin.Services.Implementations
{
    public class InventoryService : IInventoryService
    {
        private readonly IRepository<Inventory, int> inventoryRepository;
        private readonly IRepository<InventoryRow, int> inventoryRowRepository;
        private readonly ISettingsService settingsService;
        private readonly IItemService itemService;
        /// <summary>
        /// Built once in the constructor; SendInventory refreshes its server address before each
        /// call.
        /// </summary>
        private readonly IOrderCentralApiProxy orderCentralApiProxy;
        private readonly IInventoryConfirmationRepository inventoryConfirmationRepository;

        private readonly ILogger logger = LogManager.ForContext<InventoryService>();

        public InventoryService(IRestRepository restRepository,
            IRepository<Inventory, int> inventoryRepository,
            IRepository<InventoryRow, int> inventoryRowRepository,
            ISettingsService settingsService,
            IItemService itemService,
            IInventoryConfirmationRepository inventoryConfirmationRepository)
        {
            this.inventoryRepository = inventoryRepository;
            this.inventoryRowRepository = inventoryRowRepository;
            this.settingsService = settingsService;
            this.itemService = itemService;

            // The address is read from settings at construction time and can change later, which
            // is why SendInventory calls UpdateServerAddress before posting; restRepository is
            // used only here.
            orderCentralApiProxy = new OrderCentralApiProxy(restRepository, settingsService.ServerAddress);
            this.inventoryConfirmationRepository = inventoryConfirmationRepository;
        }


        /// <summary>
        /// Returns a ServiceResult that holds either the stored confirmation or an error message
        /// string; exceptions never leave this method.
        /// </summary>
        public async Task<ServiceResult<InventoryConfirmation>> SendInventory(int inventoryId)
        {
            orderCentralApiProxy.UpdateServerAddress(settingsService.ServerAddress);

            logger.LogInformation($"Sending inventory with internal id '{inventoryId}'");

            try
            {
                var inventory = inventoryRepository.Get(inventoryId);
                // Rows are reloaded from the row repository by InventoryId, so the lines sent are
                // the stored ones, not any list a caller holds in memory.
                inventory.Rows =
                    new List<IBaseRow>(inventoryRowRepository.All().Where(r => r.InventoryId == inventory.Id)
                        .OrderByDescending(a => a.Id));
                var inventoryDto = MapInventoryToDto(inventory);
                inventoryDto.Lines = MapInventoryRowsToDto(inventory.Rows).ToList();
                var request = new RegisterInventoryRequest
                {
                    StoreId = settingsService.StoreId,
                    SharedKey = settingsService.SharedKey,
                    Inventory = inventoryDto
                };

                var response = await orderCentralApiProxy.RegisterInventoryAsync(request);
                // Errors come in two layers: a transport failure (no result or HasError) and a
                // server rejection (the Error flag on the result); each returns the matching
                // message.
                if (response.Result == null || response.HasError)
                {
                    logger.LogInformation("RegisterInventory returned with error: " + response.ErrorMessage);
                    return new ServiceResult<InventoryConfirmation>(response.ErrorMessage);
                }

                if (response.Result.Error)
                {
                    logger.LogInformation("RegisterInventory returned with error: " + response.Result?.ErrorMessage);
                    return new ServiceResult<InventoryConfirmation>(response.Result?.ErrorMessage);
                }


                logger.LogInformation($"Inventory with id {inventoryId} was successfully sent.");
                var confirmation = MapConfirmationResponse(response.Result);

                // Each confirmation row gets its article so the caller can show it; an unknown
                // ItemId gets a NonExistingItem, so Item is not null on returned rows.
                foreach (var c in confirmation.Confirmations)
                {
                    c.Item = itemService.Get(c.ItemId);
                    if (c.Item == null)
                        c.Item = new NonExistingItem();
                }

                // An exception while storing the history lands in the catch below, so the caller
                // gets an error result even though the server has already answered with a
                // confirmation.
                inventoryConfirmationRepository.InsertWithRows(confirmation);
                return new ServiceResult<InventoryConfirmation>(confirmation);
            }
            catch (Exception e)
            {
                logger.LogError($"Error while sending inventory with id '{inventoryId}'", e);
                return new ServiceResult<InventoryConfirmation>(e.Message);
            }
        }

        /// <summary>
        /// Returns the stored sheet wrapped as an Insert result; an exception is logged and falls
        /// through to the same error message as a failed insert.
        /// </summary>
        public RepositoryResult<Inventory> CreateInventory(string inventoryName, string inventoryResponsibleName)
        {
            try
            {
                // Created is read later through .DateTime, so it is a DateTimeOffset and
                // DateTime.Now is kept with the device's local offset.
                Inventory inventory = new Inventory
                {
                    Created = DateTime.Now,
                    Name = inventoryName,
                    Responsible = inventoryResponsibleName,
                    StoreId = settingsService.StoreId,
                    CustomerId = settingsService.CustomerId,
                    Rows = new List<IBaseRow>()
                };

                // An insert result below zero counts as failure; zero or more counts as success.
                if (inventoryRepository.Insert(inventory) > -1)
                {
                    logger.LogInformation("Created inventory with name '" + inventoryName + "' and responsible '" +
                                          inventoryResponsibleName + "'");
                    return new RepositoryResult<Inventory>(inventory, UpsertAction.Insert);
                }
            }
            catch (Exception e)
            {
                logger.LogError("Error creating inventory", e);
            }

            return new RepositoryResult<Inventory>("Inventory with with name '" + inventoryName +
                                                   "' and responsible '" + inventoryResponsibleName +
                                                   "' could not be created");
        }

        /// <summary>
        /// Upsert picks insert or update by itself; the reported Action is used here only to choose
        /// the log text.
        /// </summary>
        public RepositoryResult<InventoryRow> SaveInventoryRow(InventoryRow row)
        {
            try
            {
                var result = inventoryRowRepository.Upsert(row);
                switch (result.Action)
                {
                    case UpsertAction.Insert:
                        logger.LogInformation("Added row '{0}' with quantity '{1}' to inventory '{2}'", row.ItemId,
                            row.Quantity, row.InventoryId);
                        break;
                    case UpsertAction.Update:
                        logger.LogInformation("Updated row '{0}' with quantity '{1}' in inventory '{2}'", row.ItemId,
                            row.Quantity, row.InventoryId);
                        break;
                    case UpsertAction.None:
                        break;
                    default:
                        // An Action outside the three known values throws, and the catch below
                        // turns that into an error result.
                        throw new ArgumentOutOfRangeException();
                }
                return result;
            }
            catch (Exception e)
            {
                logger.LogError($"Error saving inventory row '{row.Id}'", e);
                return new RepositoryResult<InventoryRow>(e.Message);
            }
        }

        /// <summary>
        /// Deletes only the rows currently attached to Rows, then the header; to remove a sheet's
        /// stored rows too, load it with Get first. Nothing here catches exceptions.
        /// </summary>
        public void DeleteInventory(Inventory inventory)
        {
            if (inventory.Rows != null)
                foreach (var row in inventory.Rows)
                    inventoryRowRepository.Delete(row as InventoryRow);
            inventoryRepository.Delete(inventory);
        }


        /// <summary>
        /// Active means status Ready. Each sheet runs its own scan of the row repository plus one
        /// item lookup per row, so the cost grows with sheets times rows.
        /// </summary>
        public IList<Inventory> GetAllActiveInventories()
        {
            try
            {
                var inventories = inventoryRepository.All().Where(i => i.Status == OrderStatus.Ready)
                    .OrderByDescending(a => a.Id).ToList();

                foreach (var inventory in inventories)
                {
                    inventory.Rows =
                        new List<IBaseRow>(inventoryRowRepository.All().Where(r => r.InventoryId == inventory.Id)
                            .OrderByDescending(a => a.Id));

                    FillInventoryWithItems(inventory);
                }

                return inventories;
            }
            catch (Exception e)
            {
                logger.LogError($"Error retrieving active inventories", e);
                return new List<Inventory>();
            }
        }

        /// <summary>
        /// Same filter and order as GetAllActiveInventories, but Rows is neither loaded nor filled
        /// with articles.
        /// </summary>
        public IList<Inventory> GetAllActiveInventoryHeaders()
        {
            try
            {
                var inventories = inventoryRepository.All().Where(i => i.Status == OrderStatus.Ready)
                    .OrderByDescending(a => a.Id).ToList();
                return inventories;
            }
            catch (Exception e)
            {
                logger.LogError("Error retrieving active inventory headers", e);
                return new List<Inventory>();
            }
        }

        /// <summary>
        /// Any exception is logged and yields null, so callers must check the result.
        /// </summary>
        public Inventory Get(int inventoryId)
        {
            try
            {
                Inventory inventory = inventoryRepository.Get(inventoryId);
                inventory.Rows = new List<IBaseRow>(inventoryRowRepository.All().Where(r => r.InventoryId == inventory.Id)
                    .OrderByDescending(a => a.Id));
                FillInventoryWithItems(inventory);
                return inventory;
            }
            catch (Exception e)
            {
                logger.LogError($"Error retrieving inventory '{inventoryId}'", e);
                return null;
            }
        }

        /// <summary>
        /// Keeps the in-memory sheet in step with a changed row and, when asked, saves the row too;
        /// the sheet's Id is always copied onto the row first.
        /// </summary>
        public void AddInventoryRowToInventory(Inventory inventory, InventoryRow row, bool shouldSaveToDB)
        {
            row.InventoryId = inventory.Id;
            if (!row.IsUpdatingQty)
            {
                // Inserting at the front keeps the same newest-first order that reloads produce by
                // sorting on descending Id.
                inventory.Rows.Insert(0, row);
            }
            else
            {
                // Only Price and Quantity are copied onto the row already in the list with the
                // same Id; if no row matches, the list stays unchanged, but the row is still saved
                // below.
                foreach (InventoryRow r in inventory.Rows)
                {
                    if (r != null && r.Id == row.Id)
                    {
                        r.Price = row.Price;
                        r.Quantity = row.Quantity;
                        break;
                    }
                }
            }

            // The save result is ignored; SaveInventoryRow catches and logs its own errors.
            if (shouldSaveToDB)
                SaveInventoryRow(row);
        }

        /// <summary>
        /// One item lookup per row; the placeholder keeps the row's ItemId so the row can still be
        /// identified.
        /// </summary>
        private void FillInventoryWithItems(Inventory inventory)
        {
            foreach (var row in inventory.Rows)
            {
                var item = itemService.Get(row.ItemId);

                if (item == null)
                {
                    item = new NonExistingItem {Id = row.ItemId};
                }

                row.Item = item;
            }
        }

        /// <summary>
        /// After deleting, the rows are reloaded from storage instead of being removed from the
        /// list, so the returned sheet matches the database; on any error it returns null.
        /// </summary>
        public Inventory DeleteRowFromOrder(Inventory inventory, InventoryRow row)
        {
            try
            {
                inventoryRowRepository.Delete(row);
                inventory.Rows = new List<IBaseRow>(inventoryRowRepository.All().Where(l => l.InventoryId == inventory.Id)
                    .OrderByDescending(a => a.Id));
                FillInventoryWithItems(inventory);
                logger.LogInformation(
                    $"Inventory row with id '{row.Id}', item '{row.ItemId}' and quantity '{row.Quantity}' was deleted from order with id '{inventory.Id}'");
                return inventory;
            }
            catch (Exception e)
            {
                logger.LogError($"Error deleting inventory row '{row.Id}'", e);
                return null;
            }
        }

        /// <summary>
        /// Rows go first, then the confirmations with their rows, then the sheet headers.
        /// </summary>
        public void DeleteAll()
        {
            inventoryRowRepository.DeleteAll();
            inventoryConfirmationRepository.DeleteAllWithRows();
            inventoryRepository.DeleteAll();
        }

        /// <summary>
        /// Example: a row with Price 12.5 becomes a line with Price 12.5 and UsePrice true; a row
        /// with no price gets UsePrice false and leaves Price at its default.
        /// </summary>
        private IList<InventoryLineDto> MapInventoryRowsToDto(IList<IBaseRow> rows)
        {
            var lines = new List<InventoryLineDto>();
            foreach (var row in rows)
            {
                var line = new InventoryLineDto
                {
                    ItemId = row.ItemId,
                    Quantity = row.Quantity,
                    ItemScanType = 1
                };
                // Every row must be an InventoryRow; any other IBaseRow makes this cast throw, and
                // SendInventory turns that into an error result.
                var price = ((InventoryRow) row).Price;
                if (price != null)
                {
                    line.Price = price.Value;
                    line.UsePrice = true;
                }
                else
                    line.UsePrice = false;

                lines.Add(line);
            }

            return lines;
        }

        /// <summary>
        /// An empty name falls back in two ways: Name = "" sends the CustomerId as the name and a
        /// fresh GUID as the session id, while Name = "Shelf A" sends "Shelf A" as both.
        /// </summary>
        private InventoryDto MapInventoryToDto(Inventory inventory)
        {
            return new InventoryDto
            {
                ClientType = (int) ClientTypeHelpers.ConvertFromString(settingsService.Os),
                ClientCreated = inventory.Created.DateTime,
                SerialNumber = settingsService.ClientId,
                StoreId = settingsService.StoreId,
                Name = string.IsNullOrEmpty(inventory.Name) ? settingsService.CustomerId : inventory.Name,
                SessionId = string.IsNullOrEmpty(inventory.Name) ? Guid.NewGuid().ToString() : inventory.Name
            };
        }

        /// <summary>
        /// Static so it can map any server reply; Message prefers ErrorMessage and falls back to
        /// ResponseSummary, and Status follows the Error flag.
        /// </summary>
        public static InventoryConfirmation MapConfirmationResponse(RegisterInventoryResponse response)
        {
            var confirmation = new InventoryConfirmation
            {
                Error = response.Error,
                Message = response.ErrorMessage ?? response.ResponseSummary,
                Status = response.Error ? ConfirmationStatus.Error : ConfirmationStatus.Success,
                Name = response.Name,
                Registered = response.Registered
            };
            try
            {
                // If OrderId can't be converted to an int, the exception is swallowed and
                // InventoryId is 0.
                confirmation.InventoryId = Convert.ToInt32(response.OrderId);
            }
            catch (Exception)
            {
                confirmation.InventoryId = 0;
            }

            // A reply with no Lines gives a confirmation with no rows.
            if (response.Lines != null)
                foreach (var line in response.Lines)
                {
                    var rowConfirmation = new InventoryRowConfirmation
                    {
                        ItemId = line.ItemId,
                        Status = ConfirmationStatusHelpers.ConvertFrom(line.Status),
                        Message = line.StatusDescription,
                        RowNumber = line.RowNo,
                        Quantity = line.Quantity,
                        OrderId = response.OrderId,
                        UsePrice = line.UsePrice
                    };

                    // The price is kept only when the line says it is used; otherwise it is stored
                    // as null.
                    if (line.UsePrice)
                        rowConfirmation.Price = line.Price;
                    else
                        rowConfirmation.Price = null;

                    confirmation.Confirmations.Add(rowConfirmation);
                }

            return confirmation;
        }

        /// <summary>
        /// Updates the header only, not its rows; returns true when at least one stored record
        /// changed. Nothing here catches exceptions.
        /// </summary>
        public bool UpdateInventory(Inventory inventory)
        {
            var updatedRows = inventoryRepository.Update(inventory);

            logger.LogInformation(
                $"Updated inventory for with internal id '{inventory.Id}' and delivery date '{inventory.DeliveryDate}'");

            return updatedRows != 0;
        }

        /// <summary>
        /// Besides attaching articles, clears Price on rows whose UsePrice is false, the same rule
        /// MapConfirmationResponse applies when it maps a reply.
        /// </summary>
        private void FillInventoryConfirmationWithItems(InventoryConfirmation confirmation)
        {
            foreach (var confirmationRow in confirmation.Confirmations)
            {
                var item = itemService.Get(confirmationRow.ItemId);

                if (item == null)
                {
                    item = new NonExistingItem {Id = confirmationRow.ItemId};
                }

                confirmationRow.Item = item;

                if (!confirmationRow.UsePrice)
                    confirmationRow.Price = null;
            }
        }

        /// <summary>
        /// Newest Registered first; a storage error is logged and yields an empty list.
        /// </summary>
        public IList<InventoryConfirmation> GetHistory()
        {
            try
            {
                var confirmations = inventoryConfirmationRepository.AllWithRows().OrderByDescending(a => a.Registered);
                foreach (var confirmation in confirmations)
                {
                    FillInventoryConfirmationWithItems(confirmation);
                }

                return confirmations.ToList();
            }
            catch (Exception e)
            {
                logger.LogError("Error retrieving inventory history from db", e);
                return new List<InventoryConfirmation>();
            }
        }

        /// <summary>
        /// The new sheet takes the confirmation's name and an empty responsible name; it returns
        /// null if it can't be created.
        /// </summary>
        public Inventory CreateInventoryFromConfirmation(InventoryConfirmation confirmation)
        {
            var result = CreateInventory(confirmation.Name, "");

            if (result == null || result.HasError || result.Result == null)
                return null;

            foreach (var row in confirmation.Confirmations)
            {
                // Only the quantity and article are carried over, not the price, so the new rows
                // are sent without a price.
                var inventoryRow = new InventoryRow
                {
                    InventoryId = result.Result.Id,
                    Quantity = row.Quantity,
                    Item = row.Item,
                    ItemId = row.ItemId
                };

                // Each row is saved at once. Rows that take the insert-at-front branch reverse the
                // order, so confirmations A, B, C leave Rows as C, B, A in memory.
                AddInventoryRowToInventory(result.Result, inventoryRow, true);
            }

            return result.Result;
        }
    }
}
