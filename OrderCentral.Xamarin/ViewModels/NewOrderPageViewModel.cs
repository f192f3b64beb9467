/*
 * Drives the editing screen for one Order that arrives as navigation data. InitializeAsync stores
 * the order, and RefreshUI then sets the item count, the lower bound of the date picker and the
 * chosen delivery date. ItemsListSource rebuilds the row list from the order each time it is read,
 * and it also deletes rows whose item is missing. Date changes and row saves go to the order
 * service at once. The toolbar button either opens the barcode scanner or saves a pending quantity
 * after two confirmation prompts.
 */
using Acr.UserDialogs;
using OrderCentral.Xamarin.BusinessLogic;
using OrderCentral.Xamarin.Common;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Domain.Models.Order;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.ViewModels.BaseListOfItems;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    internal class NewOrderPageViewModel : ViewModelListOfItemsBase
    {
        private Services.Abstractions.IOrderService _orderService;

        /// <summary>
        /// Holds the current local time until RefreshUI replaces it with the loaded order's
        /// delivery date.
        /// </summary>
        DateTime _chosenDate = DateTime.Now.ToLocalTime();

        public ICommand DatePickerFocused { get; set; }
        public ICommand DatePickerUnfocused { get; set; }

        public NewOrderPageViewModel(IItemService itemService,
            Services.Abstractions.IOrderService orderService,
            ISettingsService settingsService) : base(itemService, settingsService)
        {
            _orderService = orderService;
            DatePickerFocused = new Command(DatePickerFocus);
            DatePickerUnfocused = new Command(DatePickerUnfocus);
        }

        public override string DeliveryDateText => Localization.DeliveryDate;

        public bool IsDateChangeEnabled
        {
            get
            {
                return true;
            }
        }

        public string PageTitle
        {
            get
            {
                // Shows the order's template name when it has one, and otherwise the localized
                // new-order title, which is also used while no order is loaded.
                if (_currentOrder != null)
                {
                    Order order = _currentOrder as Order;
                    if (!string.IsNullOrEmpty(order.TemplateName))
                    {
                        return order.TemplateName;
                    }
                    return Localization.NewOrder;
                }
                else
                {
                    return Localization.NewOrder;
                }
            }
            // The assigned value is discarded; an assignment only makes bindings read the getter
            // again.
            set
            {
                RaisePropertyChanged(() => PageTitle);
            }
        }

        public DateTime ChosenDate
        {
            get
            {
                return _chosenDate;
            }
            set
            {
                // The equality check compares the incoming value before it is converted to local
                // time. While no order is loaded, a picked date is dropped and no change is
                // raised. A picked date has no kind and is taken as local time.
                if (_chosenDate == value) { return; }
                if (_currentOrder == null) { return; }
                _chosenDate = new DateTimeOffset(value).LocalDateTime;
                _currentOrder.DeliveryDate = _chosenDate;

                // Each accepted change is written to storage here, so the date needs no separate
                // save step.
                _orderService.UpdateOrder(_currentOrder as Order);

                RaisePropertyChanged(() => ChosenDate);
            }
        }

        public override ObservableCollection<Interfaces.IItemListItem> ItemsListSource
        {
            get
            {
                // A new collection is built on every read, so the list always shows the order's
                // rows as they are now.
                ObservableCollection<Interfaces.IItemListItem> result = new ObservableCollection<Interfaces.IItemListItem>();
                if (_currentOrder == null)
                {
                    return result;
                }
                List<IBaseRow> rowsToRemove = new List<IBaseRow>();
                for (int i = 0; i < _currentOrder.Rows.Count; i++)
                {
                    IBaseRow currentRow = _currentOrder.Rows[i];
                    // A row with no item cannot be displayed, so it is collected here and deleted
                    // after the loop.
                    if (currentRow.Item == null) 
                    {
                        //cannot remove row from list while iterating through a list. Remember to remove after this for loop
                        rowsToRemove.Add(currentRow); 
                    }
                    else
                    {
                        string title = currentRow.Item.Description;
                        // Title fallback: an unknown item shows the localized unknown-item title,
                        // and an empty title falls back to the item Id.
                        if (currentRow.Item is Domain.Models.NonExistingItem)
                        {
                            title = Localization.UnknownItemTitle;
                        }

                        if (String.IsNullOrEmpty(title))
                        {
                            title = currentRow.Item.Id;
                        }
                        // With item images on, the path is the base path followed by the ItemId,
                        // so base "img/" and ItemId "42" give "img/42". With images off, the path
                        // is empty.
                        string imgPath = !_settingsService.UseItemImages ? string.Empty : _settingsService.ImagesBasePath + currentRow.Item.ItemId;
                        // Convert.ToInt32 on a double rounds to the nearest even number at .5, so
                        // a quantity of 2.5 shows as 2 and 3.5 shows as 4.
                        Interfaces.IItemListItem row = new OrderListItemViewModel(title, imgPath, Convert.ToInt32(currentRow.Quantity), currentRow, currentRow.Item.Id);
                        result.Add(row);

                    }
                }

                //cannot remove row from list while iterating through a list. Remembered to remove after this for loop
                foreach(var row in rowsToRemove)
                {
                    // Because of this step, reading the list also deletes the item-less rows from
                    // storage.
                    _orderService.DeleteRowFromOrder(_currentOrder as Order, row as OrderRow);
                }
                return result;
            }
            set
            {
                RaisePropertyChanged(() => ItemsListSource);
            }
        }

        protected override void DeleteItemFromOrder(IBaseOrder currentOrder, IBaseRow row)
        {
            currentOrder = _orderService.DeleteRowFromOrder(currentOrder as Order, row as OrderRow);
        }

        /// <summary>
        /// Only an Order is accepted. For any other data nothing is stored, and the task returns
        /// false.
        /// </summary>
        public override Task InitializeAsync(object navigationData)
        {
            if (navigationData is Order)
            {
                Order order = (Order)navigationData;
                _currentOrder = order;
                if(!string.IsNullOrEmpty(order.TemplateName))
                {
                    // Raises a change notification for PageTitle so the template name is shown.
                    PageTitle = "";
                }
                RefreshUI();
                return Task.FromResult(true);
            }
            return Task.FromResult(false);
        }
        private void DatePickerFocus()
        {
            // While the picker is open, the earliest date it allows is today.
            MinimumDeliveryDate = DateTime.Now.ToLocalTime();
        }
        private void DatePickerUnfocus()
        {
            // When the picker closes, a delivery date already in the past becomes the minimum
            // again, so the picker can still display it.
            if (_currentOrder.DeliveryDate.LocalDateTime.Date < DateTime.Now.ToLocalTime().Date)
            {
                MinimumDeliveryDate = _currentOrder.DeliveryDate.LocalDateTime;
            }
        }
        private void RefreshUI()
        {
            // Assigning null only raises a change notification, which makes the list getter
            // rebuild the rows.
            ItemsListSource = null;
            NumberOfItems = _currentOrder.Rows.Count.ToString();
            if (_currentOrder.DeliveryDate.LocalDateTime.Date < DateTime.Now.ToLocalTime().Date)
            {
                MinimumDeliveryDate = _currentOrder.DeliveryDate.LocalDateTime;
            }          

            // This goes through the ChosenDate setter, which saves the order only when the date
            // differs from the stored value.
            ChosenDate = _currentOrder.DeliveryDate.LocalDateTime;
        }

        protected async override void IconizedButtonTap()
        {
            if(_currentOrder == null)
            {
                return;
            }
            // A negative pending quantity means there is nothing to save, so the button opens the
            // barcode scanner for this order instead.
            if (_temporaryNewQuantity < 0)
            {
                ProductDetailVisible = false;
                await NavigationService.NavigateToAsync<BarcodeScannerPageViewModel>(new OrderScannerActions(_currentOrder, _itemService, _orderService, _settingsService, DialogService), false);
                return;
            }

            bool okToProceed = true;

            // The checks run in order, and the big-quantity warning appears only after the first
            // one is confirmed. The quantity is saved only when both checks pass.
            okToProceed = await WarnOnDoubleTap(_selectedItem.ParentItem);
            if(okToProceed)
            {
                okToProceed = await WarnOnBigQuantity();
            }

            if (okToProceed)
            {
                SaveTemporaryQuantity();
            }
        }

        protected override void SaveToDataBase()
        {
            // Saves only the selected row, not the whole order.
            _orderService.SaveOrderRow(_selectedItem.ParentItem as OrderRow);
        }

        protected override void AddSearchRow(BusinessLogic.SearchRow row)
        {
            _orderService.AddOrderRowToOrder(_currentOrder as Order, row.ToOrderRow(), true);
        }
    }
}
