/*
 * Sends a stock count to the back office, or shows a confirmation that was received earlier, and
 * displays the outcome. InitializeAsync chooses the path from the type of the navigation data. An
 * Inventory starts StartSendingOrder. An InventoryConfirmation fills the fields directly through
 * SetupInventoryConfirmation. After a send, the result handlers set the header, status colour and
 * text lines, mark the count as Sent and store it, and build a grouped list of warning rows and
 * accepted rows. Resend asks first and then sends again, rebuilding an Inventory from the
 * confirmation when none is held. OK returns to the inventory tabs and asks them to show the sent
 * tab.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;

using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.ViewModels.Base;
using OrderCentral.Xamarin.Domain.Models.Inventory;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Order;

namespace OrderCentral.Xamarin.ViewModels
{
    class InventorySendConfirmationPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The count being sent; it stays null when the page opens from a confirmation, until a
        /// resend rebuilds it.
        /// </summary>
        private Inventory _orderToSend;
        /// <summary>
        /// The back-office reply; it is set either by a successful send or from the navigation
        /// data.
        /// </summary>
        private InventoryConfirmation _inventoryConfirmation;
        /// <summary>
        /// Starts true, so the page shows its sending state from construction until a send finishes
        /// or a stored confirmation is shown.
        /// </summary>
        private bool _isSending = true;
        /// <summary>
        /// Read from the application resources at construction, so Application.Current must already
        /// hold a "DarkGray" entry; the ResourceDictionary indexer throws on a missing key.
        /// </summary>
        private Color _buttonColor = (Color)Application.Current.Resources["DarkGray"];
        private string _icon = "\uf058";
        private string _text = Localization.OK;

        private string _deliveryDateText;
        private string _headerText = "";
        private string _sentRowsText = "";
        private bool _isOKEnabled;
        private string _inventoryId = "";
        private string _errorMessage;
        private string _inventoryNameText = "";
        private string _dateSent;
        private Color _statusColor = (Color)Application.Current.Resources["DarkGray"];

        IInventoryService _inventoryService;

        /// <summary>
        /// Both commands are created here, so the bindings see them from the first read.
        /// </summary>
        public InventorySendConfirmationPageViewModel(IInventoryService inventoryService)
        {
            _inventoryService = inventoryService;
            IconizedButtonTapped = new Command(OKTapped);
            ResendInventory = new Command(ResendInventoryClicked);
        }

        #region Properties

        public ICommand IconizedButtonTapped { get; private set; }

        public bool IsSending
        {
            get { return _isSending; }
            set
            {
                _isSending = value;
                this.RaisePropertyChanged(() => IsSending);
            }
        }

        public Color ButtonColor
        {
            get
            {
                return _buttonColor;
            }

            set
            {
                _buttonColor = value;
                this.RaisePropertyChanged(() => ButtonColor);
            }
        }

        public string Icon
        {
            get
            {
                return _icon;
            }

            set
            {
                _icon = value;
                this.RaisePropertyChanged(() => Icon);
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }

            set
            {
                _text = value;
                this.RaisePropertyChanged(() => Text);
            }
        }

        public string DeliveryDateText
        {
            get
            {
                return _deliveryDateText;
            }

            set
            {
                _deliveryDateText = value;
                this.RaisePropertyChanged(() => DeliveryDateText);
            }
        }

        public string HeaderText
        {
            get
            {
                return _headerText;
            }

            set
            {
                _headerText = value;
                this.RaisePropertyChanged(() => HeaderText);
            }
        }

        public string SentRowsText
        {
            get
            {
                return _sentRowsText;
            }

            set
            {
                _sentRowsText = value;
                this.RaisePropertyChanged(() => SentRowsText);
            }
        }

        /// <summary>
        /// Any assignment, true or false, switches ButtonColor to Blue; nothing in this class sets
        /// it back to DarkGray.
        /// </summary>
        public bool IsOKEnabled
        {
            get
            {
                return _isOKEnabled;
            }

            set
            {
                _isOKEnabled = value;
                ButtonColor = (Color)Application.Current.Resources["Blue"];
                this.RaisePropertyChanged(() => IsOKEnabled);
            }
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }

            set
            {
                _errorMessage = value;
                this.RaisePropertyChanged(() => ErrorMessage);
            }
        }

        public string DateSent
        {
            get
            {
                return _dateSent;
            }

            set
            {
                _dateSent = value;
                this.RaisePropertyChanged(() => DateSent);
            }
        }

        public string InventoryId
        {
            get
            {
                return _inventoryId;
            }

            set
            {
                _inventoryId = value;
                this.RaisePropertyChanged(() => InventoryId);
            }
        }

        /// <summary>
        /// The setter adds a localized prefix, so the getter never returns the raw name. Assigning
        /// "Week 12" stores InventoryNameConfirmationTitle + "Week 12". Assigning "" leaves the
        /// prefix alone.
        /// </summary>
        public string InventoryNameText
        {
            get
            {
                return _inventoryNameText;
            }

            set
            {
                _inventoryNameText = Localization.InventoryNameConfirmationTitle + value;
                this.RaisePropertyChanged(() => InventoryNameText);
            }
        }

        public Color StatusColor
        {
            get
            {
                return _statusColor;
            }

            set
            {
                _statusColor = value;
                this.RaisePropertyChanged(() => StatusColor);
            }
        }

        #endregion

        #region Sending to Backend

        /// <summary>
        /// async void, so InitializeAsync and the resend handler continue as soon as the first
        /// await is reached; the page updates later, when the service returns.
        /// </summary>
        private async void StartSendingOrder()
        {
            var confirmation = await _inventoryService.SendInventory(_orderToSend.Id);

            // Cleared before the branch so both the error path and the success path leave the
            // sending state.
            IsSending = false;
            // A null Result counts as a failure even when HasError is false; ErrorMessage is then
            // shown as it is.
            if (confirmation.HasError || confirmation.Result == null)
            {
                SendingCompletedWithError(confirmation.ErrorMessage);
            }
            else
            {
                _inventoryConfirmation = confirmation.Result;
                // Must come after _inventoryConfirmation is assigned, because
                // SendingCompletedNoError reads Error, Registered and Name from it.
                SendingCompletedNoError(_inventoryConfirmation.InventoryId.ToString());
                // With no rows returned, ListItems and IsListVisible keep whatever they held
                // before.
                if (_inventoryConfirmation.Confirmations != null && _inventoryConfirmation.Confirmations.Count > 0)
                {
                    SetupListItems(_inventoryConfirmation.Confirmations);
                }
            }
        }

        #endregion

        #region Error Items
        private ObservableCollection<OrderSendConfirmationGroupViewModel> _listItems;
        public ObservableCollection<OrderSendConfirmationGroupViewModel> ListItems
        {
            get { return _listItems; }
            set
            {
                _listItems = value;
                this.RaisePropertyChanged(() => ListItems);
            }
        }

        private bool _isListVisible;
        public bool IsListVisible
        {
            get { return _isListVisible; }
            set
            {
                _isListVisible = value;
                this.RaisePropertyChanged(() => IsListVisible);
            }
        }

        /// <summary>
        /// Splits the rows into an error list and a success list. The warnings group goes first and
        /// only when it has items. The success group is always added, even when it is empty, so the
        /// list always has at least one header.
        /// </summary>
        private void SetupListItems(IList<InventoryRowConfirmation> rows)
        {
            var groups = new ObservableCollection<OrderSendConfirmationGroupViewModel>();

            var successItems = new ObservableCollection<OrderSendConfirmationListItemViewModel>();
            var errorItems = new ObservableCollection<OrderSendConfirmationListItemViewModel>();

            foreach (var row in rows)
            {
                // Uses the item description when it is non-empty; otherwise the raw ItemId.
                var itemName = (row.Item != null && !string.IsNullOrEmpty(row.Item.Description)) ? row.Item.Description : row.ItemId;
                {
                    if (row.Item != null)
                    {
                        // For a NonExistingItem the item's own Id replaces any description.
                        if (row.Item is NonExistingItem)
                        {
                            itemName = row.Item.Id;
                        }
                    }
                    // Catches a null that came from Item.Id or ItemId and falls back to ItemId.
                    if(itemName is null)
                    {
                        itemName = row.ItemId;
                    } 
                }

                // Error rows show the server message on the second line; accepted rows show the
                // ItemId there instead.
                if (row.Error)
                {
                    // A price of 12.5 is shown as "12.50" in the current culture; a missing price
                    // becomes an empty string.
                    errorItems.Add(new OrderSendConfirmationListItemViewModel()
                    {
                        FirstRow = itemName,
                        SecondRow = row.Message,
                        Quantity = row.Quantity.ToString(),
                        IconColor = Color.Red,
                        Price = row.Price.HasValue ? row.Price.Value.ToString("0.00") : ""
                    });
                }
                else
                {
                    successItems.Add(new OrderSendConfirmationListItemViewModel()
                    {
                        FirstRow = itemName,
                        SecondRow = row.ItemId,
                        Quantity = row.Quantity.ToString(),
                        IconColor = Color.Green,
                        Price = row.Price.HasValue ? row.Price.Value.ToString("0.00") : ""
                    });
                }
            }

            if (errorItems.Count > 0)
            {
                groups.Add(new OrderSendConfirmationGroupViewModel(Localization.Warnings, "", errorItems));
            }

            groups.Add(new OrderSendConfirmationGroupViewModel(Localization.InventorySentSuccesful, "", successItems));

            // The whole collection is replaced rather than changed in place, so the binding
            // re-reads it through the property change.
            ListItems = groups;
            IsListVisible = true;
        }
        #endregion

        #region Resend Inventory

        public ICommand ResendInventory { get; private set; }

        /// <summary>
        /// Does nothing unless the user confirms. With a held count it clears the page and resends.
        /// With only a confirmation it rebuilds the count first. With neither, it does nothing.
        /// </summary>
        private async void ResendInventoryClicked()
        {
            bool retry = await DialogService.ShowConfirmAsync(Localization.OrderSendConfirmationResendOrderMessage, Localization.OrderSendConfirmationResendOrderTitle, Localization.Yes, Localization.No);
            if (retry)
            {
                //send
                if(!(_orderToSend is null))
                {
                    // Only this branch clears the old text lines; the rebuilt-from-confirmation
                    // branch keeps the earlier lines until the send result overwrites them.
                    ClearPage();
                    IsSending = true;
                    StartSendingOrder();
                }
                else if (_orderToSend is null && !(_inventoryConfirmation is null))
                {
                    // The rebuilt count gives StartSendingOrder an Id to send, and it makes
                    // _orderToSend non-null, so later resends take the first branch.
                    _orderToSend = _inventoryService.CreateInventoryFromConfirmation(_inventoryConfirmation);
                    IsSending = true;
                    StartSendingOrder();
                }
            }
        }

        private void ClearPage()
        {
            StatusColor = (Color)Application.Current.Resources["DarkGray"];
            HeaderText = Localization.SendingOrder;
            // A chained assignment passes "" to every setter, but InventoryNameText still ends up
            // holding its localized prefix.
            ErrorMessage = InventoryNameText = DateSent = InventoryId = SentRowsText = DeliveryDateText = "";
        }

        #endregion

        #region Navigation Buttons
        public async void OKTapped()
        {
            // Navigation finishes before the "ShowSentTab" message is sent with this view model as
            // the sender.
            await NavigationService.RemoveModalAsyncAndMakeNewDetail<InventoryRootTabbedPageViewModel>();

            MessagingCenter.Send<Object>(this, "ShowSentTab");
        }
        #endregion

        #region Listene setup
        private void SetupInventoryConfirmation()
        {
            IsSending = false;
            // The delivery date is converted to local time and cut to the date, for example
            // "2024-03-05" with no time part.
            DeliveryDateText = Localization.DeliveryDateText + _inventoryConfirmation.DeliveryDate.ToLocalTime().Date.ToString("yyyy-MM-dd");
            // A null row list is shown as "0" rather than failing.
            string rowText = _inventoryConfirmation.Confirmations != null ? _inventoryConfirmation.Confirmations.Count.ToString() : "0";
            SentRowsText = Localization.OrderedItems + rowText;
            HeaderText = Localization.SendingSucceeded;
            InventoryId = Localization.InventoryId + _inventoryConfirmation.InventoryId.ToString();
            IsOKEnabled = true;
            StatusColor = Color.Green;
            InventoryNameText = _inventoryConfirmation.Name;
            DateSent = Localization.DateSent + _inventoryConfirmation.Registered.ToLocalTime().ToString("yyyy-MM-dd HH:mm");


            if (_inventoryConfirmation.Confirmations != null && _inventoryConfirmation.Confirmations.Count != 0)
            {
                SetupListItems(_inventoryConfirmation.Confirmations);
            }
        }

        /// <summary>
        /// The row count comes from the local count's Rows, not from the confirmation. The header
        /// and colour follow the confirmation's Error flag. A send that returned a result can still
        /// be shown as failed.
        /// </summary>
        private void SendingCompletedNoError(string orderId)
        {
            DeliveryDateText = Localization.InventoryDateSending + 
                _orderToSend.DeliveryDate.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
            SentRowsText = Localization.OrderedItems + _orderToSend.Rows.Count.ToString();
            InventoryId = Localization.InventoryId + orderId;
            IsOKEnabled = true;
            if (!_inventoryConfirmation.Error)
            {
                StatusColor = Color.Green;
                HeaderText = Localization.SendingSucceeded;
            }
            else
            {
                StatusColor = Color.Red;
                HeaderText = Localization.SendingFailed;
            }
            DateSent = Localization.DateSent + _inventoryConfirmation.Registered.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
            InventoryNameText = _inventoryConfirmation.Name;
            // Marked Sent and saved through the service whether or not the confirmation carries
            // Error.
            _orderToSend.Status = OrderStatus.Sent;
            _inventoryService.UpdateInventory(_orderToSend);
        }

        /// <summary>
        /// Leaves the date, id and row lines as they were, and neither changes the count's status
        /// nor saves it.
        /// </summary>
        private void SendingCompletedWithError(string errorDescription)
        {
            StatusColor = Color.Red;
            HeaderText = Localization.SendingFailed;
            ErrorMessage = errorDescription;
            IsOKEnabled = true;
        }
        #endregion

        #region Initialize
        /// <summary>
        /// Checks for an Inventory first, then for an InventoryConfirmation. Any other value,
        /// including null, leaves the page in its initial sending state with an empty header.
        /// </summary>
        public override Task InitializeAsync(object navigationData)
        {
            _orderToSend = navigationData as Inventory;
            if (!(_orderToSend is null))
            {
                HeaderText = Localization.SendingOrder;
                StartSendingOrder();
            }
            else
            {
                _inventoryConfirmation = navigationData as InventoryConfirmation;
                if (!(_inventoryConfirmation is null))
                {
                    SetupInventoryConfirmation();
                }
            }


            // Returns a completed task at once, while any send started above is still running.
            return Task.FromResult(true);
        }
        #endregion
    }
}
