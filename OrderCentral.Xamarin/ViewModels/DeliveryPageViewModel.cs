/*
 * Shows delivery notices as a list, marks a notice read when it is opened, and tells the rest of
 * the UI about selections and the detail card through MessagingCenter. On appearing it subscribes
 * to the card-closed and refresh messages and sends "PullMessages". An "UpdateDeliveryView"
 * message rebuilds the list from the delivery service through FillListItems, which also sets the
 * next-delivery banner from the first entry. Selecting a row shows the detail card. If the notice
 * was unread, it also saves the notice as read, rebuilds the list and sends "MessagesFetched"
 * before broadcasting the selected row.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using OrderCentral.Xamarin.Domain.Models.DeliveryMessage;
using OrderCentral.Xamarin.Interfaces;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    internal class DeliveryPageViewModel : ViewModelBase
    {
        IDeliveryMessageService _deliveryMessageService;

        DeliveryMessageListItem _selectedItem;

        /// <summary>
        /// The getter always returns null, so the bound view never reads back a selection; the
        /// setter does the work. Setting null, as happens when the detail card closes, clears the
        /// stored row and raises a change. A non-null row that differs from the stored one runs
        /// ItemSelected. Selecting the same row again without a null in between does nothing.
        /// </summary>
        public DeliveryMessageListItem SelectedItem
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
                }
                else
                {
                    if (_selectedItem != value)
                    {
                        _selectedItem = value;
                        ItemSelected();
                    }
                }
            }
        }

        string _nextDelivery = "";

        public string NextDelivery
        {
            get
            {
                return _nextDelivery;
            }
            set
            {
                _nextDelivery = value;
                RaisePropertyChanged(() => NextDelivery);
            }
        }

        bool _isNextDeliveryVisible;

        public bool IsNextDeliveryVisible
        {
            get
            {
                return _isNextDeliveryVisible;
            }
            set
            {
                _isNextDeliveryVisible = value;
                RaisePropertyChanged(() => IsNextDeliveryVisible);
            }
        }

        public DeliveryPageViewModel(IDeliveryMessageService deliveryMessageService)
        {
            _deliveryMessageService = deliveryMessageService;
        }

        /// <summary>
        /// Unread rows carry Bold as MessageStatus (see FillListItems), so any value other than
        /// None means the notice is unread. The notice is then loaded, saved as Read, and the list
        /// is rebuilt so the row loses its bold text and blue marker. The detail card is shown
        /// first and the selected row is broadcast last, after any rebuild. At that point
        /// _selectedItem is still the row object from before the rebuild, not one from the new
        /// list.
        /// </summary>
        void ItemSelected()
        {
            DeliveryDetailVisible = true;

            if (_selectedItem.MessageStatus != FontAttributes.None)
            {
                var deliveryToUpdate = _deliveryMessageService.Get(_selectedItem.DeliveryMessageId);
                deliveryToUpdate.MessageStatus = Domain.Models.MessageStatus.Read;
                _deliveryMessageService.UpsertDelivery(deliveryToUpdate);
                FillListItems();
                MessagingCenter.Send<object>(this, "MessagesFetched");
            }

            MessagingCenter.Send<object, DeliveryMessageListItem>(this, "DeliveryRowSelected", _selectedItem);
        }

        /// <summary>
        /// Write-only: it stores nothing and only sends the show or hide dialog message, so every
        /// set sends a message even when the value has not changed.
        /// </summary>
        public virtual bool DeliveryDetailVisible
        {
            set
            {
                if (value == true)
                    MessagingCenter.Send<object>(this, "ShowProductDetailDialog");
                else
                    MessagingCenter.Send<object>(this, "HideProductDetailDialog");
            }
        }

        ObservableCollection<DeliveryMessageListItem> _listItems;

        public ObservableCollection<DeliveryMessageListItem> ListItems
        {
            get
            {
                return _listItems;
            }
            set
            {
                _listItems = value;
                RaisePropertyChanged(() => ListItems);
            }
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();

            // Closing the card hides it and resets SelectedItem to null, which lets the same row
            // be selected again afterwards.
            MessagingCenter.Subscribe<object>(this, "ItemDetailCardWasClosed", (a) =>
            {
                DeliveryDetailVisible = false;
                SelectedItem = null;
            });

            MessagingCenter.Subscribe<object>(this, "UpdateDeliveryView", (a) =>
            {
                FillListItems();
            });

            MessagingCenter.Send<object>(this, "PullMessages");
        }

        /// <summary>
        /// A flag that makes FillListItems return at once if it is entered again before the current
        /// rebuild has finished.
        /// </summary>
        bool _messageUpdateRunning;
        void FillListItems()
        {
            if (_messageUpdateRunning)
            {
                return;
            }
            _messageUpdateRunning = true;

            var deliveryList = _deliveryMessageService.GetAllDeliveries();
            var newItemsList = new ObservableCollection<DeliveryMessageListItem>();

            foreach (var delivery in deliveryList)
            {
                // Unread notices get Bold text and the Blue resource colour as a marker; read ones
                // get None and Transparent. The window and ETA values are rebuilt from their ticks
                // and formatted as 24-hour HH:mm. Status 5 colours the ETA red and any other
                // status colours it green.
                newItemsList.Add(new DeliveryMessageListItem
                {
                    DeliveryMessageId = delivery.Id,
                    TransportId = delivery.TransportId,
                    Status = delivery.Status,
                    StatusText = delivery.StatusText,
                    Deliveries = delivery.Deliveries,
                    MessageStatus = delivery.MessageStatus == Domain.Models.MessageStatus.Unread ? FontAttributes.Bold : FontAttributes.None,
                    DeliveryDate = GetDeliveryDate(delivery.DeliveryDate.LocalDateTime),
                    DeliveryWindowStart = new DateTime(delivery.DeliveryWindowStart.Ticks).ToString("HH:mm"),
                    DeliveryWindowEnd = new DateTime(delivery.DeliveryWindowEnd.Ticks).ToString("HH:mm"),
                    EstimatedTimeOfArrival = new DateTime(delivery.EstimatedTimeOfArrival.Ticks).ToString("HH:mm"),
                    EstimatedTimeOfArrivalColorText = delivery.Status == 5 ? Color.Red : Color.Green,
                    MessageStatusColor = delivery.MessageStatus == Domain.Models.MessageStatus.Unread ? (Color)Application.Current.Resources["Blue"] : Color.Transparent
                });
            }

            ListItems = newItemsList;

            // The first entry in the order the service returns is treated as the next delivery.
            // The banner shows its date label and ETA, e.g. the Today text followed by 14:30, and
            // the banner is hidden when there are no deliveries.
            var nextDelivery = ListItems.FirstOrDefault();
            if (nextDelivery != null)
            {
                NextDelivery = nextDelivery.DeliveryDate + " " + nextDelivery.EstimatedTimeOfArrival;
                IsNextDeliveryVisible = true;
            }
            else
            {
                IsNextDeliveryVisible = false;
            }

            _messageUpdateRunning = false;
        }

        /// <summary>
        /// Compares calendar days, subtracting the delivery's date from today. A difference of 0
        /// gives the Today text and -1, a delivery tomorrow, gives the Tomorrow text. Any other
        /// day, past or further ahead, is shown as yyyy-MM-dd; a delivery two days ahead gives -2
        /// and therefore a formatted date.
        /// </summary>
        string GetDeliveryDate(DateTime deliveryDate)
        {
            double daysDifference = (DateTime.Today.ToLocalTime() - deliveryDate.Date).TotalDays;

            if (daysDifference == 0)
                return Localization.Today;
            else if (daysDifference == -1)
                return Localization.Tomorrow;
            else
                return deliveryDate.ToString("yyyy-MM-dd", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Without these unsubscriptions the handlers would keep firing while the page is hidden.
        /// </summary>
        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();
            MessagingCenter.Unsubscribe<object>(this, "ItemDetailCardWasClosed");
            MessagingCenter.Unsubscribe<object>(this, "SetGenericTabPageVMType");
            MessagingCenter.Unsubscribe<object>(this, "UpdateDeliveryView");
        }
    }
}
