/*
 * Stores delivery messages in SQLite together with their deliveries and each delivery's load
 * carriers, which live in separate tables linked by DeliveryMessageId and DeliveryId. Reads fill
 * the child lists with one query per message and per delivery, and writes insert, replace or
 * delete the children along with the message. UpsertWithDeliveries merges an incoming message with
 * a stored one that has the same MessageId, choosing by local Id and the Updated date, and calls
 * back into the update and insert methods. Every method holds the base class's DbLock, and because
 * C# locks are reentrant on one thread, those nested calls do not block.
 */
using System.Collections.Generic;
using System.Linq;
using OrderCentral.Xamarin.DataAccess.Abstractions;
using OrderCentral.Xamarin.Domain.Models.DeliveryMessage;

namespace OrderCentral.Xamarin.DataAccess.Implementations
{
    public class DeliveryMessageRepository : Repository<DeliveryMessage, int>, IDeliveryMessageRepository
    {
        public DeliveryMessageRepository(ISqLiteContext context) : base(context)
        {
        }

        /// <summary>
        /// Loads the message by primary key, then adds each delivery whose DeliveryMessageId
        /// matches to the message's existing Deliveries collection and attaches that delivery's
        /// load carriers, found by DeliveryId.
        /// </summary>
        public DeliveryMessage GetWithDeliveries(int deliveryMessageId)
        {
            lock (DbLock)
            {
                var message = Connection.Find<DeliveryMessage>(deliveryMessageId);
                var deliveries =
                    Connection.Table<Delivery>().Where(o => o.DeliveryMessageId == deliveryMessageId).ToList();
                foreach (var delivery in deliveries)
                {
                    message.Deliveries.Add(delivery);
                    var loadCarriers = Connection.Table<DeliveryLoadCarrier>()
                        .Where(i => i.DeliveryId == delivery.DeliveryId)
                        .ToList();
                    delivery.LoadCarriers = loadCarriers;
                }
                return message;
            }
        }

        /// <summary>
        /// Returns the row count from inserting the message itself; deliveries and carriers are
        /// written afterwards and do not change it.
        /// </summary>
        public int InsertWithDeliveries(DeliveryMessage deliveryMessage)
        {
            lock (DbLock)
            {
                var resultInsert = Connection.Insert(deliveryMessage);
                foreach (var delivery in deliveryMessage.Deliveries)
                {
                    // Id is read after the insert, so the deliveries point at whatever key the
                    // message holds once it is stored.
                    delivery.DeliveryMessageId = deliveryMessage.Id;
                    // The true argument runs each InsertAll in one transaction; carriers are
                    // written once per delivery, and deliveries in one batch after the loop.
                    Connection.InsertAll(delivery.LoadCarriers, true);
                }
                Connection.InsertAll(deliveryMessage.Deliveries, true);
                return resultInsert;
            }
        }

        /// <summary>
        /// Replaces the message's children: every stored delivery for this message Id is deleted,
        /// then the deliveries now on the object are written. Returns the rows changed by updating
        /// the message, which the upsert checks for being above zero.
        /// </summary>
        public int UpdateWithDeliveries(DeliveryMessage deliveryMessage)
        {
            lock (DbLock)
            {
                var result = Connection.Update(deliveryMessage);
                var deliveries =
                    Connection.Table<Delivery>().Where(o => o.DeliveryMessageId == deliveryMessage.Id)
                        .ToList();
                foreach (var delivery in deliveries)
                {
                    Connection.Table<DeliveryLoadCarrier>().Delete(i => i.DeliveryId == delivery.DeliveryId);
                    Connection.Delete(delivery);
                }
                foreach (var delivery in deliveryMessage.Deliveries)
                {
                    delivery.DeliveryMessageId = deliveryMessage.Id;
                    // Carriers keyed by the incoming delivery's DeliveryId are cleared before
                    // being reinserted, so the same carriers are not stored twice.
                    Connection.Table<DeliveryLoadCarrier>().Delete(i => i.DeliveryId == delivery.DeliveryId);
                    Connection.InsertAll(delivery.LoadCarriers, true);
                }
                Connection.InsertAll(deliveryMessage.Deliveries, true);
                return result;
            }
        }

        /// <summary>
        /// Decides by MessageId. With no stored match it inserts; with the same local Id it
        /// updates; with a different Id it updates only when the incoming Updated is later, and
        /// otherwise returns the stored message unchanged. A write that affects no rows ends in
        /// UpsertAction.Error.
        /// </summary>
        public RepositoryResult<DeliveryMessage> UpsertWithDeliveries(DeliveryMessage deliveryMessage)
        {
            lock (DbLock)
            {
                var existing =
                    Connection.Table<DeliveryMessage>().Where(a => a.MessageId == deliveryMessage.MessageId)
                        .FirstOrDefault();
                if (existing != null)
                {
                    if (deliveryMessage.Id == existing.Id)
                    {
                        // When id matches existing. Update existing.
                        if (UpdateWithDeliveries(deliveryMessage) > 0) return new RepositoryResult<DeliveryMessage>(deliveryMessage, UpsertAction.Update);
                    }
                    else
                    {
                        if (existing.Updated < deliveryMessage.Updated)
                        {
                            // if id different and API version is newer then overwrite existing with api version.
                            deliveryMessage.Id = existing.Id;
                            // With the stored Id copied in, a stored Id 3 updated at 10:00 and an
                            // incoming Id 7 updated at 11:00 give Id 3, so row 3 is overwritten
                            // with the incoming content and deliveries.
                            if (UpdateWithDeliveries(deliveryMessage) > 0) return new RepositoryResult<DeliveryMessage>(deliveryMessage, UpsertAction.Update);
                        }
                        else
                        {
                            // if id different but API date is older then no action.
                            return new RepositoryResult<DeliveryMessage>(existing, UpsertAction.Update);
                        }
                    }
                }
                else
                {
                    // No message with this MessageId is stored, so deliveries and carriers with
                    // the incoming keys are removed first, and the inserts below start with no
                    // rows under those keys.
                    foreach (var del in deliveryMessage.Deliveries)
                    {
                        Connection.Table<DeliveryLoadCarrier>().Delete(c => c.DeliveryId == del.DeliveryId);
                        Connection.Delete(del);
                    }
                    if (InsertWithDeliveries(deliveryMessage) > 0) return new RepositoryResult<DeliveryMessage>(deliveryMessage, UpsertAction.Insert);
                }
            }
            return new RepositoryResult<DeliveryMessage>(deliveryMessage, UpsertAction.Error);
        }

        /// <summary>
        /// Returns every stored message with its Deliveries list replaced by a fresh query and each
        /// delivery's LoadCarriers filled, at the cost of one query per message and one per
        /// delivery.
        /// </summary>
        public IList<DeliveryMessage> AllWithDeliveries()
        {
            lock (DbLock)
            {
                var list = Connection.Table<DeliveryMessage>().ToList();
                foreach (var deliveryMessage in list)
                {
                    deliveryMessage.Deliveries = Connection.Table<Delivery>().Where(o => o.DeliveryMessageId == deliveryMessage.Id)
                        .ToList();
                    foreach (var delivery in deliveryMessage.Deliveries)
                    {
                        delivery.LoadCarriers = Connection.Table<DeliveryLoadCarrier>()
                            .Where(i => i.DeliveryId == delivery.DeliveryId)
                            .ToList();
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Finds the stored deliveries by the message's Id and deletes each one with its carriers.
        /// Returns the rows removed for the message row alone.
        /// </summary>
        public int DeleteWithDeliveries(DeliveryMessage deliveryMessage)
        {
            lock (DbLock)
            {
                var deliveries =
                    Connection.Table<Delivery>().Where(o => o.DeliveryMessageId == deliveryMessage.Id).ToList();
                foreach (var delivery in deliveries)
                {
                    delivery.LoadCarriers = Connection
                        .Table<DeliveryLoadCarrier>()
                        .Where(l => l.DeliveryId == delivery.DeliveryId)
                        .ToList();
                    Connection.Delete(delivery);
                    foreach (var loadCarrier in delivery.LoadCarriers)
                    {
                        Connection.Delete(loadCarrier);
                    }
                }
                var result = Connection.Delete(deliveryMessage);
                return result;
            }
        }

        public void DeleteAllWithDeliveries()
        {
            lock (DbLock)
            {
                // Empties all three tables with no filter.
                Connection.DeleteAll<DeliveryLoadCarrier>();
                Connection.DeleteAll<DeliveryMessage>();
                Connection.DeleteAll<Delivery>();
            }
        }
    }
}
