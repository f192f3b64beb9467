/*
 * Stores delivery messages, with their deliveries and load carriers, through a repository and
 * answers queries about them. Incoming push data is deserialized from JSON, mapped onto domain
 * objects marked unread and upserted. Deletion works either by internal id or by the external
 * message id. Most public methods catch exceptions, log them and return a neutral value such as
 * null, an empty list, zero or an error result. The status thresholds below decide which message
 * ids GetMessagesWithOutdatedDeliveries returns for removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OrderCentral.Xamarin.Common.Diagnostics;
using Newtonsoft.Json;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.DataAccess.Abstractions;
using OrderCentral.Xamarin.DataAccess.Dtos;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.DeliveryMessage;
using OrderCentral.Xamarin.Services.Abstractions;

namespace OrderCentral.Xamarin.Services.Implementations
{
    public class DeliveryMessageService : IDeliveryMessageService
    {
        private readonly IDeliveryMessageRepository deliveryMessageRepository;
        private readonly ILogger logger = LogManager.ForContext<DeliveryMessageService>();
        /// <summary>
        /// Status values at or below this one count as outdated one day after the delivery date.
        /// </summary>
        private const int MidnightDeliveryDate = 4;
        /// <summary>
        /// Status values from this one through DayAfterDeliveryEnd count as outdated two days after
        /// the delivery date; statuses above that range are never reported.
        /// </summary>
        private const int DayAfterDeliveryStart  = 5;
        private const int DayAfterDeliveryEnd = 11;

public DeliveryMessageService(IRestRepository restRepository, IDeliveryMessageRepository deliveryMessageRepository)
        {
            this.deliveryMessageRepository = deliveryMessageRepository;
        }

        /// <summary>
        /// Returns null when the repository throws, after logging the requested id.
        /// </summary>
        public DeliveryMessage Get(int deliveryMessageId)
        {
            try
            {
                return this.deliveryMessageRepository.GetWithDeliveries(deliveryMessageId);
            }
            catch (Exception e)
            {
                this.logger.LogError($"Error retrieving delivery message '{deliveryMessageId}'", e);
                return null;
            }
        }

        public IList<DeliveryMessage> GetAllDeliveries()
        {
            try
            {
                // Sorted by message status first, then by the calendar day of the delivery date
                // with the time of day ignored, then by window start within that day.
                return this.deliveryMessageRepository
                    .AllWithDeliveries()
                    .OrderBy(a => a.MessageStatus)
                    .ThenBy(a => a.DeliveryDate.Date)
                    .ThenBy(a => a.DeliveryWindowStart).ToList();
            }
            catch (Exception e)
            {
                this.logger.LogError("Error retrieving all delivery messages", e);
                return new List<DeliveryMessage>();
            }
        }

        public int GetNumberOfUnreadMessages()
        {
            try
            {
                // Counts only messages whose status is Unread; a repository failure is logged and
                // reported as zero.
                return this.deliveryMessageRepository
                    .AllWithDeliveries()
                    .Where(a => a.MessageStatus == MessageStatus.Unread)
                    .Count();
            }
            catch (Exception e)
            {
                this.logger.LogError("Error retrieving the number of unread delivery messages", e);
                return 0;
            }
        }

        public RepositoryResult<DeliveryMessage> UpsertDelivery(DeliveryMessage delivery)
        {
            try
            {
                var result = this.deliveryMessageRepository.UpsertWithDeliveries(delivery);

                // Only the log message depends on the action. An action outside the three known
                // ones throws, and the catch below turns that into an error result like any
                // repository failure.
                switch (result.Action)
                {
                    case UpsertAction.None:
                        break;
                    case UpsertAction.Added:
                        this.logger.LogInformation("Added delivery message '{0}'", delivery.Id);
                        break;
                    case UpsertAction.Updated:
                        this.logger.LogInformation("Updated delivery message '{0}'", delivery.Id);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                return result;
            }
            catch (Exception e)
            {
                this.logger.LogError($"Error saving delivery message '{delivery.Id}'", e);
                return new RepositoryResult<DeliveryMessage>(e.Message);
            }
        }

        public void UpsertDeliveryFromMessage(string data, string messageId, DateTimeOffset updated)
        {
            try
            {
                // Local handling converts dates in the JSON to local time before the DTO is
                // mapped.
                var dto = JsonConvert.DeserializeObject<DeliveryMessageDto>(data, new JsonSerializerSettings() {DateTimeZoneHandling = DateTimeZoneHandling.Local});

                // New messages are always stored as unread. A non-numeric Status in the DTO makes
                // int.Parse throw, which is logged here, and nothing is saved.
                var delivery = MapDtoToDeliveryMessage(dto, MessageStatus.Unread, messageId);

                if (delivery != null)
                {
                    delivery.Updated = updated;
                    UpsertDelivery(delivery);
                }
            }
            catch (Exception e)
            {
                this.logger.LogError($"Error retrieving delivery message from message '{messageId}'", e);
            }
        }

        public bool DeleteDelivery(int deliveryId)
        {

            // Matches on the internal Id, not on MessageId; an unknown id returns false without
            // touching the repository. There is no catch, so repository errors reach the caller.
            var message = this.deliveryMessageRepository.AllWithDeliveries().Where(a => a.Id == deliveryId).FirstOrDefault();

            var removed = 0;

            if (message != null)
            {
                removed = this.deliveryMessageRepository.DeleteWithDeliveries(message);
                this.logger.LogInformation($"Deleted delivery message with internal id '{message.Id}'");
            }

            return removed != 0;
        }

        public void RemoveDeliveryFromDb(string data, string messageId)
        {
            try
            {
                // Resolves the external message id to the stored message, then deletes by its
                // internal Id. An unknown id does nothing, and exceptions, including those from
                // DeleteDelivery, are only logged.
                var message = this.deliveryMessageRepository.AllWithDeliveries().Where(a => a.MessageId == messageId).FirstOrDefault();

                if (message != null)
                {
                    DeleteDelivery(message.Id);
                }
            }
            catch (Exception e)
            {
                this.logger.LogError($"Error deleting delivery message for messageId '{messageId}'", e);

            }

        }

        private DeliveryMessage MapDtoToDeliveryMessage(DeliveryMessageDto dto, MessageStatus status, string messageId)
        {
            // DeliveryDate is marked as local time without shifting its value, Status is parsed
            // from text, and the nested deliveries are mapped by MapDtoToDeliveries.
            return new DeliveryMessage()
            {
                DeliveryDate = DateTime.SpecifyKind(dto.DeliveryDate, DateTimeKind.Local),
                DeliveryWindowEnd = dto.DeliveryWindowEnd,
                DeliveryWindowStart = dto.DeliveryWindowStart,
                EstimatedTimeOfArrival = dto.EstimatedTimeOfArrival,
                Status = int.Parse(dto.Status),
                StatusText = dto.StatusText,
                MessageStatus = status,
                MessageId = messageId,
                Deliveries = MapDtoToDeliveries(dto.Deliveries),
                TransportId = dto.TransportId
            };
        }

        private IList<Delivery> MapDtoToDeliveries(IList<DeliveryDto> deliveriesDto)
        {
            // A null DTO list yields an empty list rather than null.
            var deliveries = new List<Delivery>();

            if (deliveriesDto != null)
            {
                foreach (var deliveryDto in deliveriesDto)
                {
                    var delivery = new Delivery()
                    {
                        DeliveryId = deliveryDto.DeliveryId,
                        LoadCarriers = new List<DeliveryLoadCarrier>(),
                        FreightClass = deliveryDto.FreightClass
                    };

                    foreach(var loadCarrierDto in deliveryDto.LoadCarriers)
                    {
                        // Each carrier copies the DeliveryId of the delivery it belongs to.
                        delivery.LoadCarriers.Add(new DeliveryLoadCarrier()
                        {
                            CarrierId = loadCarrierDto.LoadCarrierId,
                            CarrierType = loadCarrierDto.Type,
                            DeliveryId = delivery.DeliveryId
                        });
                    }

                    deliveries.Add(delivery);
                }
            }

            return deliveries;
        }

        public void ClearAll()
        {
            this.deliveryMessageRepository.DeleteAllWithDeliveries();
        }

        public List<string> GetMessagesWithOutdatedDeliveries()
        {

            var deliveries = deliveryMessageRepository.AllWithDeliveries();

            var deliveriesOlderThanTwoDays = new List<DeliveryMessage>();

            
            foreach (var delivery in deliveries)
            {

                // With today as day 10, a status-3 message dated day 9 gives day 10, which is not
                // after today, so it is listed; one dated day 10 gives day 11 and is kept. Only
                // dates are compared, so the time of day plays no part.
                if (delivery.Status <= MidnightDeliveryDate) //if it's 'Midnight'
                {

                    if (delivery.DeliveryDate.ToLocalTime().Date.AddDays(1) <= DateTime.Now.Date) //and it was from yesterday or older
                    {
                        deliveriesOlderThanTwoDays.Add(delivery);
                    }
                }


                // The two status ranges do not overlap, so each message is added at most once.
                if (delivery.Status >= DayAfterDeliveryStart && delivery.Status <= DayAfterDeliveryEnd) //if it is like 'Day After Aug 21 - Aug 25'
                {

                    // With today as day 10, a status-7 message dated day 9 gives day 11 and is
                    // kept, while one dated day 8 gives day 10 and is listed.
                    if (delivery.DeliveryDate.ToLocalTime().Date.AddDays(2) <= DateTime.Now.Date) //and it is from 2 days ago or older
                    {
                        deliveriesOlderThanTwoDays.Add(delivery);
                    }

                }
            }
            var messagesToRemove = new List<string>();
            foreach(var message in deliveriesOlderThanTwoDays)
            {
                // Several outdated messages may share a MessageId, but each id is returned once;
                // messages with a null or empty id are skipped.
                if(!string.IsNullOrEmpty(message.MessageId) && !messagesToRemove.Contains(message.MessageId))
                {
                    messagesToRemove.Add(message.MessageId);
                }
                
            }
            return messagesToRemove;
        }
    }
}
