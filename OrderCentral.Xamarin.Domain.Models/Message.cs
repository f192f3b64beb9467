/*
 * Defines read state and the kind and sub-kind of a stored message row. Its int Id is assigned by
 * SQLite on insert, while MessageId holds a separate string identifier.
 */
using System;
using OrderCentral.Xamarin.Domain.Models.Base;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models
{
    /// <summary>
    /// Declared in the outer Models namespace, so DeliveryMessage uses it too.
    /// </summary>
    public enum MessageStatus
    {
        Unread = 0,
        Read = 1,
    }
}

namespace OrderCentral.Xamarin.Domain.Models.Message
{
    public enum MessageType
    {
        TMS = 0,
        HdbCore = 1,
        /// <summary>
        /// The names the services and view models use: TMS messages carry deliveries.
        /// </summary>
        Delivery = TMS,
        TMSDocument = TMS,
        Message = HdbCore,
    }

    public enum MessageSubType
    {
        OtherInfo = 0,
        ItemInfo = 1,
        MaintenanceInfo = 2,
        SaleStop = 3,
        /// <summary>
        /// The names the services and view models use for the same sub-kinds.
        /// </summary>
        Other = OtherInfo,
        Message = OtherInfo,
        Marketing = ItemInfo,
        Customer = MaintenanceInfo,
        Supplier = SaleStop,
    }

    /// <summary>
    /// The class shares its name with its namespace, so outside code may need to write
    /// Message.Message.
    /// </summary>
    public class Message : IBaseEntity<int>
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string MessageId { get; set; }
        public MessageStatus Status { get; set; }
        public MessageType Type { get; set; }
        public MessageSubType SubType { get; set; }
        public string Sender { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Data { get; set; }
        public DateTimeOffset AvailableFromUtc { get; set; }
        public DateTimeOffset Updated { get; set; }
    }
}
