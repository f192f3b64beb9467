/*
 * Manages purchase orders held in local repositories: it creates them empty, from a template or
 * from an earlier confirmation, edits and deletes their rows, and sends them to the ordering
 * server. Reads load order headers first, then attach rows filtered by order id, newest id first,
 * then attach item objects through the item service. Rows whose item cannot be found get a
 * NonExistingItem placeholder, so later code can read Item.Id without a null check. Sending maps
 * the stored order to DTOs and posts it through the API proxy. It then turns the server response
 * into an OrderConfirmation whose rows are linked to items and stored as history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OrderCentral.Xamarin.Common.Diagnostics;
using Microsoft.AppCenter.Analytics;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.DataAccess.Abstractions;
using OrderCentral.Xamarin.DataAccess.Dtos;
using OrderCentral.Xamarin.DataAccess.Implementations;
using OrderCentral.Xamarin.DataAccess.Requests;
using OrderCentral.Xamarin.DataAccess.Responses;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Domain.Models.Order;
using OrderCentral.Xamarin.Domain.Models.OrderTemplate;
using OrderCentral.Xamarin.Services.Abstractions;

namespace OrderCentral.Xamarin.Services.Implementations
{
    public class OrderService : IOrderService
    {
        /// <summary>
        /// Logger scoped to this service; every operation logs through it, and failures caught in
        /// try blocks are logged here before an error result is returned.
        /// </summary>
        private readonly ILogger logger = LogManager.ForContext<OrderService>();
        private readonly IRepository<Order, int> orderRepository;
        private readonly IRepository<OrderRow, int> orderRowRepository;
        private readonly ISettingsService settingsService;
        private readonly IItemService itemService;
        private readonly IOrderConfirmationRepository orderConfirmationRepository;

        /// <summary>
        /// Created once in the constructor and pointed at the current server address again before
        /// each send.
        /// </summary>
        private readonly IOrderCentralApiProxy orderCentralApiProxy;

        /// <summary>
        /// The rest repository is only handed to the proxy and is not kept as a field.
        /// </summary>
        public OrderService (IRestRepository restRepository,
                             IRepository<Order, int> orderRepository,
                             IRepository<OrderRow, int> orderRowRepository,
                             ISettingsService settingsService,
                             IItemService itemService,
                             IOrderConfirmationRepository orderConfirmationRepository)
        {
            this.orderRepository = orderRepository;
            this.orderRowRepository = orderRowRepository;
            this.settingsService = settingsService;
            this.itemService = itemService;
            this.orderConfirmationRepository = orderConfirmationRepository;
            // Uses the server address as it is when the service is built; SendOrder refreshes it,
            // so a later settings change still reaches the proxy.
            orderCentralApiProxy = new OrderCentralApiProxy(restRepository, settingsService.ServerAddress);
        }

        /// <summary>
        /// Inserts or replaces a stored confirmation; no rows or items are touched here.
        /// </summary>
        public void UpdateOrderConfirmation(OrderConfirmation confirmation)
        {
            orderConfirmationRepository.Upsert(confirmation);
        }

        public async Task<ServiceResult<OrderConfirmation>> SendOrder(int orderId)
        {
            // Re-reads the address setting on every send, so a server changed in settings is used
            // without rebuilding the service.
            orderCentralApiProxy.UpdateServerAddress (settingsService.ServerAddress);

            logger.LogInformation($"Sending order with internal id '{orderId}'");
            Analytics.TrackEvent("SendOrder", new Dictionary<string, string>
            {
                { "OrderId", orderId.ToString() }
            });
            try
            {
                // Everything from loading to storing the confirmation sits in one try block, so
                // any exception becomes an error result carrying the exception message.
                var header = orderRepository.Get(orderId);
                // A delivery date before today is moved to today at midnight; the next line then
                // adds 8 hours, so a past date ends up as today 08:00, while a date already today
                // or later keeps its time plus 8 hours.
                if (header.DeliveryDate.Date < DateTime.Now.Date)
                {
                    header.DeliveryDate = DateTime.Now.Date;
                }

                header.DeliveryDate = header.DeliveryDate.AddHours(8);

                // Loads this order's rows from the row table, highest id first, so the DTO lines
                // follow that order.
                header.Rows = orderRowRepository.All().Where(r => r.OrderId == header.Id).OrderByDescending(a=>a.Id).ToList<IBaseRow>();
                var orderDto = MapOrderToDto(header);
                orderDto.Lines = MapOrderItemsToDto(header.Rows).ToList();

                var request = new RegisterOrderRequest
                {
                    Order = orderDto,
                    StoreId = settingsService.StoreId,
                    SharedKey = settingsService.SharedKey
                };

                // Two error levels follow: HasError covers a failed call, while Result.Error is an
                // error reported inside the server's own response.
                var result = await orderCentralApiProxy.RegisterOrderAsync(request);
                if (result.HasError)
                {
                    logger.LogInformation("RegisterOrder returned with error: " + result.ErrorMessage);
                    return new ServiceResult<OrderConfirmation>(result.ErrorMessage);
                } 

                if (result.Result.Error)
                {
                    logger.LogInformation("RegisterOrder returned with error: " + result.Result?.ErrorMessage);
                    return new ServiceResult<OrderConfirmation>(result.Result?.ErrorMessage);
                }

                logger.LogInformation($"Order with id {orderId} was successfully sent.");

                // The server's response is the source of the stored history, not the local order,
                // so quantities and statuses are the confirmed ones.
                var confirmation = MapConfirmationResponse(result.Result);
                foreach (var row in confirmation.Rows)
                {
                    // Each confirmed row is linked to its item; an unknown item id gets a
                    // NonExistingItem so later readers of Item do not meet null.
                    row.Item = itemService.Get(row.ItemId);
                    // The row id is cleared to 0 before the rows are inserted with the
                    // confirmation.
                    row.Id = 0;
                    if (row.Item == null)
                    {
                        row.Item = new NonExistingItem();
                    }
                }

                // The local template name wins when the order was built from a template; otherwise
                // the name from the response is kept.
                if (!string.IsNullOrEmpty(header.TemplateName))
                {
                    confirmation.TemplateName = header.TemplateName;
                }
                orderConfirmationRepository.InsertWithRows(confirmation);
                return new ServiceResult<OrderConfirmation>(confirmation);
            }
            catch (Exception ex)
            {
                logger.LogError($"Error while sending order with id '{orderId}'", ex);
                return new ServiceResult<OrderConfirmation>(ex.Message);
            }
        }

        /// <summary>
        /// Builds the order header DTO from the order plus store, client and OS settings;
        /// SupplierId is always 1 and the OS setting string is turned into the numeric client type.
        /// </summary>
        private OrderDto MapOrderToDto(Order order)
        {
            return new OrderDto
            {
                ClientCreated = order.Created.LocalDateTime,
                Delivery = order.RequestedDelivery.LocalDateTime,
                StoreId = settingsService.StoreId,
                SupplierId = 1,
                SerialNumber = settingsService.ClientId,
                ClientType = (int)ClientTypeHelpers.ConvertFromString(settingsService.Os),
                TemplateName = order.TemplateName
            };
        }

        /// <summary>
        /// Maps each row to a line carrying only item id and quantity, in input order, with
        /// ItemScanType always 1.
        /// </summary>
        private IList<OrderItemDto> MapOrderItemsToDto(IList<IBaseRow> items)
        {
            var convertedDtos = new List<OrderItemDto>();

            foreach (var item in items)
            {
                var dto = new OrderItemDto
                {
                    ItemId = item.ItemId,
                    Quantity = item.Quantity,
                    ItemScanType = 1
                };
                
                convertedDtos.Add(dto);
            }

            return convertedDtos;
        }

        /// <summary>
        /// Builds a confirmation from the server response; StatusMessage takes ResponseSummary,
        /// falling back to ErrorMessage when the summary is null or empty.
        /// </summary>
        internal static OrderConfirmation MapConfirmationResponse(RegisterOrderResponse response)
        {
            var confirmation = new OrderConfirmation()
            {
                StatusMessage = string.IsNullOrEmpty(response.ResponseSummary) ? response.ErrorMessage : response.ResponseSummary,
                Error = response.Error,
                Id = response.OrderId,
                Status = ConfirmationStatusHelpers.ConvertFrom(response.Status),
                ConfirmedOnUtc = response.ClosedOnUtc,
                DeliveryDate = response.Delivery,
                TemplateName = response.TemplateName,
                Message = response.Message
            };

            // Each response line becomes a confirmation row tagged with the confirmation's id,
            // which is the server's OrderId.
            foreach (var row in response.Lines.Select(responseLine => MapResponseLineToOrderItemConfirmation(responseLine, confirmation.Id)))
            {
                confirmation.Rows.Add(row);
            }

            return confirmation;
        }

        internal static OrderRowConfirmation MapResponseLineToOrderItemConfirmation(ResponseLine responseLine,
                                                                                    string orderId)
        {
            var confirmationRow = new OrderRowConfirmation
            {
                DeliveryDate = responseLine.DeliveryDate,
                Quantity = (int)responseLine.Quantity,
                ItemId = responseLine.ItemId,
                Message = responseLine.StatusDescription,
                RowNumber = responseLine.RowNo,
                Status = ConfirmationStatusHelpers.ConvertFrom(responseLine.Status),
                OrderId = orderId
            };
            return confirmationRow;
        }

        /// <summary>
        /// Upserts one row and logs whether it was inserted or updated; exceptions, including one
        /// thrown for an unknown upsert action, are caught and returned as an error result.
        /// </summary>
        public RepositoryResult<OrderRow> SaveOrderRow(OrderRow row)
        {
            try
            {
                var result = orderRowRepository.Upsert(row);
                switch (result.Action)
                {
                    case UpsertAction.Inserted:
                        logger.LogInformation("Added row '{0}' with quantity '{1}' to order '{2}'", row.ItemId,
                            row.Quantity, row.OrderId);
                        break;
                    case UpsertAction.Updated:
                        logger.LogInformation("Updated row '{0}' with quantity '{1}' in order '{2}'", row.ItemId,
                            row.Quantity, row.OrderId);
                        break;
                    // Nothing was written, so nothing is logged and the result is returned
                    // unchanged.
                    case UpsertAction.None:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                return result;
            }
            catch (Exception ex)
            {
                logger.LogError($"Error saving order row '{row.Id}'", ex);
                return new RepositoryResult<OrderRow>(ex.Message);
            }
        }

        /// <summary>
        /// Starts a new order from a past confirmation: a delivery date before today becomes today,
        /// so a confirmation delivered yesterday yields an order for today.
        /// </summary>
        public Order CreateOrderFromConfirmation(OrderConfirmation confirmation)
        {
            var createdOrder = CreateOrder(confirmation.DeliveryDate.Date < DateTime.Now.Date ? DateTime.Now.Date : confirmation.DeliveryDate.Date);
            // Null is returned whenever creation fails, instead of the error result that
            // CreateOrder gives.
            if (createdOrder == null || createdOrder.HasError || createdOrder.Result == null)
            {
                return null;
            }

            foreach (var confirmationRow in confirmation.Rows)
            {
                // Only item and quantity are copied; each new row is added at the top of the order
                // and saved straight away.
                var row = new OrderRow
                {
                    OrderId = createdOrder.Result.Id,
                    Quantity = confirmationRow.Quantity,
                    Item = confirmationRow.Item,
                    ItemId = confirmationRow.ItemId
                };

                AddOrderRowToOrder(createdOrder.Result, row, true);
            }

            return createdOrder.Result;
        }

        /// <summary>
        /// Builds an order with the current time, the given delivery date and the customer and
        /// store from settings, and inserts it.
        /// </summary>
        public RepositoryResult<Order> CreateOrder(DateTime deliveryDate)
        {
            try
            {
                var order = new Order
                {
                    Created = DateTime.Now,
                    RequestedDelivery = deliveryDate,
                    CustomerId = settingsService.CustomerId,
                    StoreId = settingsService.StoreId,
                    Rows = new List<IBaseRow>()
                };

                // Any insert return above -1 counts as success; a lower value or an exception
                // falls through to the error result below.
                if (orderRepository.Insert(order) > -1)
                {
                    logger.LogInformation($"Created order with delivery date '{deliveryDate}'");
                    return new RepositoryResult<Order>(order, UpsertAction.Inserted);
                }
            }
            catch (Exception ex)
            {
                logger.LogError("Error creating order", ex);
                
            }

            return new RepositoryResult<Order>($"Order with delivery date {deliveryDate} could not be created");
        }
        
        /// <summary>
        /// Creates an order, stamps it with the template name, then adds and saves one row per
        /// template row.
        /// </summary>
        public RepositoryResult<Order> CreateOrderFromTemplate(DateTime deliveryDate, OrderTemplate template)
        {
            var createResult = CreateOrder(deliveryDate);
            if (createResult.HasError)
            {
                return createResult;
            }

            createResult.Result.TemplateName = template.Name;
            
            // Starts from an empty row list, so only template rows end up in the order.
            createResult.Result.Rows = new List<IBaseRow>();
            // Each row gets a new id from the database when it is saved; since each row is inserted
            // at index 0, the in-memory list ends up reversed, so template rows A, B, C appear as
            // C, B, A.
            foreach (var orderTemplateRow in template.Rows)
            {
                var orderRow = new OrderRow
                {
                    ItemId = orderTemplateRow.ItemId,
                    OrderId = createResult.Result.Id,
                    Quantity = orderTemplateRow.Quantity
                };

                orderRow.Item = itemService.Get(orderRow.ItemId);
                if (orderRow.Item == null)
                {
                    // The placeholder keeps the wanted item id in Id, so id lookups against the
                    // row still match.
                    orderRow.Item = new NonExistingItem
                    {
                        Id = orderRow.ItemId,
                        ItemId = ""
                    };
                }

                AddOrderRowToOrder(createResult.Result, orderRow, true);
            }

            // Saves the header again so the template name set above is stored.
            UpdateOrder(createResult.Result);

            return createResult;
        }

        /// <summary>
        /// Attaches an item to every loaded row; rows must already be in order.Rows.
        /// </summary>
        private void FillOrderWithItems(Order order)
        {
            foreach (var row in order.Rows)
            {
                Item item = itemService.Get(row.ItemId);
                if (item == null)
                {
                    // Placeholder carries the row's item id, so ContainsItem and GetByItem can
                    // still match it.
                    item = new NonExistingItem();
                    item.Id = row.ItemId;
                }

                row.Item = item;
            }
        }

        private void FillOrderConfirmationWithItems(OrderConfirmation confirmation)
        {
            foreach (var row in confirmation.Rows)
            {
                Item item = itemService.Get(row.ItemId);
                if (item == null)
                {
                    item = new NonExistingItem();
                    item.Id = row.ItemId;
                }

                row.Item = item;
            }
        }

        /// <summary>
        /// Deletes the order's rows first, only when Rows was loaded, and then the header; rows not
        /// loaded into memory are not deleted here.
        /// </summary>
        public void DeleteOrder(Order order)
        {
            if (order.Rows != null)
            {
                foreach (var row in order.Rows)
                {
                    orderRowRepository.Delete(row as OrderRow);
                }
            }
            orderRepository.Delete(order);
        }

        /// <summary>
        /// Loads every active order with its rows and items, newest order first; any failure is
        /// logged and an empty list is returned instead.
        /// </summary>
        public IList<Order> GetAllActiveOrders()
        {
            try
            {
                var orders = orderRepository.All().Where(o => o.Status == OrderStatus.Active).OrderByDescending(a=>a.Id).ToList();
                foreach (var order in orders)
                {
                    order.Rows = orderRowRepository.All().Where(r => r.OrderId == order.Id).OrderByDescending(a=>a.Id).ToList<IBaseRow>();
                    FillOrderWithItems(order);
                }

                return orders;
            }
            catch (Exception ex)
            {
                logger.LogError("Error retrieving active orders", ex);
                return new List<Order>();
            }
        }

        /// <summary>
        /// Same active orders and order as above, but without loading rows or items, for list views
        /// that need only headers.
        /// </summary>
        public IList<Order> GetAllActiveOrderHeaders()
        {
            try
            {
                return orderRepository.All().Where(o => o.Status == OrderStatus.Active).OrderByDescending(a=>a.Id).ToList();
            }
            catch (Exception ex)
            {
                logger.LogError("Error retrieving active order headers", ex);
                return new List<Order>();
            }
        }

        /// <summary>
        /// Returns stored confirmations with rows, newest ConfirmedOnUtc first, each row linked to
        /// its item or a placeholder.
        /// </summary>
        public IList<OrderConfirmation> GetHistory()
        {
            try
            {
                var history = orderConfirmationRepository.AllWithRows().OrderByDescending(a=>a.ConfirmedOnUtc);
                foreach (var orderConfirmation in history)
                {
                    FillOrderConfirmationWithItems(orderConfirmation);
                }

                return history.ToList();
            }
            catch (Exception ex)
            {
                logger.LogError("Error retrieving order history from db", ex);
                return new List<OrderConfirmation>();
            }
        }

        /// <summary>
        /// Loads one order with its rows and items; a missing order or any other failure is logged
        /// and gives null.
        /// </summary>
        public Order Get (int orderId)
        {
            try
            {
                var order = orderRepository.Get(orderId);
                order.Rows = orderRowRepository.All().Where(r => r.OrderId == order.Id).OrderByDescending(a=>a.Id).ToList<IBaseRow>();
                FillOrderWithItems(order);

                return order;
            }
            catch (Exception ex)
            {
                logger.LogError($"Error retrieving order '{orderId}'", ex);
                return null;
            }
        }

        /// <summary>
        /// Matches by the id of the row's attached Item, so rows must have their items filled
        /// first, as Get and GetAllActiveOrders do.
        /// </summary>
        public bool ContainsItem(Order order, Item item)
        {
            foreach (var row in order.Rows)
            {
                if (row.Item.Id == item.Id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when the repository reports at least one changed record.
        /// </summary>
        public bool UpdateOrder(Order order)
        {
            var rowsUpdated = orderRepository.Update(order);
            logger.LogInformation($"Updated order for with internal id '{order.Id}' and delivery date '{order.RequestedDelivery}'");
            return rowsUpdated != 0;
        }

        /// <summary>
        /// Field-by-field copy, id included; the Item reference is shared, not duplicated.
        /// </summary>
        public OrderRow CreateCopy(OrderRow toCopy)
        {
            var copy = new OrderRow();
            copy.Created = toCopy.Created;
            copy.Id = toCopy.Id;
            copy.Item = toCopy.Item;
            copy.ItemId = toCopy.ItemId;
            copy.OrderId = toCopy.OrderId;
            copy.Quantity = toCopy.Quantity;
            copy.SupplierId = toCopy.SupplierId;
            copy.Updated = toCopy.Updated;
            return copy;
        }

        /// <summary>
        /// Builds an unsaved row for the item with no order id set; it gets one when passed to
        /// AddOrderRowToOrder.
        /// </summary>
        public OrderRow CreateEmptyRow(Item item, int quantity = 1)
        {
            var row = new OrderRow();
            row.Item = item;
            row.ItemId = item.Id;
            row.Quantity = quantity;
            return row;
        }

        /// <summary>
        /// Returns the first row whose attached item has the same id, or null; like ContainsItem it
        /// needs Item filled on every row.
        /// </summary>
        public OrderRow GetByItem(Order order, Item item)
        {
            foreach (var row in order.Rows)
            {
                if (row.Item.Id == item.Id)
                {
                    return (OrderRow)row;
                }
            }

            return null;
        }

        /// <summary>
        /// Inserts the row to the order and, if requested, stores it in the database
        /// </summary>
        public void AddOrderRowToOrder(Order order, OrderRow row, bool shouldSaveToDB)
        {
            // The row always takes the target order's id, even if it came from elsewhere.
            row.OrderId = order.Id;
            if (!row.IsUpdatingQty)
            {
                // New rows go to the front, matching the newest-first order used when rows are
                // loaded.
                order.Rows.Insert(0, row);
            }
            else
            {
                // we are updating quantity - find the row and set the new quantity
                foreach (var existingRow in order.Rows)
                {
                    // Only the first row with a matching item id gets the new quantity; when none
                    // matches, the in-memory list stays unchanged.
                    if (existingRow.Item.Id == row.Item.Id)
                    {
                        existingRow.Quantity = row.Quantity;
                        break;
                    }
                }
            }

            if (shouldSaveToDB)
            {
                // The row passed in is saved, not the existing row whose quantity was just changed
                // in memory.
                SaveOrderRow(row);
            }
        }

        /// <summary>
        /// Deletes one row, then reloads the order's rows from storage and reattaches items, so the
        /// returned order matches the database; any failure gives null.
        /// </summary>
        public Order DeleteRowFromOrder(Order order, OrderRow row)
        {
            try
            {
                orderRowRepository.Delete(row);
            
                order.Rows = orderRowRepository.All().Where(l => l.OrderId == order.Id).OrderByDescending(a=>a.Id).ToList<IBaseRow>();
                FillOrderWithItems(order);
    
                logger.LogInformation($"Order row with id '{row.Id}', item '{row.ItemId}' and quantity '{row.Quantity}' was deleted from order with id '{order.Id}'");
                return order;
            }
            catch (Exception ex)
            {
                logger.LogError($"Error deleting order row '{row.Id}'", ex);
                return null;
            }
        }

        /// <summary>
        /// Empties rows before order headers, then clears all stored confirmations with their rows.
        /// </summary>
        public void DeleteAll()
        {
            orderRowRepository.DeleteAll();
            orderRepository.DeleteAll();
            orderConfirmationRepository.DeleteAllWithRows();
        }
    }
}
