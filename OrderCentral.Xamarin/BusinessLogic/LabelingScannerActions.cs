/*
 * Drives the shelf-label screen. A scanned barcode either reopens the item's existing label row,
 * as a copy with its quantity raised by one, or starts a new row of 1. Unknown barcodes take the
 * same path with a NonExistingItem placeholder. Saving asks only about repeated digits, then hands
 * the row to the label service and rebuilds the list from the label order. Changing the date saves
 * the label order at once.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Domain.Models.Inventory;
using OrderCentral.Xamarin.Domain.Models.Label;
using OrderCentral.Xamarin.Interfaces;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Services.DialogService;
using OrderCentral.Xamarin.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.BusinessLogic
{
    public class LabelingScannerActions : GenericScannerActions<InventoryLabelListItemViewModel>
    {
        private LabelOrder _labelCurrentOrder;
        private ILabelService _labelService;

        /// <summary>
        /// The order must be a LabelOrder; otherwise the cast throws an InvalidCastException.
        /// </summary>
        public LabelingScannerActions(IBaseOrder currentOrder,
                                        IItemService itemService,
                                        ILabelService labelService,
                                        ISettingsService settingsService,
                                        IDialogService dialogService) : base(currentOrder, itemService, settingsService, dialogService)
        {
            _labelCurrentOrder = (LabelOrder)currentOrder;
            _labelService = labelService;
        }

        #region IBarcodeScannerActions

        public override string GetScanPageTitle()
        {
            return Localization.NewLabel;
        }

        #endregion

        #region GenericScannerActions

        public override void OnBarcodeRecognized(string barcode)
        {
            Item item = _itemService.Get(barcode);

            if (item != null)
            {
                // For an item already on the list, edits go to the object returned by MakeCopy
                // rather than to the row taken from the order. A stored 3 is proposed as 4, and
                // the button shows the update text.
                if (_labelCurrentOrder.ContainsItem(item))
                {
                    var labelItem = (LabelRow)_labelCurrentOrder.GetRowByItem(item);
                    var clonedItem = labelItem.MakeCopy();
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
                    var scannedItem = new LabelRow();
                    scannedItem.Item = item;
                    scannedItem.ItemId = item.Id;
                    scannedItem.Quantity = 1;
                    _currentItem = scannedItem;
                    _currentItem.IsUpdatingQty = false;
                }

                _scannerInterface.Text = _scanText;

                // Passes false as the second argument, as the order screen does; the inventory
                // screen passes true.
                _scannerInterface.ShowItemDetailDialog(_currentItem, false);
            }
            else
            {
                // A new placeholder with the barcode as Id is built on every unknown scan. Whether
                // it matches an earlier unknown row is decided by ContainsItem.
                Item unknownItem = new NonExistingItem();
                unknownItem.Id = barcode;
                unknownItem.ItemId = "";
                unknownItem.Description = Localization.UnknownItemTitle;

                if (_labelCurrentOrder.ContainsItem(unknownItem))
                {
                    var labelItem = (LabelRow)_labelCurrentOrder.GetRowByItem(unknownItem);
                    var clonedItem = labelItem.MakeCopy();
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
                    var scannedItem = new LabelRow();
                    scannedItem.Item = unknownItem;
                    scannedItem.Quantity = 1;
                    scannedItem.ItemId = unknownItem.Id;
                    _currentItem = scannedItem;
                    _currentItem.IsUpdatingQty = false;
                }

                _scannerInterface.Text = _scanText;

                _scannerInterface.ShowItemDetailDialog(_currentItem, false);
            }
        }

        /// <summary>
        /// Unlike the order screen, the new date is persisted straight away through the label
        /// service.
        /// </summary>
        public override void SetSelectedDate(DateTime newDate)
        {
            _labelCurrentOrder.DeliveryDate = newDate;
            _labelService.UpdateLabelOrder(_labelCurrentOrder);
        }

        /// <summary>
        /// There is no big-quantity check here. Declining the repeated-digit prompt discards the
        /// row. Both outcomes clear the pending row, so OnScanButtonPressed then resets the button.
        /// </summary>
        protected override async Task SaveCurrentItem()
        {
            if (_currentItem == null)
                return;

            if (await WarnOnDoubleTap())
            {
                _labelService.AddOrderRowToOrder(_labelCurrentOrder, _currentItem as LabelRow, true);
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
        /// Rebuilds the list the same way as the other screens, except that the last argument comes
        /// from the IsLabelQuantityVisible setting. Each row must be a LabelRow with a non-null
        /// Item.
        /// </summary>
        public override void UpdateDisplayedItemsList()
        {
            // Update list
            var displayedItems = new ObservableCollection<IItemListItem>();

            foreach (IBaseRow row in _labelCurrentOrder.Rows)
            {
                // item name and number
                string itemName = "";
                if (row.Item is NonExistingItem)
                {
                    itemName = Localization.UnknownItemTitle;
                }
                else
                {
                    // Falls back to the item Id when the description is empty.
                    itemName = string.IsNullOrEmpty(row.Item.Description) ?
                                                row.Item.Id : row.Item.Description;
                }

                // For unknown items ItemId is empty, so the image path below is just
                // ImagesBasePath.
                string itemNumber = row.Item.Id;

                // item image
                var imagePath = !_settingsService.UseItemImages ? string.Empty :
                                                              _settingsService.ImagesBasePath + row.Item.ItemId;

                // item quantity
                var quantity = ((LabelRow)row).Quantity;


                // build and add to list
                var item = new InventoryLabelListItemViewModel(
                                        itemName,
                                        imagePath,
                                        quantity,
                                        row,
                                        itemNumber,
                                        _settingsService.IsLabelQuantityVisible);

                displayedItems.Add(item);
            }

            _scannerInterface.ListItems = displayedItems;
        }

        /// <summary>
        /// Keeps the order returned by the service, then rebuilds the shown list.
        /// </summary>
        public override void DeleteRowFromOrder(IBaseRow row)
        {
            _currentOrder = _labelService.DeleteRowFromOrder(_currentOrder as LabelOrder, row as LabelRow);
            UpdateDisplayedItemsList();
        }

        #endregion
    }
}
