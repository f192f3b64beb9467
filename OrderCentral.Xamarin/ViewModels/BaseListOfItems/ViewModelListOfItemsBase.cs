/*
 * Base view model for pages that list the rows of one order, inventory count or label list and let
 * the user edit a tapped row. Tapping a row stores it in _selectedItem and broadcasts messages
 * that show the detail card. While the page is visible, quantity and price messages fill two
 * pending fields, and these switch the main button between its scan state and its save state.
 * SaveTemporaryQuantity writes the pending values to the row, persists them through the abstract
 * SaveToDataBase and resets. Send asks for confirmation and opens the confirmation page that
 * matches the order's type.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Domain.Models.Label;
using OrderCentral.Xamarin.Domain.Models.Order;
using OrderCentral.Xamarin.Domain.Models.Inventory;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.ViewModels.Base;

namespace OrderCentral.Xamarin.ViewModels.BaseListOfItems
{
    abstract class ViewModelListOfItemsBase : ViewModelBase
    {
        #region fields
        /// <summary>
        /// Count last written through the NumberOfItems setter; the getter does not read it.
        /// </summary>
        protected int _numberOfItems;
        protected IItemService _itemService;
        protected ISettingsService _settingsService;
        /// <summary>
        /// The order, inventory or label list being edited; while it is null, NumberOfItems reads
        /// "0" and Send returns at once.
        /// </summary>
        protected IBaseOrder _currentOrder;
        /// <summary>
        /// Row last tapped through SelectedItem. SaveTemporaryQuantity and WarnOnNonExisting
        /// dereference it directly, so it must be set before they run; SaveTemporaryQuantity and
        /// OnPageAppearing clear it.
        /// </summary>
        protected Interfaces.IItemListItem _selectedItem;
        /// <summary>
        /// Pending quantity from the OrderRowQuantityChanged message; -1 means nothing is pending,
        /// and any negative value counts as no quantity for the button state.
        /// </summary>
        protected double _temporaryNewQuantity = -1;
        /// <summary>
        /// Pending price from the ItemPriceChanged message; -1 means nothing is pending, and -2
        /// makes SaveTemporaryQuantity set the row's price to null.
        /// </summary>
        protected double _temporaryNewPrice = -1;
        /// <summary>
        /// Holds the date, without time, at which the instance was created; only the
        /// MinimumDeliveryDate setter changes it afterwards.
        /// </summary>
        DateTime _minimumDeliveryDate = DateTime.Now.Date;

        #endregion fields

        #region constructors
        /// <summary>
        /// Each command is bound to its handler here; subclasses can override the virtual handlers
        /// or replace a command through the protected setters.
        /// </summary>
        public ViewModelListOfItemsBase(IItemService itemService, ISettingsService settingsService)
        {
            _numberOfItems = 0;
            _itemService = itemService;
            _settingsService = settingsService;

            IconizedButtonTapped = new Command(IconizedButtonTap);
            DeleteItemCommand = new Command<Interfaces.IItemListItem>(DeleteItem);
            SearchCommand = new Command(Search);
            SendCommand = new Command(Send);
        }
        #endregion constructors

        #region commands

        public virtual ICommand DeleteItemCommand { get; protected set; }
        public virtual ICommand IconizedButtonTapped { get; protected set; }
        public virtual ICommand SearchCommand { get; protected set; }
        public virtual ICommand SendCommand { get; protected set; }
        #endregion commands

        #region properties
        /// <summary>
        /// Here for backwards compat
        /// </summary>
        public virtual string NumberOfItems
        {
            get { return (_currentOrder != null ? Convert.ToString(_currentOrder.Rows.Count) : "0"); }
            set
            {
                // Convert.ToInt32 turns null into 0 and throws FormatException for text that is
                // not a whole number.
                int numberOfItems = Convert.ToInt32(value);

                if (_numberOfItems != numberOfItems)
                {
                    _numberOfItems = numberOfItems;
                    RaisePropertyChanged(() => NumberOfItems);
                }
            }
        }

        public DateTime MinimumDeliveryDate
        {
            get { return _minimumDeliveryDate; }
            set
            {
                _minimumDeliveryDate = value;
                RaisePropertyChanged(() => MinimumDeliveryDate);
            }
        }

        /// <summary>
        /// Recomputed on every read as today plus 280 days, so the upper limit moves forward with
        /// the calendar.
        /// </summary>
        public DateTime MaximumDeliveryDate { get { return DateTime.Now.Date.AddDays(280); } }


        /// <summary>
        /// abstract for a reason (text needs to be overloaded for ordering)
        /// </summary>
        public abstract string DeliveryDateText { get; }

        /// <summary>
        /// DeleteItem, SaveTemporaryQuantity and OnPageAppearing raise change notifications for
        /// this list after rows change.
        /// </summary>
        public abstract ObservableCollection<Interfaces.IItemListItem> ItemsListSource { get; set; }

        /// <summary>
        /// This is overwritten in the ScannerPage class because the value doesn't depend on the text field amount
        /// </summary>
        public virtual string Text
        {
            get
            {
                // The scan state requires both conditions: quantity below zero and price exactly
                // -1. For example, quantity -1 with price -2 (a price being cleared) already shows
                // Save.
                if (_temporaryNewQuantity < 0 && _temporaryNewPrice == -1)
                    return OrderCentral.Xamarin.Resources.Localization.ScanNow;
                if (_temporaryNewQuantity < 0 && _temporaryNewPrice != -1)
                    return OrderCentral.Xamarin.Resources.Localization.Save;
                if (_temporaryNewQuantity >= 0 && _temporaryNewPrice == -1)
                    return OrderCentral.Xamarin.Resources.Localization.Save;

                // when both are valid it does not matter 
                return OrderCentral.Xamarin.Resources.Localization.Save;

            }
        }

        /// <summary>
        /// This is overwritten in the ScannerPage class because the value doesn't depend on the text field amount
        /// </summary>
        public virtual string Icon
        {
            get
            {
                // Uses the same state test as Text: with nothing pending the first glyph is shown,
                // and any pending quantity or price switches to the second.
                if (_temporaryNewQuantity < 0 && _temporaryNewPrice == -1)
                    return "\uf030";
                if (_temporaryNewQuantity < 0 && _temporaryNewPrice != -1)
                    return "\uf291";
                if (_temporaryNewQuantity >= 0 && _temporaryNewPrice == -1)
                    return "\uf291";

                // when both are valid it does not matter 
                return "\uf291";
            }
        }

        public virtual Color ButtonColor
        {
            get
            {

                // Colors are read from the application's resource dictionary, so a missing "Blue"
                // or "Orange" key throws when the property is read.
                if (_temporaryNewQuantity < 0 && _temporaryNewPrice == -1)
                    return (Color)Application.Current.Resources["Blue"];
                if (_temporaryNewQuantity < 0 && _temporaryNewPrice != -1)
                    return (Color)Application.Current.Resources["Orange"];
                if (_temporaryNewQuantity >= 0 && _temporaryNewPrice == -1)
                    return (Color)Application.Current.Resources["Orange"];

                // when both are valid it does not matter 
                return (Color)Application.Current.Resources["Orange"];

            }
        }

        /// <summary>
        /// Write-only: it stores nothing and only broadcasts a show or hide message under the
        /// Constants.MessageKeys values.
        /// </summary>
        public virtual bool ProductDetailVisible
        {
            set
            {
                if (value)
                    MessagingCenter.Send<object>(this, Constants.MessageKeys.ShowProductDetailDialog);
                else
                    MessagingCenter.Send<object>(this, Constants.MessageKeys.HideProductDetailDialog);
            }
        }

        /// <summary>
        /// The getter always returns null, so bindings never read a selection back; the tapped row
        /// is kept in _selectedItem instead.
        /// </summary>
        public virtual Interfaces.IItemListItem SelectedItem //used by inheritors maybe
        {
            get { return null; }
            set
            {
                if (value != null) //simulated deselect/select will pass in null
                {
                    _selectedItem = value;
                    RaisePropertyChanged(() => SelectedItem);
                    // Listeners receive OrderRowSelected with the row before the show message is
                    // sent.
                    MessagingCenter.Send<object, Interfaces.IItemListItem>(this, Constants.MessageKeys.OrderRowSelected, value);
                    ProductDetailVisible = true;
                }
            }
        }
        #endregion properties

        #region protected methods

        protected async Task<bool> WarnOnDoubleTap(IBaseRow currentItem)
        {
            // Returns true (go on) when the setting is off, when no neighbouring characters
            // repeat, or when the user confirms; it returns false only when the user answers No.
            // The currentItem argument is not read.
            if (!_settingsService.ShouldWarnOnDoubleTap)
                return true;

            // Formats with up to three decimals, then looks for two equal neighbouring characters.
            // 11 gives "11" and prompts, 100 gives "100" and prompts on the two zeros, and 12.5
            // gives "12.5" and passes. The decimal separator follows the current culture; 0
            // formats as an empty string, so the loop does not run.
            string text = _temporaryNewQuantity.ToString("#.###");
            bool didFind = false;
            for (int i = 0; i < text.Length - 1; i++)
            {
                if (text[i] == text[i + 1])
                    didFind = true;
            }
            if (didFind == false)
                return true;

            if (await DialogService.ShowConfirmAsync(OrderCentral.Xamarin.Resources.Localization.WarnOnDoubleTapMessage,
                OrderCentral.Xamarin.Resources.Localization.WarnOnDoubleTapTitle,
                OrderCentral.Xamarin.Resources.Localization.Yes,
                OrderCentral.Xamarin.Resources.Localization.No))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Quantities below ConstantDefinitions.WarnOnQuantity (99) pass without a prompt. For
        /// example, 98 passes, while 99 asks when the setting is on; true means go on.
        /// </summary>
        protected virtual async Task<bool> WarnOnBigQuantity()
        {
            if (_temporaryNewQuantity < OrderCentral.Xamarin.Tools.ConstantDefinitions.WarnOnQuantity)
                return true;

            if (_settingsService.ShouldWarnOnBigQuantity == false)
                return true;

            if (await DialogService.ShowConfirmAsync(OrderCentral.Xamarin.Resources.Localization.BigQuantityMessage,
                OrderCentral.Xamarin.Resources.Localization.BigQuantityTitle,
                OrderCentral.Xamarin.Resources.Localization.Yes,
                OrderCentral.Xamarin.Resources.Localization.No))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Passes when the row has no item or a known item; only a NonExistingItem makes the user
        /// confirm.
        /// </summary>
        protected virtual async Task<bool> WarnOnNonExisting()
        {
            if (_selectedItem.ParentItem.Item == null)
                return true;

            if ((_selectedItem.ParentItem.Item is NonExistingItem) == false)
                return true;

            if (await DialogService.ShowConfirmAsync(OrderCentral.Xamarin.Resources.Localization.WarnOnNonExistingMessage,
                OrderCentral.Xamarin.Resources.Localization.WarnOnNonExistingTitle,
                OrderCentral.Xamarin.Resources.Localization.Yes,
                OrderCentral.Xamarin.Resources.Localization.No))
                return true;
            else
                return false;
        }

        protected virtual void DeleteItem(Interfaces.IItemListItem toDelete)
        {
            // The row is removed at once, while the list and count notifications run later from a
            // background task that switches back to the main thread, so they arrive after this
            // method returns.
            DeleteItemFromOrder(_currentOrder, toDelete.ParentItem);
            Task.Run(async () =>
            {
                if (Device.RuntimePlatform == "iOS") //try to fix weird in-place crash in the option bar when coming back
                    await Task.Delay(250);
                Device.BeginInvokeOnMainThread(() =>
                {
                    RaisePropertyChanged(() => ItemsListSource);
                    RaisePropertyChanged(() => NumberOfItems);
                });
            });
        }

        protected virtual async void Send()
        {
            // Each guard returns silently, with no prompt, for a missing order, missing rows or
            // zero rows.
            if (_currentOrder == null)
                return;

            if (_currentOrder.Rows == null)
                return;

            if (_currentOrder.Rows.Count == 0)
                return;

            if (_currentOrder is Order)
            {
                // Compares dates only, so a delivery date of today still passes.
                DateTime deliveryDate = _currentOrder.DeliveryDate.Date;
                if (deliveryDate < DateTime.Now.ToLocalTime().Date) //last days can still be invalid if we're on UTC
                {
                    await DialogService.ShowAlertAsync(OrderCentral.Xamarin.Resources.Localization.OrderDeliveryDateInPast, "", OrderCentral.Xamarin.Resources.Localization.OK);
                    return;
                }

                bool didFindUnknownItem = false;
                // Stops at the first NonExistingItem; one unknown row is enough to ask the
                // unknown-item question instead of the normal one.
                foreach (IBaseRow currentRow in ((Order)_currentOrder).Rows)
                {
                    if (currentRow.Item is NonExistingItem)
                    {
                        didFindUnknownItem = true;
                        break;
                    }
                }

                if (didFindUnknownItem)
                {
                    // No stops the send; Yes opens the same confirmation page as an order without
                    // unknown rows.
                    if (await DialogService.ShowConfirmAsync(OrderCentral.Xamarin.Resources.Localization.UnknownItemInOrderQuestion,
                        "",
                        OrderCentral.Xamarin.Resources.Localization.Yes,
                        OrderCentral.Xamarin.Resources.Localization.No))
                    {
                        await NavigationService.ModalAsync<OrderSendConfirmationPageViewModel>(_currentOrder);
                    }
                    else
                        return;
                }
                else
                {
                    if (await DialogService.ShowConfirmAsync(OrderCentral.Xamarin.Resources.Localization.OrderSendConfirm, OrderCentral.Xamarin.Resources.Localization.OrderSendTitle,
                        OrderCentral.Xamarin.Resources.Localization.Yes,
                        OrderCentral.Xamarin.Resources.Localization.No))
                    {
                        await NavigationService.ModalAsync<OrderSendConfirmationPageViewModel>(_currentOrder);
                    }
                }
            }

            // Inventories and label lists skip the date and unknown-item checks and ask a single
            // confirmation.
            if (_currentOrder is Inventory)
            {
                if (await DialogService.ShowConfirmAsync(OrderCentral.Xamarin.Resources.Localization.InventorySendConfirm, OrderCentral.Xamarin.Resources.Localization.InventorySendTitle,
                    OrderCentral.Xamarin.Resources.Localization.Yes,
                    OrderCentral.Xamarin.Resources.Localization.No))
                {
                    await NavigationService.ModalAsync<InventorySendConfirmationPageViewModel>(_currentOrder);
                }
            }

            if (_currentOrder is LabelOrder)
            {
                if (await DialogService.ShowConfirmAsync(OrderCentral.Xamarin.Resources.Localization.LabelSendConfirm, OrderCentral.Xamarin.Resources.Localization.LabelSendTitle,
                    OrderCentral.Xamarin.Resources.Localization.Yes,
                    OrderCentral.Xamarin.Resources.Localization.No))
                {
                    await NavigationService.ModalAsync<LabelSendConfirmationPageViewModel>(_currentOrder);
                }
            }
        }

        protected virtual async void Search()
        {
            // Hides the detail card and resets both pending values to -1 before navigating, so the
            // button shows its scan state again.
            ProductDetailVisible = false;
            SelectedItem = null;
            _temporaryNewQuantity = -1;
            _temporaryNewPrice = -1;
            UpdateScanButton();
            MessagingCenter.Subscribe<object, BusinessLogic.SearchRow>(this, Constants.MessageKeys.SearchScanItemSelected, (sender, row) => AddSearchRow(row));
            await NavigationService.NavigateToAsync<SearchPageViewModel>(_currentOrder, false);
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            // Drops any earlier selection, then refreshes the list and count so they match the
            // current order.
            _selectedItem = null;
            RaisePropertyChanged(() => ItemsListSource);
            RaisePropertyChanged(() => NumberOfItems);
            // These subscriptions exist only while the page is shown; OnPageDisappearing removes
            // each one with the same key and argument types.
            MessagingCenter.Subscribe<object, double>(this, Constants.MessageKeys.OrderRowQuantityChanged, (sender, qty) =>
            {
                _temporaryNewQuantity = qty;
                UpdateScanButton();
            });
            MessagingCenter.Subscribe<object, double>(this, Constants.MessageKeys.ItemPriceChanged, (sender, price) =>
            {
                _temporaryNewPrice = price;
                UpdateScanButton();
            });
            MessagingCenter.Subscribe<object>(this, Constants.MessageKeys.ItemDetailCardWasClosed, (sender) =>
            {
                UpdateScanButton();
            });
        }

        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();
            MessagingCenter.Unsubscribe<object, double>(this, Constants.MessageKeys.OrderRowQuantityChanged);
            MessagingCenter.Unsubscribe<object, double>(this, Constants.MessageKeys.ItemPriceChanged);
            MessagingCenter.Unsubscribe<object>(this, Constants.MessageKeys.ItemDetailCardWasClosed);
        }

        protected virtual void SaveTemporaryQuantity()
        {
            // Any typed quantity, 0 included, is written; the -1 sentinel leaves the row's
            // quantity unchanged.
            if (_temporaryNewQuantity >= 0)
            {
                _selectedItem.ParentItem.Quantity = _temporaryNewQuantity;
            }

            if (_temporaryNewPrice >= 0) //user tapped a number (but not on empty field)
            {
                // Only inventory and label rows receive a price; for any other row type the
                // pending price is dropped.
                if (_selectedItem.ParentItem is InventoryRow)
                {
                    ((InventoryRow)_selectedItem.ParentItem).Price = _temporaryNewPrice;
                }
                else if (_selectedItem.ParentItem is LabelRow)
                {
                    ((LabelRow)_selectedItem.ParentItem).Price = _temporaryNewPrice;
                }
            }
            else if (_temporaryNewPrice == -2)
            {
                // -2 sets the price of inventory and label rows to null.
                if (_selectedItem.ParentItem is InventoryRow)
                {
                    ((InventoryRow)_selectedItem.ParentItem).Price = null;
                }
                else if (_selectedItem.ParentItem is LabelRow)
                {
                    ((LabelRow)_selectedItem.ParentItem).Price = null;
                }
            }

            // Called after the row values are written and before _selectedItem is cleared, so an
            // override can still read the selection.
            SaveToDataBase();

            _selectedItem = null;

            _temporaryNewQuantity = -1; //also resets the icons and stuff
            _temporaryNewPrice = -1;

            // Notifications are posted to the main thread, so this can run from a background task;
            // UpdateScanButton runs after the reset and therefore shows the scan state.
            Device.BeginInvokeOnMainThread(() =>
            {
                RaisePropertyChanged(() => ItemsListSource);
                RaisePropertyChanged(() => NumberOfItems);
                UpdateScanButton();
            });
            ProductDetailVisible = false;
        }

        /// <summary>
        /// Icon, Text and ButtonColor are computed from the pending fields, so call this after
        /// changing either field.
        /// </summary>
        protected virtual void UpdateScanButton()
        {
            RaisePropertyChanged(() => Icon);
            RaisePropertyChanged(() => Text);
            RaisePropertyChanged(() => ButtonColor);
        }


        #endregion protected methods

        #region abstract methods
        /// <summary>
        /// Handler for IconizedButtonTapped, bound in the constructor.
        /// </summary>
        protected abstract void IconizedButtonTap();
        /// <summary>
        /// Called by SaveTemporaryQuantity after the pending values are written to the selected
        /// row.
        /// </summary>
        protected abstract void SaveToDataBase();
        /// <summary>
        /// Called by DeleteItem with the tapped list item's ParentItem; DeleteItem raises the list
        /// and count notifications afterwards.
        /// </summary>
        protected abstract void DeleteItemFromOrder(IBaseOrder currentOrder, IBaseRow row);
        protected abstract void AddSearchRow(BusinessLogic.SearchRow row);
        #endregion abstract methods
    }
}
