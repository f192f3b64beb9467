/*
 * Keeps the local message store in step with a remote message API and answers queries over it.
 * GetMessagesFromServerAsync loads client settings and makes sure a token is cached in settings.
 * It then fetches the store's messages, inserts new ones and overwrites changed ones. After that
 * it deletes local messages the server no longer lists and drops delivery messages that the
 * delivery service reports as outdated. Delivery-type messages are mirrored into the delivery
 * service whenever their data is added, changed or removed, and the _isSyncRunning flag keeps
 * syncs from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OrderCentral.Xamarin.Common.Diagnostics;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.DataAccess.Abstractions;
using OrderCentral.Xamarin.DataAccess.Dtos;
using OrderCentral.Xamarin.DataAccess.Implementations;
using OrderCentral.Xamarin.DataAccess.Requests;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Message;
using OrderCentral.Xamarin.Services.Abstractions;
using Message = OrderCentral.Xamarin.Domain.Models.Message.Message;

namespace OrderCentral.Xamarin.Services.Implementations
{
    public class MessageService : IMessageService
    {
        private readonly IRepository<Message, int> messageRepository;
        private readonly IDeliveryMessageService deliveryMessageService;
        private readonly ISettingsService settingsService;
        private readonly IClientSettingsService clientSettingsService;
        readonly ILogger logger = LogManager.ForContext<MessageService>();
        private readonly IOrderCentralApiProxy _orderCentralApiProxy;
        /// <summary>
        /// Set at the start of a sync and cleared on each of its return paths; while it is set, a
        /// further call to GetMessagesFromServerAsync returns true at once, without fetching and
        /// without waiting for the running sync.
        /// </summary>
        private bool _isSyncRunning;

        public MessageService(IRestRepository restRepository, ISettingsService settingsService,
            IClientSettingsService clientSettingsService, IRepository<Message, int> messageRepository,
            IDeliveryMessageService deliveryMessageService)
        {
            this.messageRepository = messageRepository;
            this.deliveryMessageService = deliveryMessageService;
            // The proxy is bound to the server address known at construction;
            // GetMessagesFromServerAsync points it at the current address setting with
            // UpdateServerAddress before each sync, so a changed address takes effect.
            _orderCentralApiProxy = new OrderCentralApiProxy(restRepository, settingsService.ServerAddress);
            this.settingsService = settingsService;
            this.clientSettingsService = clientSettingsService;
        }

        /// <summary>
        /// Requests a token only when none is cached in settings, and stores it only when the
        /// server returns a non-empty one; on failure the setting stays empty, which callers detect
        /// by reading TokenForMessagesApi afterwards. To force a new token the caller must clear
        /// the setting first.
        /// </summary>
        private async Task GetTokenForMessagesApiFromServerAsync(string username, string password)
        {
            if (string.IsNullOrEmpty(settingsService.TokenForMessagesApi))
            {
                string token = await _orderCentralApiProxy.GetTokenForMessagesApi(new GetTokenForMessagesApiRequest()
                {
                    Username = username,
                    Password = password
                }, clientSettingsService.MessageApiUrl);
                if (!string.IsNullOrEmpty(token))
                {
                    settingsService.TokenForMessagesApi = token;
                }
            }
        }


        /// <summary>
        /// Returns false when the message API URL is missing or malformed, when no token can be
        /// obtained, or when fetching fails even after one token renewal; otherwise it applies the
        /// fetched list and returns true. The store id and shared key double as the token
        /// credentials. After inserts and updates, any local message whose MessageId is absent from
        /// the fetched list is removed, so an empty fetched list clears the whole local store.
        /// </summary>
        public async Task<bool> GetMessagesFromServerAsync(string sharedKey, string customerId, string storeId)
        {
            if (_isSyncRunning)
                return true;

            _isSyncRunning = true;
            // The finally clears the flag also when a step throws, so a later sync runs again.
            try
            {
                _orderCentralApiProxy.UpdateServerAddress(settingsService.ServerAddress);
                // Client settings are loaded from the ids held in settings rather than from the
                // customerId and storeId parameters; they supply the MessageApiUrl that is checked
                // below and used for both API calls.
                await clientSettingsService.LoadClientSettings(sharedKey, settingsService.ClientId,
                    settingsService.StoreId, settingsService.ServerAddress);
                if (!string.IsNullOrEmpty(clientSettingsService.MessageApiUrl))
                {
                    // RelativeOrAbsolute also accepts relative strings, so only strings that fail as
                    // both an absolute and a relative URI are rejected.
                    if (!Uri.IsWellFormedUriString(clientSettingsService.MessageApiUrl, UriKind.RelativeOrAbsolute))
                    {
                        logger.LogError($"Error Message API url '{clientSettingsService.MessageApiUrl}' is invalid");
                        return false;
                    }
                }
                else
                {
                    logger.LogError("Error Message API url is missing");
                    return false;
                }

                await GetTokenForMessagesApiFromServerAsync(storeId, sharedKey);
                if (string.IsNullOrEmpty(settingsService.TokenForMessagesApi))
                {
                    logger.LogError("Error authorizing user to Message API");
                    return false;
                }

                GetMessagesRequest request = new GetMessagesRequest()
                {
                    StoreId = storeId,
                    CustomerId = customerId
                };

                ServiceResult<List<MessageDto>> response = await _orderCentralApiProxy.GetMessages(request,
                    clientSettingsService.MessageApiUrl, settingsService.TokenForMessagesApi);
                if (response.HasError || response.Result == null)
                {
                    // Only an error message containing this exact text leads to one token renewal and
                    // a single retry; any other error message ends the sync with false.
                    if (response.ErrorMessage.Contains("Unauthorized"))
                    {
                        //Invalid token, renew login and retry
                        logger.LogError(
                            $"Error connecting to Message API with message '{response.ErrorMessage}'");
                        // Clearing the cached token is what makes the helper request a fresh one
                        // instead of returning early.
                        settingsService.TokenForMessagesApi = "";
                        await GetTokenForMessagesApiFromServerAsync(storeId, sharedKey);
                        response = await _orderCentralApiProxy.GetMessages(request,
                            clientSettingsService.MessageApiUrl, settingsService.TokenForMessagesApi);
                        if (response.HasError || response.Result == null)
                        {
                            logger.LogError("Error retrieving messages from Message API");
                            return false;
                        }
                    }
                    else
                    {
                        logger.LogError("Error retrieving messages from Message API");
                        return false;
                    }
                }

                //Add any possible missing messages
                UpdateDbWithFetchedMessages(response.Result);

                //Delete any outdated local message
                RemoveMessagesFromDb(messageRepository.All().Where(item =>
                    !response.Result.Any(item2 => item2.MessageId == item.MessageId)).ToList());

                // Runs after the server-driven removals, so it can only affect delivery messages that
                // the server still lists but the delivery service reports as outdated.
                ClearOutdatedDeliveries();

                return true;
            }
            finally
            {
                _isSyncRunning = false;
            }
        }

        /// <summary>
        /// Looks up each MessageId that the delivery service reports as outdated and removes only
        /// local messages of Delivery type; ids with no local message, or whose message has another
        /// type, are skipped.
        /// </summary>
        private void ClearOutdatedDeliveries()
        {
            List<string> outdatedMessageIds = deliveryMessageService.GetMessagesWithOutdatedDeliveries();
            List<Message> messagesToClear = new List<Message>();

            foreach (string messageId in outdatedMessageIds)
            {
                Message messageToClear = messageRepository.All().Where(m => m.MessageId == messageId).FirstOrDefault();
                if ((messageToClear != null) && (messageToClear.Type == MessageType.Delivery))
                {
                    messagesToClear.Add(messageToClear);
                }
            }

            RemoveMessagesFromDb(messagesToClear);
        }

        /// <summary>
        /// Matches fetched messages to local ones by MessageId. New messages are inserted as
        /// Unread. An existing message is rewritten only when the DTO rebuilt from the local row
        /// differs from the fetched one, and the rewrite resets its status to Unread. Because
        /// MapMessageToDto carries no status, a local read status alone never counts as a change.
        /// </summary>
        private void UpdateDbWithFetchedMessages(List<MessageDto> messagesDtoFromResponse)
        {
            foreach (MessageDto messageDto in messagesDtoFromResponse)
            {
                Message messageFromLocal = messageRepository.All()
                    .Where(a => a.MessageId == messageDto.MessageId)
                    .FirstOrDefault();
                if (messageFromLocal == null)
                {
                    InsertMessage(MapDtoToMessage(messageDto, MessageStatus.Unread));
                    // A delivery message with null or empty Data creates no delivery entry; a
                    // missing UpdatedUTC is passed on as the default DateTimeOffset.
                    if ((messageDto.Type == (int)MessageType.Delivery) && !string.IsNullOrEmpty(messageDto.Data))
                        deliveryMessageService.UpsertDeliveryFromMessage(messageDto.Data, messageDto.MessageId,
                            messageDto.UpdatedUTC.GetValueOrDefault());
                }
                else if (!messageDto.Equals(MapMessageToDto(messageFromLocal)))
                {
                    //Update message and status
                    Message message = MapDtoToMessage(messageDto, MessageStatus.Unread);
                    // Keeping the local primary key makes the update overwrite the existing row
                    // instead of adding a new one.
                    message.Id = messageFromLocal.Id;
                    UpdateMessage(message);
                    // The delivery is refreshed only when the Data text actually changed, with
                    // null and empty treated as equal; a change to the title or text alone leaves
                    // the delivery as it is.
                    if (messageDto.Type == (int)MessageType.Delivery)
                        if (!string.Equals(messageDto.Data ?? string.Empty, messageFromLocal.Data ?? string.Empty))
                            deliveryMessageService.UpsertDeliveryFromMessage(
                                messageDto.Data, messageDto.MessageId, messageDto.UpdatedUTC.GetValueOrDefault());
                }
            }
        }

        public Message Get(int messageId)
        {
            try
            {
                return messageRepository.Get(messageId);
            }
            catch (Exception ex)
            {
                // Any repository exception is logged and turned into a null result.
                logger.LogError($"Error retrieving message '{messageId}'", ex);
                return null;
            }
        }

        public IList<Message> GetAllMessages()
        {
            try
            {
                // Lists only plain messages, ordered first by the numeric order of the Status enum
                // and then by AvailableFromUtc day, newest first; messages from the same day are
                // not ordered by time of day.
                return messageRepository.All()
                    .Where(a => a.Type == MessageType.Message)
                    .OrderBy(a => a.Status).ThenByDescending(a => a.AvailableFromUtc.Date).ToList();
            }
            catch (Exception e)
            {
                logger.LogError("Error retrieving all messages", e);
                return new List<Message>();
            }
        }

        public int GetNumberOfUnreadMessages()
        {
            try
            {
                // Counts the unread subset of what GetAllMessages lists, and reports 0 when the
                // repository throws.
                return messageRepository.All()
                    .Where(a => a.Type == MessageType.Message)
                    .Where(a => a.Status == MessageStatus.Unread)
                    .Count();
            }
            catch (Exception e)
            {
                logger.LogError("Error retrieving all messages", e);
                return 0;
            }
        }

        public IList<Message> GetOtherMessages()
        {
            try
            {
                // Narrows the GetAllMessages set to the Message subtype, with the same ordering
                // and the same empty-list fallback.
                return messageRepository.All()
                    .Where(r => r.Type == MessageType.Message && r.SubType == MessageSubType.Message)
                    .OrderBy(a => a.Status).ThenByDescending(a => a.AvailableFromUtc.Date).ToList();
            }
            catch (Exception e)
            {
                logger.LogError("Error retrieving other messages", e);
                return new List<Message>();
            }
        }

        /// <summary>
        /// This method and the insert and update methods below return true when the repository
        /// reports a non-zero count; the id they log is the internal key, not the MessageId.
        /// </summary>
        public bool DeleteMessage(Message message)
        {
            var count = messageRepository.Delete(message);
            logger.LogInformation($"Deleted message with internal id '{message.Id}'");
            return count != 0;
        }

        public bool InsertMessage(Message message)
        {
            var count = messageRepository.Insert(message);
            logger.LogInformation($"Inserted message with internal id '{message.Id}'");
            return count != 0;
        }

        public bool UpdateMessage(Message message)
        {
            var count = messageRepository.Update(message);
            logger.LogInformation($"Updated message with internal id '{message.Id}'");
            return count != 0;
        }

        /// <summary>
        /// Used by the sync's removal step and by ClearOutdatedDeliveries; an empty list deletes
        /// nothing but still runs the final delivery call and log line.
        /// </summary>
        public void RemoveMessagesFromDb(IList<Message> messages)
        {
            foreach (Message m in messages)
            {
                // For a delivery message the linked delivery is removed first, looked up by the
                // message's Data and MessageId.
                if (m.Type == MessageType.Delivery)
                    deliveryMessageService.RemoveDeliveryFromDb(m.Data, m.MessageId);
                DeleteMessage(m);
            }

            deliveryMessageService.GetAllDeliveries();
            logger.LogInformation("Deleted messages from db");
        }

        /// <summary>
        /// The caller supplies the status because the DTO carries none; a missing UpdatedUTC
        /// becomes the default DateTimeOffset.
        /// </summary>
        private Message MapDtoToMessage(MessageDto dto, MessageStatus status)
        {
            return new Message()
            {
                MessageId = dto.MessageId,
                Title = dto.Title,
                Text = dto.Text,
                Type = (MessageType)dto.Type,
                SubType = (MessageSubType)dto.SubType,
                Status = status,
                Sender = dto.Sender,
                Data = dto.Data,
                AvailableFromUtc = dto.AvailableFromUTC,
                Updated = (dto.UpdatedUTC ?? new DateTimeOffset())
            };
        }

        /// <summary>
        /// Serves only to compare a local row with a fetched DTO. A default Updated maps back to
        /// null, matching a fetched DTO that had no UpdatedUTC, and AvailableFromUtc is converted
        /// to local time.
        /// </summary>
        MessageDto MapMessageToDto(Message message)
        {
            return new MessageDto()
            {
                MessageId = message.MessageId,
                Title = message.Title,
                Text = message.Text,
                Type = (int)message.Type,
                SubType = (int)message.SubType,
                Sender = message.Sender,
                Data = message.Data,
                AvailableFromUTC = message.AvailableFromUtc.LocalDateTime,
                UpdatedUTC = ((message.Updated > new DateTimeOffset()) ? (DateTimeOffset?)message.Updated : null)
            };
        }
    }
}
