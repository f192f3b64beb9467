/*
 * Declares message handling: fetching messages from the server for a shared key, customer and
 * store, plus local lookup, insert, update, delete, bulk removal, listing and counting of unread
 * messages.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using OrderCentral.Xamarin.Domain.Models.Message;

namespace OrderCentral.Xamarin.Services.Abstractions
{
    public interface IMessageService
    {
        Task<bool> GetMessagesFromServerAsync(string sharedKey, string customerId, string storeId);

        Message Get(int messageId);

        bool DeleteMessage(Message message);

		bool InsertMessage(Message message);

        bool UpdateMessage(Message message);

        int GetNumberOfUnreadMessages();

        IList<Message> GetAllMessages();

        IList<Message> GetOtherMessages();

        void RemoveMessagesFromDb(IList<Message> messages);
    }
}
