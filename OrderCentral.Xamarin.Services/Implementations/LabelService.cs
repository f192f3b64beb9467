/*
 * Keeps shelf-label orders and their rows in two local repositories, linked by each row's
 * LabelOrderId, and sends a stored order to the ordering server. Read methods load order headers,
 * attach their rows newest-id-first, and resolve each row's item through the item service, using a
 * placeholder item when none is found. Sending reloads the rows, maps header and rows to transfer
 * objects, and only on a response with no error marks the order Sent and turns the reply into
 * per-row confirmations. Many methods catch exceptions, log them, and return an error result, an
 * empty list or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OrderCentral.Xamarin.Common.Diagnostics;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.DataAccess.Abstractions;
using OrderCentral.Xamarin.DataAccess.Dtos;
using OrderCentral.Xamarin.DataAccess.Implementations;
using OrderCentral.Xamarin.DataAccess.Requests;
using OrderCentral.Xamarin.DataAccess.Responses;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Domain.Models.Label;
using OrderCentral.Xamarin.Domain.Models.Order;
using OrderCentral.Xamarin.Services.Abstractions;
using LabelOrder = OrderCentral.Xamarin.Domain.Models.Label.LabelOrder;
using LabelRow = OrderCentral.Xamarin.Domain.Models.Label.LabelRow;

namespace OrderCentral.Xamarin.Services.Implementations
{
	public class LabelService : ILabelService
	{
		private readonly ILogger logger = LogManager.ForContext<LabelService>();

		private readonly IRepository<LabelOrder, int> labelRepository;
		private readonly IRepository<LabelRow, int> labelRowRepository;
		private readonly ISettingsService settingsService;
		private readonly IItemService itemService;
		private readonly IOrderCentralApiProxy orderCentralApiProxy;

		public LabelService(
			IRestRepository restRepository,
			IRepository<LabelOrder, int> labelRepository,
			IRepository<LabelRow, int> labelRowRepository,
			ISettingsService settingsService,
			IItemService itemService)
		{
			this.labelRepository = labelRepository;
			this.labelRowRepository = labelRowRepository;
			this.settingsService = settingsService;
			this.itemService = itemService;
			// The proxy starts with the address known at construction; SendLabelOrder refreshes it
			// before each call, so later settings changes still reach the server call.
			this.orderCentralApiProxy = new OrderCentralApiProxy(restRepository, settingsService.ServerAddress);
		}

		public async Task<ServiceResult<LabelOrderConfirmation>> SendLabelOrder(int labelOrderId)
		{
			orderCentralApiProxy.UpdateServerAddress(settingsService.ServerAddress);
			logger.LogInformation($"Sending label order with internal id '{labelOrderId}'");
			try
			{
				var labelOrder = labelRepository.Get(labelOrderId);
				// Rows are gathered from the row repository by LabelOrderId and ordered by
				// descending Id, so the newest row comes first and is mapped first.
				labelOrder.Rows = new List<IBaseRow>(labelRowRepository.All().Where(r => r.LabelOrderId == labelOrder.Id).OrderByDescending(a => a.Id));

				var labelOrderDto = MapLabelOrderToDto(labelOrder);
				labelOrderDto.Lines = MapLabelRowsToDto(labelOrder.Rows).ToList();

				var request = new RegisterLabelRequest()
				{
					LabelOrder = labelOrderDto,
					SharedKey = settingsService.SharedKey,
					StoreId = settingsService.StoreId
				};

				var result = await orderCentralApiProxy.RegisterLabelAsync(request);

				// Two failure levels are checked: a transport-level HasError, then the Error flag
				// inside the server's reply. Either one returns before the status change below, so
				// the order stays Unsent and still appears among the active orders.
				if (result.HasError)
				{
					logger.LogInformation($"RegisterLabel returned with error: {result.ErrorMessage}");
					return new ServiceResult<LabelOrderConfirmation>(result.ErrorMessage);
				}

				if (result.Result.Error)
				{
					logger.LogInformation($"RegisterLabel returned with error: {result.Result?.ErrorMessage}");
					return new ServiceResult<LabelOrderConfirmation>(result.Result?.ErrorMessage);
				}

				logger.LogInformation($"Label order with id {labelOrderId} was successfully sent.");

				var labelOrderConfirmation = MapConfirmationResponse(result.Result);

				foreach (var labelConfirmation in labelOrderConfirmation.LabelConfirmations)
				{
					// Unlike FillLabelWithItems, no placeholder is substituted here, so Item holds
					// whatever the item service returns for that id.
					labelConfirmation.Item = itemService.Get(labelConfirmation.ItemId);
				}

				labelOrder.Status = OrderStatus.Sent;
				labelRepository.Update(labelOrder);

				return new ServiceResult<LabelOrderConfirmation>(labelOrderConfirmation);
			}
			catch (Exception ex)
			{
				// Any exception, including one from a missing order or from mapping, becomes an
				// error result carrying the exception message.
				logger.LogError($"Error while sending label order with id '{labelOrderId}'", ex);
				return new ServiceResult<LabelOrderConfirmation>(ex.Message);
			}
		}

		public RepositoryResult<LabelRow> SaveLabelRow(LabelRow row)
		{
			try
			{
				// Upsert reports whether it inserted, updated or did nothing; that result is
				// returned to the caller unchanged.
				var resultAction = labelRowRepository.Upsert(row);
				switch (resultAction.Action)
				{
					case UpsertAction.None:
						break;
					case UpsertAction.Insert:
						logger.LogInformation("Added row '{0}' with quantity '{1}' to label order '{2}'", row.ItemId, row.Quantity, row.LabelOrderId);
						break;
					case UpsertAction.Update:
						logger.LogInformation("Updated row '{0}' with quantity '{1}' in label order '{2}'", row.ItemId, row.Quantity, row.LabelOrderId);
						break;
					default:
						// An unknown action throws here, and the catch below turns it into an
						// error result with the exception message.
						throw new ArgumentOutOfRangeException();
				}

				return resultAction;
			}
			catch (Exception e)
			{
				logger.LogError($"Error saving label row '{row.Id}'", e);
				return new RepositoryResult<LabelRow>(e.Message);
			}
		}

		public RepositoryResult<LabelOrder> CreateLabelOrder(DateTime deliveryDate)
		{
			try
			{
				var localOrder = new LabelOrder()
				{
					Created = DateTime.Now,
					DeliveryDate = deliveryDate,
					CustomerId = settingsService.CustomerId,
					StoreId = settingsService.StoreId,
					Rows = new List<IBaseRow>()
				};

				// Any return value above -1, including 0, counts as success; -1 or lower falls
				// through to the generic failure result.
				var rowsAffected = labelRepository.Insert(localOrder);

				if (rowsAffected > -1)
				{
					logger.LogInformation($"Created label order with delivery date '{deliveryDate}'");
					return new RepositoryResult<LabelOrder>(localOrder, UpsertAction.Insert);
				}
			}
			catch (Exception e)
			{
				logger.LogError("Error creating order", e);
			}

			// Reached both after an exception and when the insert reports -1 or lower.
			return new RepositoryResult<LabelOrder>($"Label order with delivery date {deliveryDate} could not be created");
		}

		public IList<LabelOrder> GetAllActiveLabelOrders()
		{
			try
			{
				// Active means Status is Unsent; orders are listed newest Id first.
				var orders = labelRepository.All().Where(i => i.Status == OrderStatus.Unsent)
												   .OrderByDescending(a => a.Id).ToList();

				foreach (LabelOrder labelOrder in orders)
				{
					labelOrder.Rows = new List<IBaseRow>(labelRowRepository.All()
																			.Where(r => r.LabelOrderId == labelOrder.Id)
																			.OrderByDescending(a => a.Id));

					FillLabelWithItems(labelOrder);
				}

				return orders;
			}
			catch (Exception e)
			{
				logger.LogError("Error retrieving active label orders", e);
				return new List<LabelOrder>();
			}
		}

		/// <summary>
		/// Same filter and order as GetAllActiveLabelOrders, but Rows are not loaded, so callers
		/// get headers only.
		/// </summary>
		public IList<LabelOrder> GetAllActiveLabelOrderHeaders()
		{
			try
			{
				return labelRepository.All().Where(l => l.Status == OrderStatus.Unsent).OrderByDescending(a => a.Id).ToList();
			}
			catch (Exception e)
			{
				logger.LogError("Error retrieving active label order headers", e);
				return new List<LabelOrder>();
			}
		}

		/// <summary>
		/// A row whose item the service cannot find gets a NonExistingItem carrying the row's
		/// ItemId, so later code such as AddOrderRowToOrder can still read row.Item.Id.
		/// </summary>
		private void FillLabelWithItems(LabelOrder order)
		{
			foreach (var row in order.Rows)
			{
				var item = itemService.Get(row.ItemId);
				if (item == null)
				{
					item = new NonExistingItem();
					item.Id = row.ItemId;
				}

				row.Item = item;
			}
		}

		public LabelOrder Get(int labelOrderId)
		{
			try
			{
				// A missing id or any repository error is logged and yields null rather than an
				// exception.
				var order = labelRepository.Get(labelOrderId);
				order.Rows = new List<IBaseRow>(labelRowRepository.All().Where(l => l.LabelOrderId == order.Id)
																		.OrderByDescending(a => a.Id));

				FillLabelWithItems(order);

				return order;
			}
			catch (Exception e)
			{
				logger.LogError($"Error retrieving label order '{labelOrderId}'", e);
				return null;
			}
		}

		/// <summary>
		/// A new row goes to index 0 to match the newest-first order of Rows. When IsUpdatingQty is
		/// set, Price and Quantity are copied onto the first existing row with the same item Id,
		/// and nothing changes if none matches. That branch reads Item on both rows, so they must
		/// already be filled. Saving persists the passed row, not the matched one.
		/// </summary>
		public void AddOrderRowToOrder(LabelOrder order, LabelRow row, bool shouldSaveToDB)
		{
			row.LabelOrderId = order.Id;

			if (!row.IsUpdatingQty)
			{
				order.Rows.Insert(0, row);
			}
			else
			{
				foreach (var orderRow in order.Rows)
				{
					if (orderRow.Item.Id == row.Item.Id)
					{
						((LabelRow)orderRow).Price = row.Price;
						orderRow.Quantity = row.Quantity;
						break;
					}
				}
			}

			if (shouldSaveToDB)
			{
				SaveLabelRow(row);
			}
		}

		public bool UpdateLabelOrder(LabelOrder order)
		{
			// Returns true when the repository reports a nonzero count; exceptions are not caught
			// here.
			var rowsAffected = labelRepository.Update(order);
			logger.LogInformation($"Updated label order for with internal id '{order.Id}'");
			return rowsAffected != 0;
		}

		public LabelOrder DeleteRowFromOrder(LabelOrder order, LabelRow row)
		{
			try
			{
				labelRowRepository.Delete(row);

				// Rows are reloaded from the repository after the delete rather than removed from
				// the in-memory list, and their items are filled again.
				order.Rows = new List<IBaseRow>(labelRowRepository.All()
																		.Where(l => l.LabelOrderId == order.Id)
																		.OrderByDescending(a => a.Id));

				FillLabelWithItems(order);

				logger.LogInformation($"Label order row with id '{row.Id}', item '{row.ItemId}' and quantity '{row.Quantity}' was deleted from order with id '{order.Id}'");
				return order;
			}
			catch (Exception e)
			{
				logger.LogError($"Error deleting label row '{row.Id}'", e);
				return null;
			}
		}

		public IList<LabelOrder> GetAllSent()
		{
			try
			{
				// Unlike the active lists, sent orders are not sorted.
				var orders = labelRepository.All().Where(l => l.Status == OrderStatus.Sent).ToList();
				foreach (var labelOrder in orders)
				{
					labelOrder.Rows = new List<IBaseRow>(labelRowRepository.All().Where(r => r.LabelOrderId == labelOrder.Id).OrderByDescending(a => a.Id));

					FillLabelWithItems(labelOrder);
				}

				return orders;
			}
			catch (Exception e)
			{
				logger.LogError("Error fetching all sent label orders row ", e);
				return new List<LabelOrder>();
			}
		}

		public void DeleteAll()
		{
			labelRepository.DeleteAll();
			labelRowRepository.DeleteAll();
		}

		/// <summary>
		/// Each row is cast to LabelRow; a missing price is sent as 0. LineType and ItemScanType
		/// are fixed for every line.
		/// </summary>
		private IList<LabelLineDto> MapLabelRowsToDto(IList<IBaseRow> rows)
		{
			var labelRowDtos = new List<LabelLineDto>();
			foreach (var row in rows)
			{
				var labelRowDto = new LabelLineDto()
				{
					ItemId = row.ItemId,
					LineType = 0,
					ItemScanType = 1
				};

				if (((LabelRow)row).Price.HasValue)
				{
					labelRowDto.PriceOrFactor = ((LabelRow)row).Price.Value;
				}
				else
				{
					labelRowDto.PriceOrFactor = 0;
				}

				labelRowDtos.Add(labelRowDto);
			}

			return labelRowDtos;
		}

		/// <summary>
		/// Only header fields are set here; the caller assigns Lines afterwards.
		/// </summary>
		private LabelOrderDto MapLabelOrderToDto(LabelOrder labelOrder)
		{
			return new LabelOrderDto()
			{
				ClientCreated = labelOrder.Created.DateTime,
				ClientType = (int)settingsService.Os.ConvertFromString(),
				SerialNumber = settingsService.ClientId,
				StoreId = settingsService.StoreId
			};
		}

		/// <summary>
		/// Message uses ErrorMessage when present, otherwise ResponseSummary, and Status is Fatal
		/// exactly when Error is set. When Lines is null, no row confirmations are added.
		/// </summary>
		private LabelOrderConfirmation MapConfirmationResponse(RegisterLabelResponse response)
		{
			var labelOrderConfirmation = new LabelOrderConfirmation()
			{
				Error = response.Error,
				Message = response.ErrorMessage ?? response.ResponseSummary,
				Status = response.Error ? ConfirmationStatus.Fatal : ConfirmationStatus.Ok,
			};

			if (response.Lines != null)
			{
				foreach (var line in response.Lines)
				{
					var labelRowConfirmation = new LabelRowConfirmation()
					{
						ItemId = line.ItemId,
						Status = line.Status.ConvertFrom(),
						Message = line.StatusDescription,
						RowNumber = line.RowNo,
						Quantity = line.Quantity
					};

					labelOrderConfirmation.LabelConfirmations.Add(labelRowConfirmation);
				}
			}

			return labelOrderConfirmation;
		}

		/// <summary>
		/// Only rows currently held in order.Rows are deleted before the header; if Rows is null,
		/// only the header is removed, so load the order through Get first to delete its rows too.
		/// </summary>
		public void DeleteLabelOrder(LabelOrder order)
		{
			if (order.Rows != null)
			{
				foreach (var row in order.Rows)
				{
					labelRowRepository.Delete(row as LabelRow);
				}
			}

			labelRepository.Delete(order);
		}
	}
}
