/*
 * Pulls back-office data into local storage for one store and pushes the device log back, with
 * every server call going through one API proxy built from settings. Each public method is a
 * separate sync step that the caller runs on its own, and each turns server errors and exceptions
 * into a failed ServiceResult instead of throwing. The item and image syncs page through the
 * server by passing the last received id as the next starting point, and they report percentage
 * progress and honour a cancellation token between batches. The history and module syncs replace
 * their local tables after a successful response, while the item and template syncs upsert.
 * Settings are shared state: they are read for store id, shared key and server address, and
 * written for the last full sync time and feature flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OrderCentral.Xamarin.Common.Diagnostics;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.DataAccess.Abstractions;
using OrderCentral.Xamarin.DataAccess.Dtos;
using OrderCentral.Xamarin.DataAccess.Implementations;
using OrderCentral.Xamarin.DataAccess.Requests;
using OrderCentral.Xamarin.DataAccess.Responses;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Inventory;
using OrderCentral.Xamarin.Domain.Models.OrderTemplate;
using OrderCentral.Xamarin.Services.Abstractions;

namespace OrderCentral.Xamarin.Services.Implementations
{
    /// <summary>
    /// Coordinates the sync steps. Apart from the running flag, it holds no state of its own
    /// between calls.
    /// </summary>
    public class UpdateService : IUpdateService
    {
        private readonly ISettingsService _settingsService;
        private readonly IOrderCentralApiProxy _orderCentralApiProxy;
        private readonly IItemService _itemService;
        private readonly IItemImageService _itemImageService;
        private readonly IFileSystem _fileSystem;
        private readonly IModuleService _moduleService;
        private readonly IOrderConfirmationRepository _orderConfirmationRepository;
        private readonly IInventoryConfirmationRepository _inventoryConfirmationRepository;
        private readonly IOrderTemplateService _orderTemplateService;
        private readonly ILogger _logger = LogManager.ForContext<UpdateService>();
        /// <summary>
        /// Set to true only while UpdateModulesBackgroundTask is awaiting UpdateModules, so that
        /// overlapping background calls are skipped.
        /// </summary>
        private bool _isUpdateRunning;

        /// <summary>
        /// Receives every collaborator by injection except the API proxy, which is built here from
        /// the REST repository.
        /// </summary>
        public UpdateService(
            ISettingsService settingsService,
            IItemService itemService,
            IRestRepository restRepository,
            IItemImageService itemImageService,
            IFileSystem fileSystem,
            IModuleService moduleService,
            IOrderConfirmationRepository orderConfirmationRepository,
            IInventoryConfirmationRepository inventoryConfirmationRepository,
            IOrderTemplateService orderTemplateService
        )
        {
            _settingsService = settingsService;
            // The proxy captures the server address as it is at construction, so most public
            // methods call UpdateServerAddress first to pick up a changed setting.
            _orderCentralApiProxy = new OrderCentralApiProxy(restRepository, settingsService.ServerAddress);
            _itemService = itemService;
            _itemImageService = itemImageService;
            _fileSystem = fileSystem;
            _moduleService = moduleService;
            _orderConfirmationRepository = orderConfirmationRepository;
            _orderTemplateService = orderTemplateService;
            _inventoryConfirmationRepository = inventoryConfirmationRepository;
        }

        /// <summary>
        /// Incremental item sync that stores each batch as soon as it arrives. It returns the
        /// server's item count, or 0 when nothing changed since LastFullSync.
        /// </summary>
        public async Task<ServiceResult<int>> UpdateStoreItems(IProgress<int> progress, CancellationToken ct)
        {
            // Read before any request, so all batches use the same lower bound on update time.
            var lastFullSync = _settingsService.LastFullSync;

            _orderCentralApiProxy.UpdateServerAddress(_settingsService.ServerAddress);

            #region Fetch items

            try
            {
                const int batchSize = 2000;

                // Taken before the first request and stored as LastFullSync only after every batch
                // succeeds, so the next run asks for items changed since this run began.
                var syncStartedUtc = DateTime.Now.ToUniversalTime();
                // An empty id asks the server to start from the first item. After each batch it
                // becomes the last received ItemId, for keyset paging.
                var fromItemId = "";

                _logger.LogInformation($"Fetching items from item id '{fromItemId}' updated after '{lastFullSync}'");

                var getItemsCountResult = await _orderCentralApiProxy.GetStoreItemsCountAsync(
                    new GetStoreItemsCountRequest
                    {
                        StoreId = _settingsService.StoreId,
                        SharedKey = _settingsService.SharedKey,
                        LastFullSyncUtc = lastFullSync,
                        FromItemId = fromItemId
                    });

                if (getItemsCountResult.HasError)
                {
                    _logger.LogError($"GetItemsCountAsync returned an error: {getItemsCountResult.ErrorMessage}");
                    return new ServiceResult<int>(getItemsCountResult.ErrorMessage);
                }

                var itemsCount = getItemsCountResult.Result;

                // Nothing is reported to progress and LastFullSync is left unchanged when the
                // server reports no items.
                if (itemsCount == 0)
                {
                    _logger.LogInformation("GetItemsCount returned 0. No item update needed.");
                    return new ServiceResult<int>(itemsCount);
                }

                _logger.LogInformation($"Fetching {itemsCount} items");

                var updatedItemsCount = 0;
                int getItemsCount;

                do
                {
                    // Integer percentage based on items received so far. itemsCount is non-zero
                    // here because of the early return. Example: 4000 of 5000 received gives 4000
                    // * 100 / 5000 = 80.
                    progress.Report(updatedItemsCount * 100 / itemsCount);

                    // Cancellation is checked once per batch, before the request. The resulting
                    // OperationCanceledException is caught below and returned as an error result,
                    // so LastFullSync is not advanced.
                    if (ct.IsCancellationRequested)
                    {
                        ct.ThrowIfCancellationRequested();
                    }

                    var getItemsResult = await _orderCentralApiProxy.GetStoreItemsAsync(new GetStoreItemsRequest
                    {
                        StoreId = _settingsService.StoreId,
                        BatchSize = batchSize,
                        SharedKey = _settingsService.SharedKey,
                        FromItemId = fromItemId,
                        LastFullSyncUtc = lastFullSync,
                        SyncStartedUtc = syncStartedUtc
                    });

                    if (getItemsResult.HasError)
                    {
                        _logger.LogError($"GetItemsAsync returned an error: {getItemsResult.ErrorMessage}");
                        return new ServiceResult<int>(getItemsResult.ErrorMessage);
                    }

                    var items = getItemsResult.Result;

                    getItemsCount = items.Count;
                    updatedItemsCount += items.Count;

                    // Needed when the total is an exact multiple of the batch size: the request
                    // after the last full batch returns nothing and ends the loop here.
                    if (items.Count == 0)
                    {
                        _logger.LogInformation($"No items received from server from item id '{fromItemId}' from date '{lastFullSync}'");
                        break;
                    }

                    // Batches are upserted one at a time. If a later batch fails, earlier batches
                    // stay stored, but LastFullSync is unchanged, so the next run fetches them
                    // again.
                    var itemsUpserted = _itemService.UpsertAll(items);

                    if (itemsUpserted.HasError)
                    {
                        return new ServiceResult<int>(itemsUpserted.ErrorMessage);
                    }

                    // The next request starts after this batch's last ItemId, which relies on the
                    // server returning items in a stable id order.
                    var lastItem = items.LastOrDefault();
                    if (lastItem != null)
                    {
                        fromItemId = lastItem.ItemId;
                    }
                } while (getItemsCount == batchSize); 

                progress.Report(100);

                // Reached only when every batch was fetched and upserted without error.
                _settingsService.LastFullSync = syncStartedUtc;

                return new ServiceResult<int>(itemsCount);
            }
            catch (Exception ex)
            {
                _logger.LogError("Error while updating items", ex);
                return new ServiceResult<int>(ex.Message);
            }

            #endregion
        }

        /// <summary>
        /// Item sync that collects every batch in memory and upserts once at the end. It returns
        /// the number of items received rather than the server's count.
        /// </summary>
        public async Task<ServiceResult<int>> UpdateItems(IProgress<int> progress, CancellationToken ct)
        {
            _orderCentralApiProxy.UpdateServerAddress(_settingsService.ServerAddress);

            #region Fetch items

            try
            {
                var syncStartedUtc = DateTime.Now.ToUniversalTime();
                var lastFullSync = _settingsService.LastFullSync;
                _itemService.GetLastItemId();
                var fromItemId = string.Empty;

                _logger.LogInformation($"Fetching items from item id '{fromItemId}' updated after '{lastFullSync}'");

                // The count request sends LastUpdated with no starting id, unlike the store-item
                // variant above.
                var getItemsCountResult = await _orderCentralApiProxy.GetItemsCountAsync(
                    new GetItemsCountRequest
                    {
                        StoreId = _settingsService.StoreId,
                        LastUpdated = lastFullSync,
                        SharedKey = _settingsService.SharedKey
                    });

                if (getItemsCountResult.HasError)
                {
                    _logger.LogError($"GetItemsCountAsync returned an error: {getItemsCountResult.ErrorMessage}");
                    return new ServiceResult<int>(getItemsCountResult.ErrorMessage);
                }

                var itemsCount = getItemsCountResult.Result;

                if (itemsCount == 0)
                {
                    _logger.LogInformation("GetItemsCount returned 0. No item update needed.");
                    return new ServiceResult<int>(itemsCount);
                }

                _logger.LogInformation($"Fetching {itemsCount} items");

                // Holds all batches until the loop ends, so a failure or cancellation before the
                // upsert stores none of them.
                var allItems = new List<Item>();
                var updatedItemsCount = 0;

                do
                {
                    progress.Report(updatedItemsCount * 100 / itemsCount);

                    if (ct.IsCancellationRequested)
                    {
                        ct.ThrowIfCancellationRequested();
                    }

                    var getItemsResult = await _orderCentralApiProxy.GetItemsAsync(new GetItemsRequest
                    {
                        StoreId = _settingsService.StoreId,
                        BatchSize = 2000,
                        SharedKey = _settingsService.SharedKey,
                        FromItemId = fromItemId,
                        LastUpdated = lastFullSync,
                    });

                    if (getItemsResult.HasError)
                    {
                        _logger.LogError($"GetItemsAsync returned an error: {getItemsResult.ErrorMessage}");
                        return new ServiceResult<int>(getItemsResult.ErrorMessage);
                    }

                    var items = getItemsResult.Result;

                    // Added before the empty check, so the running total always equals the number
                    // of items actually received.
                    updatedItemsCount += items.Count;

                    if (items.Count == 0)
                    {
                        _logger.LogInformation($"No items received from server from item id '{fromItemId}' from date '{lastFullSync}'");
                        break;
                    }

                    var lastItem = items.LastOrDefault();
                    if (lastItem != null)
                    {
                        // Advances the paging cursor to the last ItemId of this batch.
                        fromItemId = lastItem.ItemId;
                    }

                    allItems.AddRange(items);
                } while (updatedItemsCount < itemsCount);

                // The single upsert of everything fetched. LastFullSync moves forward only if it
                // succeeds.
                var itemsUpserted = _itemService.UpsertAll(allItems);

                if (itemsUpserted.HasError)
                {
                    return new ServiceResult<int>(itemsUpserted.ErrorMessage);
                }

                progress.Report(100);

                _settingsService.LastFullSync = syncStartedUtc;

                return new ServiceResult<int>(updatedItemsCount);
            }
            catch (Exception ex)
            {
                _logger.LogError("Error while updating items", ex);
                return new ServiceResult<int>(ex.Message);
            }

            #endregion
        }

        /// <summary>
        /// Fetches item images in batches of 50 and links each image to the local items that share
        /// its id, by setting their ImageSource. It returns the number of images received.
        /// </summary>
        public async Task<ServiceResult<int>> UpdateItemImages(IProgress<int> progress, CancellationToken ct)
        {
            _orderCentralApiProxy.UpdateServerAddress(_settingsService.ServerAddress);

            try
            {
                // The starting point comes from the newest locally known image: its id is the key
                // and its update time is the value.
                var token = GenerateToken();
                // Fixed for the whole run. Later batches advance only the id cursor in token.Key,
                // not this date.
                var lastUpdated = token.Value;

                _logger.LogInformation($"Fetching item images from id '{token.Key}' updated after '{lastUpdated}'");

                var getItemImagesCountResult = await _orderCentralApiProxy.GetItemImagesCountAsync(
                    new GetImagesCountRequest
                    {
                        StoreId = _settingsService.StoreId,
                        LastUpdated = lastUpdated ?? new DateTime(1970, 1, 1),
                        SharedKey = _settingsService.SharedKey
                    });

                if (getItemImagesCountResult.HasError)
                {
                    _logger.LogError($"GetItemImagesCountAsync returned an error: {getItemImagesCountResult.ErrorMessage}");
                    return new ServiceResult<int>(getItemImagesCountResult.ErrorMessage);
                }

                var imagesCount = getItemImagesCountResult.Result;

                if (imagesCount == 0)
                {
                    _logger.LogInformation("GetImagesCount returned 0. No image update needed.");
                    return new ServiceResult<int>(imagesCount);
                }

                _logger.LogInformation($"Fetching {imagesCount} images");

                var updatedImagesCount = 0;

                do
                {
                    // Same integer percentage as the item syncs. imagesCount is non-zero here
                    // because of the early return.
                    progress.Report(updatedImagesCount * 100 / imagesCount);

                    if (ct.IsCancellationRequested)
                    {
                        ct.ThrowIfCancellationRequested();
                    }

                    var getItemImagesResult = await _orderCentralApiProxy.GetItemImagesAsync(new GetItemImagesRequest
                    {
                        StoreId = _settingsService.StoreId,
                        BatchSize = 50,
                        SharedKey = _settingsService.SharedKey,
                        FromItemId = token.Key,
                        LastUpdated = lastUpdated ?? new DateTime(1970, 1, 1),
                    });

                    if (getItemImagesResult.HasError)
                    {
                        _logger.LogError($"GetItemImagesAsync returned an error: {getItemImagesResult.ErrorMessage}");
                        return new ServiceResult<int>(getItemImagesResult.ErrorMessage);
                    }

                    var itemImages = getItemImagesResult.Result;

                    updatedImagesCount += itemImages.Count;

                    if (itemImages.Count == 0)
                    {
                        _logger.LogInformation($"No items received from server from id '{token.Key}' from date '{lastUpdated}'");
                        break;
                    }

                    // Each received image is matched to items by ItemId, and every match gets
                    // ImageSource set to the image id before the matches are upserted; a failed
                    // upsert ends the update with its error.
                    foreach (var itemImage in itemImages)
                    {
                        var items = _itemService.GetByItemId(itemImage.Id);

                        foreach (var item in items)
                        {
                            item.ImageSource = itemImage.Id;
                        }
                        
                        var upserted = _itemService.UpsertAll(items);
                        if (upserted.HasError)
                        {
                            return new ServiceResult<int>(upserted.ErrorMessage);
                        }
                    }

                    // itemImages is non-empty here because of the break above, so Last is safe.
                    // The next request starts after this image's id.
                    token = GenerateToken(itemImages.Last());

                } while (updatedImagesCount < imagesCount);

                progress.Report(100);

                return new ServiceResult<int>(updatedImagesCount);
            }
            catch (Exception ex)
            {
                _logger.LogError("Error while updating item images", ex);
                return new ServiceResult<int>(ex.Message);
            }
        }

        /// <summary>
        /// Uploads the whole log file as UTF-8 text tagged with store, client type and client id,
        /// then deletes the file once the server accepts it.
        /// </summary>
        public async Task<ServiceResult<bool>> SendClientLog()
        {
            _orderCentralApiProxy.UpdateServerAddress(_settingsService.ServerAddress);
            try
            {
                // A log file that is missing or can't be read gives an error result.
                var bytes = await _fileSystem.Read(_settingsService.LogPath);
                var log = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);

                var request = new StoreClientLogRequest
                {
                    StoreId = _settingsService.StoreId,
                    SharedKey = _settingsService.SharedKey,
                    ClientType = (int)ClientTypeHelpers.ConvertFromString(_settingsService.Os),
                    SerialNumber = _settingsService.ClientId,
                    Data = log
                };

                _logger.LogInformation($"Sending log for ClientId '{request.SerialNumber}'");

                var result = await _orderCentralApiProxy.SendClientLogAsync(request);

                if (result.HasError)
                {
                    return new ServiceResult<bool>(result.ErrorMessage);
                }

                // Deleted only after a successful upload, so a failed send leaves the log in place
                // to be sent again later.
                await _fileSystem.Delete(_settingsService.LogPath);

                return new ServiceResult<bool>(true);
            }
            catch (Exception ex)
            {
                _logger.LogError("An exception was thrown when sending client log.", ex);
                return new ServiceResult<bool>(ex.Message);
            }
        }

        /// <summary>
        /// Replaces the local module list with the server's list and turns on feature flags for
        /// active modules. It returns the number of modules inserted.
        /// </summary>
        public async Task<ServiceResult<int>> UpdateModules()
        {
            _orderCentralApiProxy.UpdateServerAddress(_settingsService.ServerAddress);

            try
            {
                var getModulesResult = await _orderCentralApiProxy.GetModulesAsync(
                    new GetModulesRequest
                    {
                        StoreId = _settingsService.StoreId,
                        SharedKey = _settingsService.SharedKey
                    });

                if (getModulesResult.HasError)
                {
                    _logger.LogError($"UpdateModules returned an error: {getModulesResult.ErrorMessage}");
                    return new ServiceResult<int>(getModulesResult.ErrorMessage);
                }

                // The delete happens only after a successful response, so a server error keeps the
                // existing modules.
                _moduleService.DeleteAll();

                // Flags are only ever set to true here. An inactive or missing module leaves any
                // earlier true value unchanged.
                foreach (var module in getModulesResult.Result)
                {
                    if (module.Id == ModuleType.Favorites && module.Active)
                    {
                        _settingsService.FavoritesEnabled = true;
                    }
                    if (module.Id == ModuleType.Deliveries && module.Active)
                    {
                        _settingsService.MessagesEnabled = true;
                    }
                }

                // InsertAll returns a repository result, whose Result is the number of modules
                // inserted.
                return new ServiceResult<int>(_moduleService.InsertAll(getModulesResult.Result).Result);
            }
            catch (Exception ex)
            {
                _logger.LogError("Error while updating modules", ex);
                return new ServiceResult<int>(ex.Message);
            }
        }

        /// <summary>
        /// Replaces local order confirmations with those the server returns for the configured
        /// history window. It returns how many orders were received.
        /// </summary>
        public async Task<ServiceResult<int>> UpdateOrderHistory()
        {
            _orderCentralApiProxy.UpdateServerAddress(_settingsService.ServerAddress);

            try
            {
                _logger.LogInformation($"Getting order history for last {_settingsService.DaysToKeepOrderHistory} days");

                var result = await _orderCentralApiProxy.GetOrderHistory(new GetOrderHistoryRequest
                {
                    StoreId = _settingsService.StoreId,
                    SharedKey = _settingsService.SharedKey,
                    ClosedAfterDays = _settingsService.DaysToKeepOrderHistory
                });

                if (result.HasError)
                {
                    _logger.LogError($"GetOrderHistory returned an error: {result.ErrorMessage}");
                    return new ServiceResult<int>(result.ErrorMessage);
                }

                // The local history is cleared only after a successful response, so an error keeps
                // the old history.
                _orderConfirmationRepository.DeleteAllWithRows();

                foreach (var data in result.Result.Orders)
                {
                    // Each server response is mapped to a confirmation with its rows before it is
                    // inserted.
                    _orderConfirmationRepository.InsertWithRows(OrderService.MapConfirmationResponse(data));
                }

                // A null Orders list counts as 0 for the logged and returned total.
                var totalClosedOrders = result.Result.Orders?.Count ?? 0;
                _logger.LogInformation($"Update order history fetched {totalClosedOrders} closed orders");

                return new ServiceResult<int>(totalClosedOrders);
            }
            catch (Exception ex)
            {
                _logger.LogError("Error while updating order history", ex);
                return new ServiceResult<int>(ex.Message);
            }
        }

        /// <summary>
        /// Upserts the order templates changed since the newest local template. It returns true on
        /// success.
        /// </summary>
        public async Task<ServiceResult<bool>> UpdateOrderTemplates()
        {
            try
            {
                // Null when there is no local template, in which case the epoch date below asks
                // the server for every template.
                var lastUpdated = _orderTemplateService.LastUpdated();
                var lastUpdatedOnUTC = new DateTime(1970, 1, 1);

                if (lastUpdated != null)
                {
                    lastUpdatedOnUTC = lastUpdated.UpdatedOnUtc;
                }

                _logger.LogInformation($"Fetching order templates updated after {lastUpdatedOnUTC}");

                var getTemplatesResult = await _orderTemplateService.GetFromServerAsync(lastUpdatedOnUTC);

                if (getTemplatesResult.HasError)
                {
                    _logger.LogError($"UpdateOrderTemplates returned an error: {getTemplatesResult.ErrorMessage}");
                    return new ServiceResult<bool>(getTemplatesResult.ErrorMessage);
                }

                var orderTemplatesUpdated = 0;
                // Templates are upserted one by one, so templates the server does not send are
                // left as they are locally.
                foreach (var template in getTemplatesResult.Result)
                {
                    _orderTemplateService.Upsert(template);
                    orderTemplatesUpdated++;
                }

                _logger.LogInformation(
                    $"Fetched {getTemplatesResult.Result.Count} templates from server and upserted {orderTemplatesUpdated}");

                return new ServiceResult<bool>(true);
            }
            catch (Exception ex)
            {
                _logger.LogError("Error while updating order templates", ex);
                return new ServiceResult<bool>(ex.Message);
            }
        }

        /// <summary>
        /// Replaces local stock-count confirmations with those closed in a fixed 30-day window. It
        /// returns how many were received.
        /// </summary>
        public async Task<ServiceResult<int>> UpdateInventoryHistory()
        {
            _orderCentralApiProxy.UpdateServerAddress(_settingsService.ServerAddress);

            #region Fetch inventories

            try
            {
                // Local time minus 30 days, sent together with the same day count as
                // ClosedAfterDays.
                var lastUpdated = DateTime.Now.AddDays(-30);
                var closedAfterDays = 30;

                _logger.LogInformation($"Getting inventory history for last {closedAfterDays} days updated after {lastUpdated}");

                var result = await _orderCentralApiProxy.GetInventoryHistory(new GetInventoryHistoryRequest
                {
                    StoreId = _settingsService.StoreId,
                    SharedKey = _settingsService.SharedKey,
                    ClosedAfterDays = closedAfterDays,
                    LastUpdated = lastUpdated
                });

                if (result.HasError)
                {
                    _logger.LogError($"GetInventoryHistory returned an error: {result.ErrorMessage}");
                    return new ServiceResult<int>(result.ErrorMessage);
                }

                // Cleared only after a successful response, so an error keeps the previous
                // history.
                _inventoryConfirmationRepository.DeleteAllWithRows();

                foreach (var data in result.Result.Inventories)
                {
                    var inventoryConfirmation = InventoryService.MapConfirmationResponse(data);
                    // The mapped Id is reset to 0 before insert, so the stored record does not
                    // carry the Id produced by the mapping.
                    inventoryConfirmation.Id = 0;
                    _inventoryConfirmationRepository.InsertWithRows(inventoryConfirmation);
                }

                var totalClosedInventories = result.Result.Inventories?.Count ?? 0;
                _logger.LogInformation($"Update inventory history fetched {totalClosedInventories} closed inventories");

                return new ServiceResult<int>(totalClosedInventories);
            }
            catch (Exception ex)
            {
                _logger.LogError("Error while updating inventory history", ex);
                return new ServiceResult<int>(ex.Message);
            }

            #endregion
        }

        /// <summary>
        /// Builds the image paging cursor as an id and update time. It uses the given image when
        /// there is one, and otherwise asks the image service for the newest locally stored image.
        /// Both parts stay empty or null when nothing is found.
        /// </summary>
        private KeyValuePair<string, DateTime?> GenerateToken(ItemImage itemImage = null)
        {
            var lastImageId = string.Empty;
            DateTime? lastImageUpdatedOn = null;

            if (itemImage != null)
            {
                lastImageId = itemImage.Id;
                lastImageUpdatedOn = itemImage.UpdatedOnUtc;
            }
            else
            {
                _itemImageService.GetLastImageData(ref lastImageId, ref lastImageUpdatedOn);
            }

            return new KeyValuePair<string, DateTime?>(lastImageId, lastImageUpdatedOn);
        }

        /// <summary>
        /// Runs UpdateModules unless a previous call from this method is still in progress, in
        /// which case it returns null. It also returns null if an exception escapes UpdateModules,
        /// because the exception is discarded and the result is never assigned.
        /// </summary>
        public async Task<ServiceResult<int>> UpdateModulesBackgroundTask()
        {
            if (_isUpdateRunning)
            {
                return null;
            }

            _isUpdateRunning = true;
            ServiceResult<int> result = null;
  
            try
            {
                result = await UpdateModules();
            }
            catch (Exception)
            {
            }
            finally
            {
                // Cleared in finally so the flag is reset whether the update completes or throws.
                _isUpdateRunning = false;
            }

            return result;
        }
    }
}
