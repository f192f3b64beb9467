/*
 * Drives the stock-count screen. Every scanned barcode becomes a new InventoryRow with quantity 1,
 * even when the item has already been counted, and unknown barcodes get a NonExistingItem
 * placeholder. Saving stops on very large quantities or prices with a plain alert and then asks
 * about repeated digits. After each save or delete, the shown list is rebuilt from the inventory's
 * rows. Date changes are ignored.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Domain.Models.Inventory;
using OrderCentral.Xamarin.Interfaces;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Services.DialogService;
using OrderCentral.Xamarin.Tools;
using OrderCentral.Xamarin.ViewModels;
using Xamarin.Essentials;

namespace OrderCentral.Xamarin.BusinessLogic
{
    public class InventoryScannerActions : GenericScannerActions<InventoryLabelListItemViewModel>
    {
        private IInventoryService _inventoryService;
        private Inventory _inventoryCurrentOrder;

        /// <summary>
        /// Keeps the order as an Inventory as well, so rows can be passed to the inventory service
        /// without a cast.
        /// </summary>
        public InventoryScannerActions(Inventory currentOrder, IItemService itemService, IInventoryService inventoryService, ISettingsService settingsService, IDialogService dialogService) : base(currentOrder, itemService, settingsService, dialogService)
        {
            _currentOrder = currentOrder;
            _inventoryService = inventoryService;
            _inventoryCurrentOrder = currentOrder;
        }

        #region IBarcodeScannerActions

        public override string GetScanPageTitle()
        {
            return Localization.NewInventory;
        }

        #endregion

        #region GenericScannerActions

        /// <summary>
        /// Unlike the order and labeling screens, this does not look for an existing row, so a
        /// repeat scan always proposes a fresh row of 1.
        /// </summary>
        public override async void OnBarcodeRecognized(string barcode)
        {
            Item item = _itemService.Get(barcode);

            if (item != null)
            {
                // Update scan button text
                _scanText = Localization.SavenAndScan;

                // Set current item
                var scannedItem = new InventoryRow();
                scannedItem.Item = item;
                scannedItem.ItemId = item.Id;
                scannedItem.Quantity = 1;
                _currentItem = scannedItem;
                _currentItem.IsUpdatingQty = false;

                _scannerInterface.Text = _scanText;

                _scannerInterface.ShowItemDetailDialog(_currentItem, true);
            }
            else
            {
                // The placeholder's Id is the barcode and its ItemId is empty, so the row's ItemId
                // ends up holding the raw barcode.
                Item unknownItem = new NonExistingItem();
                unknownItem.Id = barcode;
                unknownItem.ItemId = "";
                unknownItem.Description = Localization.UnknownItemTitle;

                // Update scan button text
                _scanText = Localization.SavenAndScan;

                // Set current item
                var scannedItem = new InventoryRow();
                scannedItem.Item = unknownItem;
                scannedItem.ItemId = unknownItem.Id;
                scannedItem.Quantity = 1;
                _currentItem = scannedItem;
                _currentItem.IsUpdatingQty = false;

                _scannerInterface.Text = _scanText;

                _scannerInterface.ShowItemDetailDialog(_currentItem, true);
            }
        }

        public override void SetSelectedDate(DateTime newDate)
        {
        }

        /// <summary>
        /// Builds a new collection from every row and replaces ListItems, so the list mirrors the
        /// stored rows. Each row must be an InventoryRow with a non-null Item.
        /// </summary>
        public override void UpdateDisplayedItemsList()
        {
            // Update list
            var displayedItems = new ObservableCollection<IItemListItem>();

            foreach (IBaseRow row in _inventoryCurrentOrder.Rows)
            {
                // item name and number
                string itemName = "";
                if (row.Item is NonExistingItem)
                {
                    itemName = Localization.UnknownItemTitle;
                }
                else
                {
                    itemName = string.IsNullOrEmpty(row.Item.Description) ?
                                                row.Item.Id : row.Item.Description;
                }

                // The image path below joins ImagesBasePath and ItemId. For unknown items ItemId
                // is empty, so only the base path remains.
                string itemNumber = row.Item.Id;

                // item image
                var imagePath = !_settingsService.UseItemImages ? string.Empty :
                                                              _settingsService.ImagesBasePath + row.Item.ItemId;

                // item quantity
                var quantity = ((InventoryRow)row).Quantity;


                // build and add to list
                var item = new InventoryLabelListItemViewModel(
                                        itemName,
                                        imagePath,
                                        quantity,
                                        row,
                                        itemNumber,
                                        true);

                // Each entry gets true as its last argument, where the labeling list passes the
                // IsLabelQuantityVisible setting instead.
                displayedItems.Add(item);
            }

            _scannerInterface.ListItems = displayedItems;
        }

        #endregion

        /// <summary>
        /// Blocks without offering a choice. At 10000 or more in quantity or price it shows an
        /// alert and returns false, so 9999 passes and 10000 stops. A null price compares as false
        /// and passes. With the setting off, nothing is checked.
        /// </summary>
        private async Task<bool> WarnOnBigInventory()
        {
            // if the setting is to not warn just return true
            if (!_settingsService.ShouldWarnOnBigInventory)
                return true;

            if (_currentItem.Quantity >= ConstantDefinitions.WarnOnBigInventory)
            {
                await _dialogService.ShowAlertAsync(Localization.WarnBigInventoryText, Localization.Warning, Localization.OK);
                return false;
            }

            if (((InventoryRow)_currentItem).Price >= ConstantDefinitions.WarnOnBigPrice)
            {
                await _dialogService.ShowAlertAsync(Localization.WarnBigPriceText, Localization.Warning, Localization.OK);
                return false;
            }

            // in this case the quantity is not big and there is no warning
            return true;
        }

        /// <summary>
        /// A failed big-inventory check returns with the row still pending so it can be corrected.
        /// A declined repeated-digit prompt discards the row. Only a confirmed row is added through
        /// the service, after which the pending row is cleared and the list rebuilt.
        /// </summary>
        protected override async Task SaveCurrentItem()
        {
            if (_currentItem == null)
                return;

            if (!await WarnOnBigInventory())
                return;

            if (await WarnOnDoubleTap())
            {
                _inventoryService.AddInventoryRowToInventory(_inventoryCurrentOrder, _currentItem as InventoryRow, true);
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
        /// Keeps the order returned by the service, then rebuilds the shown list.
        /// </summary>
        public override void DeleteRowFromOrder(IBaseRow row)
        {
            _currentOrder = _inventoryService.DeleteRowFromOrder(_currentOrder as Inventory, row as InventoryRow);
            UpdateDisplayedItemsList();
        }
    }
}
