/*
 * Extends the int-keyed repository for delivery messages. It adds operations that get, insert,
 * update, delete and upsert a message together with its deliveries, list all of them with
 * deliveries, and clear them all.
 */
using System.Collections.Generic;
using OrderCentral.Xamarin.Domain.Models.DeliveryMessage;

namespace OrderCentral.Xamarin.DataAccess.Abstractions
{
    public interface IDeliveryMessageRepository : IRepository<DeliveryMessage, int>
    {
        DeliveryMessage GetWithDeliveries(int deliveryMessageId);
        int InsertWithDeliveries(DeliveryMessage deliveryMessage);
        IList<DeliveryMessage> AllWithDeliveries();
        int DeleteWithDeliveries(DeliveryMessage deliveryMessage);
        int UpdateWithDeliveries(DeliveryMessage deliveryMessage);
        void DeleteAllWithDeliveries();
        RepositoryResult<DeliveryMessage> UpsertWithDeliveries(DeliveryMessage deliveryMessage);
    }
}
