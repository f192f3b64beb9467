/*
 * Backs one tab of the message list: it shows the list sent for its tab type, opens the detail
 * card for a tapped row and marks that message read. On appearing it subscribes to its tab type
 * assignment and answers with "SetGenericTabPageVMTypeSetDone", so MessageListTabbedPageViewModel
 * builds that tab's list and sends it back as "MessageSet". Closing the detail card clears the
 * selection and asks for the same list again, which refreshes the bold unread rows.
 */
using System;
using System.Collections.ObjectModel;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Message;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Tools;
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    class MessageTemplatePageViewModel : ViewModelBase
    {
        int _TabType; //Tallentaa TabType:n    
        IMessageService _messageService;
        MessageListItem _selectedItem;
        bool _isRunning;
        ObservableCollection<MessageListItem> _listItems;
        bool _isLabelNoMessagesVisible = true;

        /// <summary>
        /// The getter always returns null, so the bound list never reads back a selection. The
        /// setter runs ItemSelected only for a row that differs from the stored one. The same row
        /// stays ignored until a null assignment clears it, which happens when the detail card
        /// closes.
        /// </summary>
        public MessageListItem SelectedItem
        {
            get
            {
                return null;
            }
            set
            {
                
                if (value == null)
                {
                    _selectedItem = value;
                    RaisePropertyChanged(() => SelectedItem);
                    return;
                }
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    ItemSelected();
                }
            }
        }
        public bool IsRunning { get => _isRunning; set { _isRunning = value; RaisePropertyChanged(() => IsRunning); } }
        public bool IsLabelNoMessagesVisible { get => _isLabelNoMessagesVisible; set { _isLabelNoMessagesVisible = value; RaisePropertyChanged(() => IsLabelNoMessagesVisible); } }
        /// <summary>
        /// This property has only a setter: true broadcasts ShowProductDetailDialog and false
        /// broadcasts HideProductDetailDialog.
        /// </summary>
        public virtual bool MessageDetailVisible
        {
            set
            {
                if (value)
                {
                    MessagingCenter.Send<object>(this, "ShowProductDetailDialog");
                }
                else
                {
                    MessagingCenter.Send<object>(this, "HideProductDetailDialog");
                }
            }
        }

        public MessageTemplatePageViewModel(IMessageService messageService)
        {
            _messageService = messageService;
        }

        /// <summary>
        /// The detail is shown first. Then a bold (unread) row's message is loaded, set to Read and
        /// saved, though the list row keeps its bold font until the list is rebuilt. The row is
        /// sent last as "MessageRowSelected" for MessageDetailContentPageViewModel to fill the
        /// card.
        /// </summary>
        private void ItemSelected()
        {
            MessageDetailVisible = true;
            if (_selectedItem.Status != FontAttributes.None)
            {
                //Mark as read
                var message = _messageService.Get(_selectedItem.MessageId);
                message.Status = MessageStatus.Read;
                _messageService.UpdateMessage(message);
            }
            MessagingCenter.Send<object, MessageListItem>(this, "MessageRowSelected", _selectedItem);
        }

        public ObservableCollection<MessageListItem> ListItems
        {
            get { return _listItems; }
            set { _listItems = value; RaisePropertyChanged(() => ListItems); }
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            _TabType = 0;

            // The tab type stays 0 until this message arrives. The reply carries the stored value
            // so the tabbed view model builds the list for this tab.
            MessagingCenter.Subscribe<object, int>(this, "SetGenericTabPageVMType", (sender, type) => {
                _TabType = type;
                MessagingCenter.Send<object, int>(this, "SetGenericTabPageVMTypeSetDone", _TabType);
            }, null);

            MessagingCenter.Subscribe<object, MessageListTitleContainer>(this, "MessageSet", (sender, args) =>
            {
                // Every subscribed tab receives each MessageSet, so a list is taken only when its
                // TabType equals this tab's. The no-messages label shows for a null or empty list.
                if (_TabType == args.TabType)
                {
                    ListItems = args.Items;
                    if (ListItems != null && ListItems.Count > 0)
                    {
                        IsLabelNoMessagesVisible = false;
                    }
                    else
                    {
                        IsLabelNoMessagesVisible = true;
                    }
                }


            }, null);

            MessagingCenter.Subscribe<object, bool>(this, "UpdateMessageViewEvent", (sender, args) =>
            {
                IsRunning = args;
            }, null);

            // When the detail card closes, this hides the dialog and clears the selection so the
            // same row can be opened again. It then resends the tab type to rebuild the list with
            // the updated read states.
            MessagingCenter.Subscribe<object>(this, "ItemDetailCardWasClosed", (a) =>
            {
                MessageDetailVisible = false;

                SelectedItem = null;
                MessagingCenter.Send<object, int>(this, "SetGenericTabPageVMTypeSetDone", _TabType);
                MessagingCenter.Send<object>(this, "MessagesFetched");

            }, null);

            
        }

        public override void OnPageDisappearing()
        {
            
           
            base.OnPageDisappearing();
            MessagingCenter.Unsubscribe<object, MessageListTitleContainer>(this, "MessageSet");
            MessagingCenter.Unsubscribe<object>(this, "ItemDetailCardWasClosed");
            MessagingCenter.Unsubscribe<object, int>(this, "SetGenericTabPageVMType");
            MessagingCenter.Unsubscribe<object, bool>(this, "UpdateMessageViewEvent");
        }
    }
}
