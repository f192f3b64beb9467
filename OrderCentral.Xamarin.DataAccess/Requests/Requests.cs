/*
 * The requests posted to the central server; each carries the store and its shared key.
 */
using System;
using System.Collections.Generic;
using OrderCentral.Xamarin.DataAccess.Dtos;

namespace OrderCentral.Xamarin.DataAccess.Requests
{
    /// <summary>
    /// Base of the store-scoped requests. Json.NET writes these inherited properties next to each
    /// derived request's own, so every such body carries the store id and the shared key.
    /// </summary>
    public abstract class StoreRequest
    {
        public string StoreId { get; set; }
        public string SharedKey { get; set; }
    }

    /// <summary>
    /// Not a StoreRequest, so it carries no store id; the LoginResponse returns a StoreId, which
    /// the store-scoped requests below can then use.
    /// </summary>
    public class LoginRequest
    {
        public string CustomerId { get; set; }
        public string SharedKey { get; set; }
    }

    public class GetItemsRequest : StoreRequest
    {
        public int BatchSize { get; set; }
        public string FromItemId { get; set; }
        /// <summary>
        /// As with every DateTime in these requests, an unset value is sent as DateTime.MinValue
        /// rather than left out, because Json.NET writes every public property.
        /// </summary>
        public DateTime LastUpdated { get; set; }
    }

    /// <summary>
    /// Has the same LastUpdated filter as GetItemsRequest but no BatchSize or FromItemId.
    /// </summary>
    public class GetItemsCountRequest : StoreRequest
    {
        public DateTime LastUpdated { get; set; }
    }

    public class GetStoreItemsRequest : StoreRequest
    {
        public int BatchSize { get; set; }
        public string FromItemId { get; set; }
        /// <summary>
        /// This request has two timestamps, while the item and image requests have a single
        /// LastUpdated; both are set by the caller and sent as they are.
        /// </summary>
        public DateTime LastFullSyncUtc { get; set; }
        public DateTime SyncStartedUtc { get; set; }
    }

    public class GetStoreItemsCountRequest : StoreRequest
    {
        /// <summary>
        /// Has a FromItemId but no BatchSize, unlike the paged GetStoreItemsRequest.
        /// </summary>
        public string FromItemId { get; set; }
        public DateTime LastFullSyncUtc { get; set; }
    }

    public class GetItemImagesRequest : StoreRequest
    {
        public int BatchSize { get; set; }
        public string FromItemId { get; set; }
        public DateTime LastUpdated { get; set; }
    }

    public class GetImagesCountRequest : StoreRequest
    {
        public DateTime LastUpdated { get; set; }
    }

    public class GetOrderHistoryRequest : StoreRequest
    {
        /// <summary>
        /// This is a count of days (an int), not a date.
        /// </summary>
        public int ClosedAfterDays { get; set; }
    }

    public class GetInventoryHistoryRequest : StoreRequest
    {
        public int ClosedAfterDays { get; set; }
        public DateTime LastUpdated { get; set; }
    }

    /// <summary>
    /// Has no fields of its own, so its body is only the store id and the shared key.
    /// </summary>
    public class GetModulesRequest : StoreRequest
    {
    }

    public class GetOrderTemplatesRequest : StoreRequest
    {
        public DateTime LastUpdated { get; set; }
    }

    public class CrudOrderTemplatesRequest : StoreRequest
    {
        public List<OrderTemplateDto> Templates { get; set; }
    }

    public class RegisterOrderRequest : StoreRequest
    {
        public OrderDto Order { get; set; }
    }

    public class RegisterInventoryRequest : StoreRequest
    {
        public InventoryDto Inventory { get; set; }
    }

    public class RegisterLabelRequest : StoreRequest
    {
        public LabelOrderDto LabelOrder { get; set; }
    }

    public class StoreClientLogRequest : StoreRequest
    {
        /// <summary>
        /// Sent as a plain number, because the property is an int and not an enum.
        /// </summary>
        public int ClientType { get; set; }
        public string SerialNumber { get; set; }
        public string Data { get; set; }
    }

    public class GetClientSettingsRequest : StoreRequest
    {
        public string CustomerId { get; set; }
    }

    /// <summary>
    /// Not a StoreRequest: it sends a username and password and has no store id or shared key.
    /// </summary>
    public class GetTokenForMessagesApiRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// Not a StoreRequest either: it has a store id and a customer id but no shared key.
    /// </summary>
    public class GetMessagesRequest
    {
        public string StoreId { get; set; }
        public string CustomerId { get; set; }
    }
}
