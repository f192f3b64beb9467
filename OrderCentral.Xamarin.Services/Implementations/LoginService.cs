/*
 * Signs the store in against the ordering server and stores the returned customer name and store
 * id, together with the given customer id and shared key, in settings, and wipes local data in six
 * services. A reply that lacks the store id or the customer name changes nothing and returns a false
 * value. A transport error returns its message, and an exception is logged and returns a false value.
 */
using System;
using System.Threading.Tasks;
using OrderCentral.Xamarin.Common.Diagnostics;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.DataAccess.Abstractions;
using OrderCentral.Xamarin.DataAccess.Implementations;
using OrderCentral.Xamarin.DataAccess.Requests;
using OrderCentral.Xamarin.Services.Abstractions;

namespace OrderCentral.Xamarin.Services.Implementations
{
	public class LoginService : ILoginService
	{
		private readonly IOrderCentralApiProxy orderCentralApiProxy;
		private readonly ISettingsService settingsService;
		private readonly IItemService _itemService;
		private readonly IInventoryService _inventoryService;
		private readonly IOrderService _orderService;
		private readonly ILabelService _labelService;
		private readonly IItemImageService _imageService;
		private readonly IOrderTemplateService _orderTemplateService;
		private readonly ILogger logger = LogManager.ForContext<LoginService>();

		public LoginService(
			ISettingsService settingsService,
			IRestRepository restRepository,
			IItemService itemService,
			ILabelService labelService,
			IInventoryService inventoryService,
			IOrderService orderService,
			IItemImageService imageService,
			IOrderTemplateService orderTemplateService)
		{
			this.orderCentralApiProxy = new OrderCentralApiProxy(restRepository, settingsService.ServerAddress);
			this.settingsService = settingsService;
			_inventoryService = inventoryService;
			_itemService = itemService;
			_orderService = orderService;
			_labelService = labelService;
			_imageService = imageService;
			_orderTemplateService = orderTemplateService;
		}

		public async Task<ServiceResult<bool>> Login(string customerId, string sharedKey)
		{
			// Refreshes the address set at construction so a server address changed in settings is
			// used for this login.
			orderCentralApiProxy.UpdateServerAddress(settingsService.ServerAddress);
			try
			{
				var loginRequest = new LoginRequest
				{
					SharedKey = sharedKey,
					CustomerId = customerId,
				};

				var result = await orderCentralApiProxy.Login(loginRequest);
				// Only the transport error is checked; Result is then read without its own error
				// check.
				if (result.HasError)
				{
					return new ServiceResult<bool>(result.ErrorMessage);
				}

				// A reply lacking store id or customer name is a failed login: the stored
				// credentials and the local data stay as they are.
				if (string.IsNullOrEmpty(result.Result.StoreId) || string.IsNullOrEmpty(result.Result.CustomerName))
				{
					return new ServiceResult<bool>(false);
				}

				settingsService.CustomerName = result.Result.CustomerName;
				settingsService.CustomerId = customerId;
				settingsService.StoreId = result.Result.StoreId;
				settingsService.SharedKey = sharedKey;

				_itemService.DeleteAll();
				_labelService.DeleteAll();
				_inventoryService.DeleteAll();
				_orderService.DeleteAll();
				_imageService.DeleteAll();
				_orderTemplateService.ClearAllLocalData();

				return new ServiceResult<bool>(true);
			}
			catch (Exception ex)
			{
				logger.LogError("Error during login", ex);
				// Built from the value false rather than from an error message, unlike the
				// HasError branch, so callers must check the value as well as any error.
				return new ServiceResult<bool>(false);
			}
		}
	}
}
