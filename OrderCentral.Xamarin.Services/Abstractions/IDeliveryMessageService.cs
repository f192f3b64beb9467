/*
 * Declares storage and lookup of delivery messages by delivery id, including creating or removing
 * them from raw message data tagged with a message id, counting unread ones and listing messages
 * whose deliveries are outdated.
 */
using System;
using System.Collections.Generic;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.Domain.Models.DeliveryMessage;

namespace OrderCentral.Xamarin.Services.Abstractions
{
    public interface IDeliveryMessageService
    {
        DeliveryMessage Get(int deliveryId);

        IList<DeliveryMessage> GetAllDeliveries();

        RepositoryResult<DeliveryMessage> UpsertDelivery(DeliveryMessage delivery);

        int GetNumberOfUnreadMessages();

        bool DeleteDelivery(int deliveryId);

        void UpsertDeliveryFromMessage(string data, string messageId, DateTimeOffset updated);

        void RemoveDeliveryFromDb(string data, string messageId);

        void ClearAll();

        List<string> GetMessagesWithOutdatedDeliveries();
    }
}
