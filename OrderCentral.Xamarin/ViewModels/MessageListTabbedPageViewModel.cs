/*
 * Builds the message list for whichever tab asks for it and broadcasts it through MessagingCenter.
 * While the page is visible it listens for a tab type reply, "SetGenericTabPageVMTypeSetDone", and
 * for a plain "UpdateMessageView" refresh. Either one runs SetupList, which reads messages from
 * the message service, turns each into a MessageListItem and sends them as "MessageSet" tagged
 * with the tab type. MessageTemplatePageViewModel instances keep only the set whose tab type
 * matches their own.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Message;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Tools;
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    class MessageListTabbedPageViewModel : ViewModelBase
    {
        int _VisibleTabType;
        IMessageService _messageService;
        public MessageListTabbedPageViewModel(IMessageService messageService)
        {
            _messageService = messageService;
        }
        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            UnsubscribeMessages();
            // The tab type is reset to the default until a tab reports its own. Type 1 selects all
            // messages; any other value selects the other messages.
            _VisibleTabType = 0;

            // The null source filter accepts replies from any sender. The received type is stored
            // before SetupList runs, so the list and its tag match the tab that replied.
            MessagingCenter.Subscribe<object, int>(this, "SetGenericTabPageVMTypeSetDone", (sender, type) => {
                _VisibleTabType = type;
                SetupList();
            }, null);

            MessagingCenter.Subscribe<object>(this, "UpdateMessageView", (a) => {
                SetupList();
            }, null);

        }

        void SetupList()
        {
            IList<Message> messages;
            if (_VisibleTabType == ConstantDefinitions.TabTypeAllMessages)
            {
                messages = _messageService.GetAllMessages();
            }
            else
            {
                messages = _messageService.GetOtherMessages();
            }

            var messageListItems = new ObservableCollection<MessageListItem>();
            var ci = CultureInfo.CurrentCulture;
            foreach (var item in messages)
            {
                // Unread messages get a bold font and read ones a normal font. The date is the
                // message's availability time, converted to local time, cut to the day and
                // formatted yyyy-MM-dd with the current culture.
                messageListItems.Add(new MessageListItem()
                {
                    MessageId = item.Id,
                    Title = item.Title,
                    Text = item.Text,
                    Status = item.Status == MessageStatus.Unread ? FontAttributes.Bold : FontAttributes.None,
                    SubType = SubTypeFromType(item.Type, item.SubType),
                    Date = item.AvailableFromUtc.LocalDateTime.Date.ToString("yyyy-MM-dd", ci)
                });
            }

            var container = new MessageListTitleContainer
            {
                Items = messageListItems,
                TabType = _VisibleTabType
            };

            MessagingCenter.Send<object, MessageListTitleContainer>(this, "MessageSet", container);

        }

        /// <summary>
        /// TMS documents use the TMS icon table, while plain messages and every other type use the
        /// Hdb table. Both tables map each subtype to the same glyph, and an unknown subtype gets
        /// the same glyph as Marketing.
        /// </summary>
        private string SubTypeFromType(MessageType type, MessageSubType subType)
        {
            switch (type)
            {
                case MessageType.TMSDocument:
                    return TMSSubTypeIconFromInt(subType);
                case MessageType.Message:
                    return HdbSubTypeIconFromInt(subType);
                default:
                    return HdbSubTypeIconFromInt(subType);
            }
        }

        private string HdbSubTypeIconFromInt(MessageSubType subType)
        {
            switch (subType)
            {
                case MessageSubType.Other:
                    return "\uF129";
                case MessageSubType.Marketing:
                    return "\uF0F3";
                case MessageSubType.Customer:
                    return "\uF0C2";
                case MessageSubType.Supplier:
                    return "\uF071";
                default:
                    return "\uF0F3";
            }
        }
        private string TMSSubTypeIconFromInt(MessageSubType subType)
        {
            switch (subType)
            {
                case MessageSubType.Other:
                    return "\uF129";
                case MessageSubType.Marketing:
                    return "\uF0F3";
                case MessageSubType.Customer:
                    return "\uF0C2";
                case MessageSubType.Supplier:
                    return "\uF071";
                default:
                    return "\uF0F3";
            }
        }


        /// <summary>
        /// This runs at the start of OnPageAppearing as well as on disappearing, so repeated
        /// appearances never stack a second handler for either message.
        /// </summary>
        void UnsubscribeMessages()
        {

            MessagingCenter.Unsubscribe<object, int>(this, "SetGenericTabPageVMTypeSetDone");
            MessagingCenter.Unsubscribe<object>(this, "UpdateMessageView");

        }

        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();
            UnsubscribeMessages();
        }
    }
}
