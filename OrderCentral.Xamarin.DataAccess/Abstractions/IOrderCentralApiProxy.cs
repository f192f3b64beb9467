/*
 * Client-side contract for calls to the central server. It covers item, store-item and image
 * downloads with matching count calls, modules, login and client log upload. It also covers
 * submitting orders, stock counts and labels, order and stock-count history, order templates,
 * client settings and messages. Every member except GetTokenForMessagesApi and UpdateServerAddress
 * returns a Task of ServiceResult wrapping its response. Message calls go to a separate messages
 * API: the caller passes its base URL, and GetMessages also needs the token returned by
 * GetTokenForMessagesApi.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using OrderCentral.Xamarin.DataAccess.Dtos;
using OrderCentral.Xamarin.DataAccess.Requests;
using OrderCentral.Xamarin.DataAccess.Responses;
using OrderCentral.Xamarin.Domain.Models;

namespace OrderCentral.Xamarin.DataAccess.Abstractions
{
    public interface IOrderCentralApiProxy
    {
        #region Item related calls

        /// <summary>
        /// Each download has a count call that takes its own request type.
        /// </summary>
        Task<ServiceResult<List<Item>>> GetItemsAsync(GetItemsRequest request);
        Task<ServiceResult<List<Item>>> GetStoreItemsAsync(GetStoreItemsRequest request);
        Task<ServiceResult<List<ItemImage>>> GetItemImagesAsync(GetItemImagesRequest request);
        Task<ServiceResult<int>> GetItemsCountAsync(GetItemsCountRequest request);
        Task<ServiceResult<int>> GetStoreItemsCountAsync(GetStoreItemsCountRequest request);
        Task<ServiceResult<int>> GetItemImagesCountAsync(GetImagesCountRequest request);

        #endregion

        #region Module related
        Task<ServiceResult<List<Module>>> GetModulesAsync(GetModulesRequest request);

        #endregion

        #region Login related calls

        Task<ServiceResult<LoginResponse>> Login(LoginRequest request);

        #endregion

        #region Client log related

        Task<ServiceResult<bool>> SendClientLogAsync(StoreClientLogRequest request);

        #endregion

        #region Order related calls

        /// <summary>
        /// Submitting an order, a stock count or a label each returns its own Register response
        /// type inside the ServiceResult.
        /// </summary>
        Task<ServiceResult<RegisterOrderResponse>> RegisterOrderAsync(RegisterOrderRequest request);

        #endregion

        #region Inventory related calls

        Task<ServiceResult<RegisterInventoryResponse>> RegisterInventoryAsync(
            RegisterInventoryRequest request);

        #endregion

        #region Label related

        Task<ServiceResult<RegisterLabelResponse>> RegisterLabelAsync(RegisterLabelRequest request);

        #endregion

        #region Order history related calls

        Task<ServiceResult<GetOrderHistoryResponse>> GetOrderHistory(
            GetOrderHistoryRequest request);

        #endregion

        #region Template related calls

        /// <summary>
        /// This region also holds GetInventoryHistory. Creating, updating and deleting templates
        /// all share CrudOrderTemplatesRequest and CrudOrderTemplatesResponse.
        /// </summary>
        Task<ServiceResult<GetOrderTemplatesResponse>> GetOrderTemplates(
            GetOrderTemplatesRequest request);
        Task<ServiceResult<GetInventoryHistoryResponse>> GetInventoryHistory(
            GetInventoryHistoryRequest request);
        Task<ServiceResult<CrudOrderTemplatesResponse>> CreateOrderTemplates(
            CrudOrderTemplatesRequest request);
        Task<ServiceResult<CrudOrderTemplatesResponse>> UpdateOrderTemplates(
            CrudOrderTemplatesRequest request);
        Task<ServiceResult<CrudOrderTemplatesResponse>> DeleteOrderTemplates(
            CrudOrderTemplatesRequest request);

        #endregion

        #region ClientSettings

        Task<ServiceResult<GetClientSettingsResponse>> GetClientSettings(
            GetClientSettingsRequest request);

        #endregion

        #region Messages


        /// <summary>
        ///     Hämta meddelanden för ett visst lager.
        /// </summary>
        /// <param name="request">Request som innehåller lagret som det ska hämtas meddelanden för.</param>
        /// <param name="messageApiUrl">Url till MessagesAPI.</param>
        /// <param name="token">Token som genereras av Bearer till OrderCentralAPI</param>
        /// <returns>Meddelanden som listas som DTO-objekt.</returns>
        Task<ServiceResult<List<MessageDto>>> GetMessages(
            GetMessagesRequest request, string messageApiUrl, string token);

        /// <summary>
        ///     Hämta token för acceskontroll till MessagesAPI.
        ///     Anropa aldrig denna metod i förberedande syfte, metoden kommer
        ///     returnera null om input-variabler inte identifierar ett lager eller inte innehåller
        ///     giltig access token i OrderCentralAPI.
        /// </summary>
        /// <param name="request">Request som innehåller information om anropande lager och access-token.</param>
        /// <param name="messageApiUrl">Bas-URL till MessageAPI.</param>
        /// <returns>Ett token om acceptabel information finns i input, null om inte.</returns>
        Task<string> GetTokenForMessagesApi(GetTokenForMessagesApiRequest request, string messageApiUrl);

        #endregion

        #region Server change

        /// <summary>
        /// The only synchronous member, and it returns no result.
        /// </summary>
        void UpdateServerAddress(string newAddress);

        #endregion
    }
}
