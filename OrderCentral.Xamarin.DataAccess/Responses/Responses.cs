/*
 * The replies of the central server. Each carries a status, a status message and any messages.
 */
using System;
using System.Collections.Generic;
using OrderCentral.Xamarin.DataAccess.Dtos;

namespace OrderCentral.Xamarin.DataAccess.Responses
{
    public class ResponseMessage
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// Base of every reply. Json.NET fills these properties from the reply body, and a field
    /// missing from the JSON keeps its default, for example a null Messages list.
    /// </summary>
    public class Response
    {
        public ResponseStatus ResponseStatus { get; set; }
        public string StatusMessage { get; set; }
        /// <summary>
        /// This may be null when the reply has no messages, so read it with a null check.
        /// </summary>
        public List<ResponseMessage> Messages { get; set; }
    }

    public class LoginResponse : Response
    {
        public string CustomerName { get; set; }
        public string StoreId { get; set; }
    }

    public class GetItemsResponse : Response
    {
        public List<ItemDto> Items { get; set; }
    }

    public class GetItemsCountResponse : Response
    {
        /// <summary>
        /// Here Items is an int count, while GetItemsResponse has a list with the same name.
        /// </summary>
        public int Items { get; set; }
    }

    public class GetItemImagesResponse : Response
    {
        public List<ItemImageDto> Images { get; set; }
    }

    public class GetImagesCountResponse : Response
    {
        /// <summary>
        /// An int count of images, the counterpart of GetItemsCountResponse.Items.
        /// </summary>
        public int Images { get; set; }
    }

    public class GetModulesResponse : Response
    {
        public List<ModuleDto> Modules { get; set; }
    }

    /// <summary>
    /// Register replies have their own Error flag and ErrorMessage besides the inherited
    /// ResponseStatus and StatusMessage, so an error can be reported in either pair.
    /// </summary>
    public abstract class RegisterResponse : Response
    {
        public bool Error { get; set; }
        public string ErrorMessage { get; set; }
        public string ResponseSummary { get; set; }
        /// <summary>
        /// OrderId is on the base class, so inventory and label replies have it too.
        /// </summary>
        public string OrderId { get; set; }
    }

    public class RegisterOrderResponse : RegisterResponse
    {
        public string Status { get; set; }
        public DateTime ClosedOnUtc { get; set; }
        public DateTime Delivery { get; set; }
        public string TemplateName { get; set; }
        public string Message { get; set; }
        public List<ResponseLine> Lines { get; set; }
    }

    public class RegisterInventoryResponse : RegisterResponse
    {
        public string Name { get; set; }
        public DateTime Registered { get; set; }
        public List<ResponseLine> Lines { get; set; }
    }

    public class RegisterLabelResponse : RegisterResponse
    {
        public List<RegisterLabelResponseLine> Lines { get; set; }
    }

    /// <summary>
    /// Each order in the history uses the same type as the reply to a fresh order send, so code
    /// that reads one can read the other.
    /// </summary>
    public class GetOrderHistoryResponse : Response
    {
        public List<RegisterOrderResponse> Orders { get; set; }
    }

    public class GetInventoryHistoryResponse : Response
    {
        /// <summary>
        /// Like order history, each inventory in the history uses the same type as the reply to a
        /// fresh inventory send.
        /// </summary>
        public List<RegisterInventoryResponse> Inventories { get; set; }
    }

    public class GetOrderTemplatesResponse : Response
    {
        public List<OrderTemplateDto> Templates { get; set; }
    }

    /// <summary>
    /// Has the same shape as GetOrderTemplatesResponse and adds no fields.
    /// </summary>
    public class CrudOrderTemplatesResponse : GetOrderTemplatesResponse
    {
    }

    public class StoreClientLogResponse : Response
    {
    }

    public class GetClientSettingsResponse : Response
    {
        /// <summary>
        /// Settings come as a list of pairs, not as a dictionary, so duplicate keys stay as
        /// separate entries and nothing rejects them.
        /// </summary>
        public List<KeyValuePair<string, string>> AllSettingsAsKeyValuePairs { get; set; }
    }
}
