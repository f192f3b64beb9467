/*
 * Wraps each operation of the central ordering service in a method that builds an absolute
 * endpoint URI from the current server address, posts the typed request through the injected
 * IRestRepository and turns the reply into a ServiceResult. Most methods check the reply in the
 * same order: a caught exception, then a non-Ok ResponseStatus, then any server Messages joined
 * with commas, and only then the payload. Item, image and module payloads are mapped from DTOs to
 * domain models by the private mappers at the end. The message-service calls take their base URL
 * and token per call instead of using the stored server address. The server address is the only
 * mutable state, and every call reads it again, so UpdateServerAddress redirects later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using OrderCentral.Xamarin.Common.Extensions;
using OrderCentral.Xamarin.DataAccess.Abstractions;
using OrderCentral.Xamarin.DataAccess.Dtos;
using OrderCentral.Xamarin.DataAccess.Requests;
using OrderCentral.Xamarin.DataAccess.Responses;
using OrderCentral.Xamarin.Domain.Models;
using Newtonsoft.Json;

namespace OrderCentral.Xamarin.DataAccess.Implementations
{
    /// <summary>
    /// Implements IOrderCentralApiProxy with no caching. Each call costs one round trip through the
    /// rest repository, and failures come back as message-built ServiceResults rather than as
    /// exceptions, apart from the cases noted on each method.
    /// </summary>
    public class OrderCentralApiProxy : IOrderCentralApiProxy
    {
        /// <summary>
        /// Does the HTTP work and the (de)serialization for every call. Most calls pass an empty
        /// string as the token argument; only GetMessages passes a real one.
        /// </summary>
        private readonly IRestRepository restRepository;

        /// <summary>
        /// Not readonly because UpdateServerAddress replaces it. Every endpoint URI is rebuilt from
        /// it on each call, so nothing derived from it is cached.
        /// </summary>
        private string serverAddress;

        /// <summary>
        /// Ends with a slash so that resolving an endpoint name against it appends to the "rest"
        /// segment instead of replacing it.
        /// </summary>
        const string ServicePath = "ordercentral/Services/OrdercentralService.svc/rest/";

        /// <summary>
        /// The endpoint names from here through GetClientSettingsEndPoint, except the three
        /// Messages constants, are relative to ServicePath and resolved by new Uri(base, relative).
        /// </summary>
        const string GetItemCountEndPoint = "GetItemsCount";

        const string GetStoreItemCountEndPoint = "GetStoreItemsCount";

        const string StoreClientLogEndPoint = "StoreClientLog";

        const string GetItemsEndPoint = "GetItems";

        const string GetStoreItemsEndPoint = "GetStoreItems";

        const string GetOrderHistoryEndPoint = "GetOrderHistory";

        const string GetInventoryHistoryEndPoint = "GetInventoryHistory";

        const string GetModulesEndPoint = "GetModules";

        const string GetOrderTemplatesEndPoint = "GetOrderTemplates";

        const string GetImagesEndPoint = "GetImages";

        const string GetImagesCountEndPoint = "GetImagesCount";

        /// <summary>
        /// The Messages constants are resolved against the separate message API URL passed to
        /// GetMessages and GetTokenForMessagesApi, not against ServicePath.
        /// </summary>
        const string MessagesEndPoint = "api/Messages";

        const string MessagesEndPointFiltering = "api/Messages/GetForEtaPlusDaysInFuture";

        const string MessagesAuthEndPoint = "api/Messages/authenticate";
  
        const string LoginEndPoint = "login";

        const string RegisterOrderEndPoint = "RegisterOrder";

        const string RegisterInventoryEndPoint = "RegisterInventory";

        const string RegisterLabelEndPoint = "RegisterLabel";

        const string CreateOrderTemplatesEndPoint = "CreateOrderTemplates";

        const string UpdateOrderTemplatesEndPoint = "UpdateOrderTemplates";

        const string DeleteOrderTemplatesEndPoint = "DeleteOrderTemplates";

        const string GetClientSettingsEndPoint = "GetClientSettings";

        /// <summary>
        /// Keeps both arguments as given without checking them. A null or relative serverAddress
        /// only fails later, when a call builds its Uri.
        /// </summary>
        public OrderCentralApiProxy(IRestRepository restRepository, string serverAddress)
        {
            this.restRepository = restRepository;
            this.serverAddress = serverAddress;
        }

        /// <summary>
        /// Public and static so callers can derive the same base path without an instance. Exactly
        /// one slash joins the address and ServicePath: "A" and "A/" both become "A/" followed by
        /// ServicePath.
        /// </summary>
        public static string CreateServicePath(string serverAddress)
        {
            if (serverAddress.EndsWith("/")) return serverAddress + ServicePath;
            return (serverAddress + "/" + ServicePath);
        }

        public async Task<ServiceResult<List<Item>>> GetItemsAsync(GetItemsRequest request)
        {
            // The absolute Uri constructor throws UriFormatException for an address that is not
            // absolute. It runs before the try, so that exception reaches the caller instead of
            // becoming a failed result.
            var getItemsUri = new Uri(new Uri(CreateServicePath(serverAddress)), GetItemsEndPoint);
            GetItemsResponse response;
            // Only HttpRequestException is turned into a failed result here; any other exception
            // type thrown by PostAsync reaches the caller.
            try
            {
                response = await restRepository.PostAsync<GetItemsResponse, GetItemsRequest>(getItemsUri.ToString(), request, "");
            }
            catch (HttpRequestException ex)
            {
                return new ServiceResult<List<Item>>(ex.Message);
            }
            // A non-Ok status wins over everything else. Its StatusMessage becomes the failure
            // text even if Messages or Items are also present.
            if (response.ResponseStatus != ResponseStatus.Ok) return new ServiceResult<List<Item>>(response.StatusMessage);
            // With an Ok status, any server messages still mean failure. Their Message texts are
            // joined with commas and no spaces, so "A" and "B" become "A,B".
            if (!response.Messages.IsNullOrEmpty())
            {
                return new ServiceResult<List<Item>>(string.Join(",", response.Messages.Select(m => m.Message).ToArray()));
            }
            // A null or empty Items collection gives a successful result with an empty list, never
            // a null list.
            var items = new List<Item>();
            if (!response.Items.IsNullOrEmpty())
            {
                foreach (ItemDto dto in response.Items)
                {
                    items.Add(MapDtoToItem(dto));
                }
            }
            return new ServiceResult<List<Item>>(items);
        }

        /// <summary>
        /// Same flow as GetItemsAsync, against the store-specific endpoint. It decodes into the
        /// same GetItemsResponse type and maps items the same way.
        /// </summary>
        public async Task<ServiceResult<List<Item>>> GetStoreItemsAsync(GetStoreItemsRequest request)
        {
            var getItemsUri = new Uri(new Uri(CreateServicePath(serverAddress)), GetStoreItemsEndPoint);
            GetItemsResponse response;
            try
            {
                response = await restRepository.PostAsync<GetItemsResponse, GetStoreItemsRequest>(getItemsUri.ToString(), request, "");
            }
            catch (HttpRequestException ex)
            {
                return new ServiceResult<List<Item>>(ex.Message);
            }
            if (response.ResponseStatus != ResponseStatus.Ok) return new ServiceResult<List<Item>>(response.StatusMessage);
            if (!response.Messages.IsNullOrEmpty())
            {
                return new ServiceResult<List<Item>>(string.Join(",", response.Messages.Select(m => m.Message).ToArray()));
            }
            var items = new List<Item>();
            if (!response.Items.IsNullOrEmpty())
            {
                foreach (ItemDto dto in response.Items)
                {
                    items.Add(MapDtoToItem(dto));
                }
            }
            return new ServiceResult<List<Item>>(items);
        }

        /// <summary>
        /// Fetches image records and maps each through MapDtoToItemImage. Only HttpRequestException
        /// is caught, and an empty or null Images collection gives an empty list.
        /// </summary>
        public async Task<ServiceResult<List<ItemImage>>> GetItemImagesAsync(GetItemImagesRequest request)
        {
            var getItemImagesUri = new Uri(new Uri(CreateServicePath(serverAddress)), GetImagesEndPoint);

            GetItemImagesResponse response;
            try
            {
                response = await restRepository.PostAsync<GetItemImagesResponse, GetItemImagesRequest>(getItemImagesUri.ToString(), request, "");
            }
            catch (HttpRequestException ex)
            {
                return new ServiceResult<List<ItemImage>>(ex.Message);
            }
            if (response.ResponseStatus != ResponseStatus.Ok) return new ServiceResult<List<ItemImage>>(response.StatusMessage);
            if (!response.Messages.IsNullOrEmpty())
            {
                return new ServiceResult<List<ItemImage>>(string.Join(",", response.Messages.Select(m => m.Message).ToArray()));
            }
            var images = new List<ItemImage>();
            if (!response.Images.IsNullOrEmpty())
            {
                foreach (ItemImageDto dto in response.Images)
                {
                    images.Add(MapDtoToItemImage(dto));
                }
            }
            return new ServiceResult<List<ItemImage>>(images);
        }

        /// <summary>
        /// Returns a count instead of records. Unlike the item fetches, it catches every exception
        /// type, so any failure in PostAsync comes back as a message-only result.
        /// </summary>
        public async Task<ServiceResult<int>> GetItemsCountAsync(GetItemsCountRequest request)
        {
            var getItemsCountUri = new Uri(new Uri(CreateServicePath(serverAddress)), GetItemCountEndPoint);

            GetItemsCountResponse response;
            try
            {
                response = await restRepository.PostAsync<GetItemsCountResponse, GetItemsCountRequest>(getItemsCountUri.ToString(), request, "");
            }
            catch (Exception ex)
            {
                return new ServiceResult<int>(ex.Message);
            }
            if (response.ResponseStatus != ResponseStatus.Ok) return new ServiceResult<int>(response.StatusMessage);
            if (!response.Messages.IsNullOrEmpty())
            {
                return new ServiceResult<int>(string.Join(",", response.Messages.Select(m => m.Message).ToArray()));
            }
            // Here Items on GetItemsCountResponse is the count itself, passed through unchanged;
            // for example, a reply with Items = 250 gives a result holding 250.
            return new ServiceResult<int>(response.Items);
        }

        /// <summary>
        /// Same checks as GetItemsCountAsync, against the store-specific count endpoint.
        /// </summary>
        public async Task<ServiceResult<int>> GetStoreItemsCountAsync(GetStoreItemsCountRequest request)
        {
            var getItemsCountUri = new Uri(new Uri(CreateServicePath(serverAddress)), GetStoreItemCountEndPoint);

            GetItemsCountResponse response;
            try
            {
                response = await restRepository.PostAsync<GetItemsCountResponse, GetStoreItemsCountRequest>(getItemsCountUri.ToString(), request, "");
            }
            catch (Exception ex)
            {
                return new ServiceResult<int>(ex.Message);
            }
            if (response.ResponseStatus != ResponseStatus.Ok) return new ServiceResult<int>(response.StatusMessage);
            if (!response.Messages.IsNullOrEmpty())
            {
                return new ServiceResult<int>(string.Join(",", response.Messages.Select(m => m.Message).ToArray()));
            }
            return new ServiceResult<int>(response.Items);
        }

        /// <summary>
        /// Catches every exception type. The count is read from the Images property of
        /// GetImagesCountResponse.
        /// </summary>
        public async Task<ServiceResult<int>> GetItemImagesCountAsync(GetImagesCountRequest request)
        {
            var getItemImagesCountUri = new Uri(new Uri(CreateServicePath(serverAddress)), GetImagesCountEndPoint);

            GetImagesCountResponse response;
            try
            {
                response = await restRepository.PostAsync<GetImagesCountResponse, GetImagesCountRequest>(getItemImagesCountUri.ToString(), request, "");
            }
            catch (Exception ex)
            {
                return new ServiceResult<int>(ex.Message);
            }
            if (response.ResponseStatus != ResponseStatus.Ok) return new ServiceResult<int>(response.StatusMessage);
            if (!response.Messages.IsNullOrEmpty())
            {
                return new ServiceResult<int>(string.Join(",", response.Messages.Select(m => m.Message).ToArray()));
            }
            return new ServiceResult<int>(response.Images);
        }

        /// <summary>
        /// Maps each module DTO through MapDtoToModule. Only HttpRequestException is caught, and a
        /// null or empty Modules collection gives an empty list.
        /// </summary>
        public async Task<ServiceResult<List<Module>>> GetModulesAsync(GetModulesRequest request)
        {
            var getModulesUri = new Uri(new Uri(CreateServicePath(serverAddress)), GetModulesEndPoint);
            GetModulesResponse response;
            try
            {
                response = await restRepository.PostAsync<GetModulesResponse, GetModulesRequest>(getModulesUri.ToString(), request, "");
            }
            catch (HttpRequestException ex)
            {
                return new ServiceResult<List<Module>>(ex.Message);
            }
            if (response.ResponseStatus != ResponseStatus.Ok) return new ServiceResult<List<Module>>(response.StatusMessage);
            if (!response.Messages.IsNullOrEmpty())
            {
                return new ServiceResult<List<Module>>(string.Join(",", response.Messages.Select(m => m.Message).ToArray()));
            }

            var modules = new List<Module>();
            if (!response.Modules.IsNullOrEmpty())
            {
                foreach (ModuleDto dto in response.Modules)
                {
                    modules.Add(MapDtoToModule(dto));
                }
            }
            return new ServiceResult<List<Module>>(modules);
        }

        /// <summary>
        /// Catches every exception type. On success the whole LoginResponse is returned as the
        /// value, so callers read any login data from it directly.
        /// </summary>
        public async Task<ServiceResult<LoginResponse>> Login(LoginRequest request)
        {
            var loginUri = new Uri(new Uri(CreateServicePath(serverAddress)), LoginEndPoint);
            LoginResponse response;
            try
            {
                // The login request itself carries an empty token argument.
                response = await restRepository.PostAsync<LoginResponse, LoginRequest>(loginUri.ToString(), request, "");
            }
            catch (Exception ex)
            {
                return new ServiceResult<LoginResponse>(ex.Message);
            }
            if (response.ResponseStatus != ResponseStatus.Ok) return new ServiceResult<LoginResponse>(response.StatusMessage);
            if (!response.Messages.IsNullOrEmpty())
            {
                return new ServiceResult<LoginResponse>(string.Join(",", response.Messages.Select(m => m.Message).ToArray()));
            }
            return new ServiceResult<LoginResponse>(response);
        }

        /// <summary>
        /// Catches every exception type. The boolean result only reports success; no data from the
        /// log response is passed back.
        /// </summary>
        public async Task<ServiceResult<bool>> SendClientLogAsync(StoreClientLogRequest request)
        {
            var sendLogUri = new Uri(new Uri(CreateServicePath(serverAddress)), StoreClientLogEndPoint);
            
            StoreClientLogResponse response;
            try
            {
                response = await restRepository.PostAsync<StoreClientLogResponse, StoreClientLogRequest>(sendLogUri.ToString(), request, "");
            }
            catch (Exception ex)
            {
                return new ServiceResult<bool>(ex.Message);
            }
            // This is the only call here that tolerates a null response. A null reply skips both
            // checks and counts as success.
            if (response != null)
            {
                if (response.ResponseStatus != ResponseStatus.Ok) return new ServiceResult<bool>(response.StatusMessage);
                if (!response.Messages.IsNullOrEmpty())
                {
                    return new ServiceResult<bool>(string.Join(",", response.Messages.Select(m => m.Message).ToArray()));
                }
            }
            // Reached when the reply is null, or has an Ok status and no messages.
            return new ServiceResult<bool>(true);
        }

        /// <summary>
        /// Catches every exception type and, on success, returns the whole RegisterOrderResponse
        /// unchanged after the status and message checks.
        /// </summary>
        public async Task<ServiceResult<RegisterOrderResponse>> RegisterOrderAsync(RegisterOrderRequest request)
        {
            var registerOrderUri = new Uri(new Uri(CreateServicePath(serverAddress)), RegisterOrderEndPoint);

            RegisterOrderResponse response;
            try
            {
                response = await restRepository.PostAsync<RegisterOrderResponse, RegisterOrderRequest>(registerOrderUri.ToString(), request, "");
            }
            catch (Exception ex)
            {
                return new ServiceResult<RegisterOrderResponse>(ex.Message);
            }
            if (response.ResponseStatus != ResponseStatus.Ok) return new ServiceResult<RegisterOrderResponse>(response.StatusMessage);
            if (!response.Messages.IsNullOrEmpty())
            {
                return new ServiceResult<RegisterOrderResponse>(string.Join(",", response.Messages.Select(m => m.Message).ToArray()));
            }
            return new ServiceResult<RegisterOrderResponse>(response);
        }

        /// <summary>
        /// Same flow as RegisterOrderAsync for inventory counts, catching every exception type and
        /// returning the whole response.
        /// </summary>
        public async Task<ServiceResult<RegisterInventoryResponse>> RegisterInventoryAsync(RegisterInventoryRequest request)
        {
            var registerInventoryUri = new Uri(new Uri(CreateServicePath(serverAddress)), RegisterInventoryEndPoint);

            RegisterInventoryResponse response;
            try
            {
                response = await restRepository.PostAsync<RegisterInventoryResponse, RegisterInventoryRequest>(registerInventoryUri.ToString(), request, "");
            }
            catch (Exception ex)
            {
                return new ServiceResult<RegisterInventoryResponse>(ex.Message);
            }
            if (response.ResponseStatus != ResponseStatus.Ok) return new ServiceResult<RegisterInventoryResponse>(response.StatusMessage);
            if (!response.Messages.IsNullOrEmpty())
            {
                return new ServiceResult<RegisterInventoryResponse>(string.Join(",", response.Messages.Select(m => m.Message).ToArray()));
            }
            return new ServiceResult<RegisterInventoryResponse>(response);
        }

        /// <summary>
        /// Same flow for labels, against RegisterLabelEndPoint.
        /// </summary>
        public async Task<ServiceResult<RegisterLabelResponse>> RegisterLabelAsync(RegisterLabelRequest request)
        {
            var registerLabelUri = new Uri(new Uri(CreateServicePath(serverAddress)), RegisterLabelEndPoint);

            RegisterLabelResponse response;
            try
            {
                response = await restRepository.PostAsync<RegisterLabelResponse, RegisterLabelRequest>(registerLabelUri.ToString(), request, "");
            }
            catch (Exception ex)
            {
                return new ServiceResult<RegisterLabelResponse>(ex.Message);
            }
            if (response.ResponseStatus != ResponseStatus.Ok) return new ServiceResult<RegisterLabelResponse>(response.StatusMessage);
            if (!response.Messages.IsNullOrEmpty())
            {
                return new ServiceResult<RegisterLabelResponse>(string.Join(",", response.Messages.Select(m => m.Message).ToArray()));
            }
            return new ServiceResult<RegisterLabelResponse>(response);
        }

        /// <summary>
        /// Only HttpRequestException is caught. On success the whole history response is returned
        /// without mapping.
        /// </summary>
        public async Task<ServiceResult<GetOrderHistoryResponse>> GetOrderHistory(GetOrderHistoryRequest request)
        {
            var getOrderHistoryUri = new Uri(new Uri(CreateServicePath(serverAddress)), GetOrderHistoryEndPoint);

            GetOrderHistoryResponse response;
            try
            {
                response = await restRepository.PostAsync<GetOrderHistoryResponse, GetOrderHistoryRequest>(getOrderHistoryUri.ToString(), request, "");
            }
            catch (HttpRequestException ex)
            {
                return new ServiceResult<GetOrderHistoryResponse>(ex.Message);
            }
            if (response.ResponseStatus != ResponseStatus.Ok) return new ServiceResult<GetOrderHistoryResponse>(response.StatusMessage);
            if (!response.Messages.IsNullOrEmpty())
            {
                return new ServiceResult<GetOrderHistoryResponse>(string.Join(",", response.Messages.Select(m => m.Message).ToArray()));
            }
            return new ServiceResult<GetOrderHistoryResponse>(response);
        }

        /// <summary>
        /// Only HttpRequestException is caught. On success the whole inventory history response is
        /// returned without mapping.
        /// </summary>
        public async Task<ServiceResult<GetInventoryHistoryResponse>> GetInventoryHistory(GetInventoryHistoryRequest request)
        {
            var getInventoryHistoryUri = new Uri(new Uri(CreateServicePath(serverAddress)), GetInventoryHistoryEndPoint);

            GetInventoryHistoryResponse response;
            try
            {
                response = await restRepository.PostAsync<GetInventoryHistoryResponse, GetInventoryHistoryRequest>(getInventoryHistoryUri.ToString(), request, "");
            }
            catch (HttpRequestException ex)
            {
                return new ServiceResult<GetInventoryHistoryResponse>(ex.Message);
            }
            if (response.ResponseStatus != ResponseStatus.Ok) return new ServiceResult<GetInventoryHistoryResponse>(response.StatusMessage);
            if (!response.Messages.IsNullOrEmpty())
            {
                return new ServiceResult<GetInventoryHistoryResponse>(string.Join(",", response.Messages.Select(m => m.Message).ToArray()));
            }
            return new ServiceResult<GetInventoryHistoryResponse>(response);
        }

        /// <summary>
        /// Only HttpRequestException is caught, and the whole templates response is returned.
        /// </summary>
        public async Task<ServiceResult<GetOrderTemplatesResponse>> GetOrderTemplates(GetOrderTemplatesRequest request)
        {
            var getOrderTemplatesUri = new Uri(new Uri(CreateServicePath(serverAddress)), GetOrderTemplatesEndPoint);

            GetOrderTemplatesResponse response;
            try
            {
                response = await restRepository.PostAsync<GetOrderTemplatesResponse, GetOrderTemplatesRequest>(getOrderTemplatesUri.ToString(), request, "");
            }
            catch (HttpRequestException ex)
            {
                return new ServiceResult<GetOrderTemplatesResponse>(ex.Message);
            }
            if (response.ResponseStatus != ResponseStatus.Ok) return new ServiceResult<GetOrderTemplatesResponse>(response.StatusMessage);
            if (!response.Messages.IsNullOrEmpty())
            {
                return new ServiceResult<GetOrderTemplatesResponse>(string.Join(",", response.Messages.Select(m => m.Message).ToArray()));
            }
            return new ServiceResult<GetOrderTemplatesResponse>(response);
        }

        /// <summary>
        /// Create, update and delete share CrudOrderTemplatesRequest and CrudOrderTemplatesResponse
        /// and differ only in the endpoint name. All three catch every exception type.
        /// </summary>
        public async Task<ServiceResult<CrudOrderTemplatesResponse>> CreateOrderTemplates(CrudOrderTemplatesRequest request)
        {
            var createOrderTemplatesUri = new Uri(new Uri(CreateServicePath(serverAddress)), CreateOrderTemplatesEndPoint);

            CrudOrderTemplatesResponse response;
            try
            {
                response = await restRepository.PostAsync<CrudOrderTemplatesResponse, CrudOrderTemplatesRequest>(createOrderTemplatesUri.ToString(), request, "");
            }
            catch (Exception ex)
            {
                return new ServiceResult<CrudOrderTemplatesResponse>(ex.Message);
            }
            if (response.ResponseStatus != ResponseStatus.Ok) return new ServiceResult<CrudOrderTemplatesResponse>(response.StatusMessage);
            if (!response.Messages.IsNullOrEmpty())
            {
                return new ServiceResult<CrudOrderTemplatesResponse>(string.Join(",", response.Messages.Select(m => m.Message).ToArray()));
            }
            return new ServiceResult<CrudOrderTemplatesResponse>(response);
        }

        /// <summary>
        /// Same flow as CreateOrderTemplates against UpdateOrderTemplatesEndPoint.
        /// </summary>
        public async Task<ServiceResult<CrudOrderTemplatesResponse>> UpdateOrderTemplates(CrudOrderTemplatesRequest request)
        {
            var updateOrderTemplatesUri = new Uri(new Uri(CreateServicePath(serverAddress)), UpdateOrderTemplatesEndPoint);

            CrudOrderTemplatesResponse response;
            try
            {
                response = await restRepository.PostAsync<CrudOrderTemplatesResponse, CrudOrderTemplatesRequest>(updateOrderTemplatesUri.ToString(), request, "");
            }
            catch (Exception ex)
            {
                return new ServiceResult<CrudOrderTemplatesResponse>(ex.Message);
            }
            if (response.ResponseStatus != ResponseStatus.Ok) return new ServiceResult<CrudOrderTemplatesResponse>(response.StatusMessage);
            if (!response.Messages.IsNullOrEmpty())
            {
                return new ServiceResult<CrudOrderTemplatesResponse>(string.Join(",", response.Messages.Select(m => m.Message).ToArray()));
            }
            return new ServiceResult<CrudOrderTemplatesResponse>(response);
        }

        /// <summary>
        /// Same flow as CreateOrderTemplates against DeleteOrderTemplatesEndPoint.
        /// </summary>
        public async Task<ServiceResult<CrudOrderTemplatesResponse>> DeleteOrderTemplates(CrudOrderTemplatesRequest request)
        {
            var deleteOrderTemplatesUri = new Uri(new Uri(CreateServicePath(serverAddress)), DeleteOrderTemplatesEndPoint);

            CrudOrderTemplatesResponse response;
            try
            {
                response = await restRepository.PostAsync<CrudOrderTemplatesResponse, CrudOrderTemplatesRequest>(deleteOrderTemplatesUri.ToString(), request, "");
            }
            catch (Exception ex)
            {
                return new ServiceResult<CrudOrderTemplatesResponse>(ex.Message);
            }
            if (response.ResponseStatus != ResponseStatus.Ok) return new ServiceResult<CrudOrderTemplatesResponse>(response.StatusMessage);
            if (!response.Messages.IsNullOrEmpty())
            {
                return new ServiceResult<CrudOrderTemplatesResponse>(string.Join(",", response.Messages.Select(m => m.Message).ToArray()));
            }
            return new ServiceResult<CrudOrderTemplatesResponse>(response);
        }

        /// <summary>
        /// Catches every exception type and returns the whole settings response after the status
        /// and message checks.
        /// </summary>
        public async Task<ServiceResult<GetClientSettingsResponse>> GetClientSettings(GetClientSettingsRequest request)
        {
            var getClientSettingsUri = new Uri(new Uri(CreateServicePath(serverAddress)), GetClientSettingsEndPoint);

            GetClientSettingsResponse response;
            try
            {
                response = await restRepository.PostAsync<GetClientSettingsResponse, GetClientSettingsRequest>(getClientSettingsUri.ToString(), request, "");
            }
            catch (Exception ex)
            {
                return new ServiceResult<GetClientSettingsResponse>(ex.Message);
            }
            if (response.ResponseStatus != ResponseStatus.Ok) return new ServiceResult<GetClientSettingsResponse>(response.StatusMessage);
            if (!response.Messages.IsNullOrEmpty())
            {
                return new ServiceResult<GetClientSettingsResponse>(string.Join(",", response.Messages.Select(m => m.Message).ToArray()));
            }
            return new ServiceResult<GetClientSettingsResponse>(response);
        }

        /// <summary>
        /// Uses GET against the message service, with the token passed per call. There is no
        /// ResponseStatus or Messages check, so whatever list the repository returns, including
        /// null, becomes the success value.
        /// </summary>
        public async Task<ServiceResult<List<MessageDto>>> GetMessages(GetMessagesRequest request, string messageApiUrl, string token)
        {
            // The slash is added unconditionally, so the base keeps its last path segment when the
            // relative filtering path is resolved; an address "M" gives "M/" followed by
            // MessagesEndPointFiltering.
            var getMessagesEndpoint = new Uri(new Uri(messageApiUrl + "/"), MessagesEndPointFiltering);

            // Builds the query string by serializing the request to JSON and reading it back as a
            // string dictionary, so keys are the JSON property names and values are escaped while
            // keys are not. For example, A = 1 and B = "x y" give "A=1&B=x%20y". Each property
            // must therefore be a non-null primitive: a null value makes Uri.EscapeDataString
            // throw, and an empty dictionary makes Aggregate throw. Both happen outside the try.
            var query = JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(request))
                .Select(kvp => kvp.Key + "=" + Uri.EscapeDataString(kvp.Value))
                .Aggregate((p1, p2) => p1 + "&" + p2);

            List<MessageDto> response;
            try
            {
                // The query is appended as text after "?", so the escaping above is the only
                // encoding applied to it.
                response = await restRepository.GetAsync<List<MessageDto>>(getMessagesEndpoint.ToString() + "?" + query, token);
            }
            catch (Exception ex)
            {
                return new ServiceResult<List<MessageDto>>(ex.Message);
            }

            return new ServiceResult<List<MessageDto>>(response);
        }

        /// <summary>
        /// Posts the credentials request to the message service's authenticate path and returns the
        /// reply as a plain string, or null when the request fails.
        /// </summary>
        public async Task<string> GetTokenForMessagesApi(GetTokenForMessagesApiRequest request, string messageApiUrl)
        {
            // Builds the base the same way as GetMessages, so both message calls take the same
            // form of messageApiUrl.
            var getMessagesAuthEndpoint = new Uri(new Uri(messageApiUrl + "/"), MessagesAuthEndPoint);
            string response;
            try
            {
                response = await restRepository.PostAsync<string, GetTokenForMessagesApiRequest>(getMessagesAuthEndpoint.ToString(), request, "");
            }
            catch (Exception ex)
            {
                // On any exception no token is returned, so the caller keeps its token empty.
                return null;
            }
            return response;
        }

        /// <summary>
        /// Copies fields one to one except for the cases below. Id comes from the DTO's Gtin, not
        /// from ItemId, and the supplier's name and id are read through dto.Supplier, so each DTO
        /// needs a non-null Supplier.
        /// </summary>
        private Item MapDtoToItem(ItemDto dto)
        {
            // An unset UpdatedOnUtc (DateTime.MinValue) is replaced by the current UTC time at
            // mapping, so such an item looks freshly updated; any other value is kept as is.
            var item = new Item
            {
                Description = dto.Description,
                Id = dto.Gtin,
                Supplier = dto.Supplier.Name,
                SupplierId = dto.Supplier.Id,                
                PackageSize = dto.PackageSize,
                Size = dto.Size,
                PackageSizeUnit = (Domain.Models.ItemPackageSizeUnit)dto.PackageSizeUnit,
                SizeUnit = (Domain.Models.ItemSizeUnit)dto.SizeUnit,
                ItemId = dto.ItemId,
                SizeDescription = dto.SizeDescription,
                UpdatedOnUtc = dto.UpdatedOnUtc == DateTime.MinValue ? DateTime.UtcNow : dto.UpdatedOnUtc,
                DefaultUnit = dto.DefaultUnit,
                DefaultSearchUnit = dto.DefaultSearchUnit,
                ValidTo = dto.ValidTo,
                JalteLixItemId = dto.JalteLixItemId
            };
            return item;
        }

        /// <summary>
        /// Keeps the image data as the Base64 string from the DTO without decoding it. The DTO's
        /// Updated and Deleted values become the model's UpdatedOnUtc and Deleted.
        /// </summary>
        private ItemImage MapDtoToItemImage(ItemImageDto dto)
        {
            var image = new ItemImage
            {
                Id = dto.Id,
                Name = dto.Name,
                Data = dto.Base64Data,
                UpdatedOnUtc = dto.Updated,
                Deleted = dto.Deleted
            };
            return image;
        }

        /// <summary>
        /// Only Id and Active are carried over to the domain Module.
        /// </summary>
        private Module MapDtoToModule(ModuleDto dto)
        {
            var module = new Module
            {
                Id = dto.Id,
                Active = dto.Active
            };
            return module;
        }

        /// <summary>
        /// Later calls build their URIs from the new address. Calls already awaiting keep the URI
        /// they built before the change.
        /// </summary>
        public void UpdateServerAddress(string newAddress)
        {
            this.serverAddress = newAddress;
        }
    }
}
