/*
 * Drives the purchase-order screen. A scanned barcode either reopens the item's existing row as a
 * copy with its quantity plus one, or starts a new row of 1. Unknown barcodes use a
 * NonExistingItem placeholder in the same way. Saving runs the big-quantity prompt and then the
 * repeated-digit prompt, and the row is added through the order service only if both are
 * confirmed. Either way the pending row is cleared and the list rebuilt.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Domain.Models.Order;
using OrderCentral.Xamarin.Interfaces;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Services.DialogService;
using OrderCentral.Xamarin.ViewModels;
using Xamarin.Essentials;

namespace OrderCentral.Xamarin.BusinessLogic
{
    public class OrderScannerActions : GenericScannerActions<OrderListItemViewModel>
    {
        private Order _orderCurrentOrder;
        private IOrderService _orderService;

        /// <summary>
        /// The order must be an Order; otherwise the cast throws an InvalidCastException.
        /// </summary>
        public OrderScannerActions(IBaseOrder currentOrder,
                                    IItemService itemService,
                                    IOrderService orderService,
                                    ISettingsService settingsService,
                                    IDialogService dialogService) : base(currentOrder, itemService, settingsService, dialogService)
        {
            _orderCurrentOrder = (Order)currentOrder;
            _orderService = orderService;
        }

        #region IBarcodeScannerActions

        public override string GetScanPageTitle()
        {
            return Localization.NewOrder;
        }

        #endregion

        #region GenericScannerActions

        public override void OnBarcodeRecognized(string barcode)
        {
            Item item = _itemService.Get(barcode);

            if (item != null)
            {
                // Edits go to the MakeCopy result rather than to the stored row. A stored 5 is
                // proposed as 6, and the button shows the update text.
                if (_orderCurrentOrder.ContainsItem(item))
                {
                    var orderItem = (OrderRow)_orderCurrentOrder.GetRowByItem(item);
                    var clonedItem = orderItem.MakeCopy();
                    clonedItem.Quantity++;
                    _currentItem = clonedItem;
                    _currentItem.IsUpdatingQty = true;
                    // Update scan button text
                    _scanText = Localization.UpdateAndScan;
                }
                else
                {
                    // Update scan button text
                    _scanText = Localization.SavenAndScan;

                    // Set current item
                    var scannedItem = new OrderRow();
                    scannedItem.Item = item;
                    scannedItem.ItemId = item.Id;
                    scannedItem.Quantity = 1;
                    _currentItem = scannedItem;
                    _currentItem.IsUpdatingQty = false;
                }

                _scannerInterface.Text = _scanText;

                _scannerInterface.ShowItemDetailDialog(_currentItem, false);
            }
            else
            {
                // The placeholder has the barcode as Id and an empty ItemId; matching against
                // earlier unknown rows is left to ContainsItem.
                Item unknownItem = new NonExistingItem();
                unknownItem.Id = barcode;
                unknownItem.ItemId = "";
                unknownItem.Description = Localization.UnknownItemTitle;

                if (_orderCurrentOrder.ContainsItem(unknownItem))
                {
                    var orderItem = (OrderRow)_orderCurrentOrder.GetRowByItem(unknownItem);
                    var clonedItem = orderItem.MakeCopy();
                    clonedItem.Quantity++;
                    _currentItem = clonedItem;
                    _currentItem.IsUpdatingQty = true;
                    // Update scan button text
                    _scanText = Localization.UpdateAndScan;
                }
                else
                {
                    // Update scan button text
                    _scanText = Localization.SavenAndScan;

                    // Set current item
                    var scannedItem = new OrderRow();
                    scannedItem.Item = unknownItem;
                    scannedItem.ItemId = unknownItem.Id;
                    scannedItem.Quantity = 1;
                    _currentItem = scannedItem;
                    _currentItem.IsUpdatingQty = false;
                }

                _scannerInterface.Text = _scanText;

                _scannerInterface.ShowItemDetailDialog(_currentItem, false);
            }
        }

        /// <summary>
        /// Sets RequestedDelivery only; no service call is made here.
        /// </summary>
        public override void SetSelectedDate(DateTime newDate)
        {
            _orderCurrentOrder.RequestedDelivery = newDate;
        }

        /// <summary>
        /// With quantity 110 and both warnings enabled, 110 ≥ 99 triggers the big-quantity prompt.
        /// After a Yes, "110" contains "11", so the repeated-digit prompt follows. A No at the
        /// first prompt skips the second, and a No at either step discards the row.
        /// </summary>
        protected override async Task SaveCurrentItem()
        {
            if (_currentItem == null)
                return;

            var confirmed = await WarnOnBigQuantity();

            if (confirmed)
            {
                confirmed = await WarnOnDoubleTap();
            }

            if (confirmed)
            {
                _orderService.AddOrderRowToOrder(_orderCurrentOrder, _currentItem as OrderRow, true);
                _currentItem = null;
                UpdateDisplayedItemsList();
            }
            else
            {
                _currentItem = null;
                UpdateDisplayedItemsList();
            }
        }

        /// <summary>
        /// Rebuilds the list from every row, each of which must be an OrderRow with a non-null
        /// Item. It replaces ListItems with InventoryLabelListItemViewModel entries whose last
        /// argument is fixed to true.
        /// </summary>
        public override void UpdateDisplayedItemsList()
        {
            // Update list
            var displayedItems = new ObservableCollection<IItemListItem>();

            foreach (IBaseRow row in _orderCurrentOrder.Rows)
            {
                // item name and number
                string itemName = "";
                if (row.Item is NonExistingItem)
                {
                    itemName = Localization.UnknownItemTitle;
                }
                else
                {
                    // Falls back to the item Id when the description is empty; the image path
                    // below is just ImagesBasePath for unknown items.
                    itemName = string.IsNullOrEmpty(row.Item.Description) ?
                                                row.Item.Id : row.Item.Description;
                }

                string itemNumber = row.Item.Id;

                // item image
                var imagePath = !_settingsService.UseItemImages ? string.Empty :
                                                              _settingsService.ImagesBasePath + row.Item.ItemId;

                // item quantity
                var quantity = ((OrderRow)row).Quantity;


                // build and add to list
                var item = new InventoryLabelListItemViewModel(
                                        itemName,
                                        imagePath,
                                        quantity,
                                        row,
                                        itemNumber,
                                        true);

                displayedItems.Add(item);
            }

            _scannerInterface.ListItems = displayedItems;
        }

        /// <summary>
        /// Keeps the order returned by the service, then rebuilds the shown list.
        /// </summary>
        public override void DeleteRowFromOrder(IBaseRow row)
        {
            _currentOrder = _orderService.DeleteRowFromOrder(_currentOrder as Order, row as OrderRow);
            UpdateDisplayedItemsList();
        }

        #endregion
    }
}
