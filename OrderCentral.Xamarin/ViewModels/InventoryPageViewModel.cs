/*
 * Backs the page for one stock count. It takes the inventory passed in on navigation, lists its
 * rows as item list entries, and lets the user scan new items or save an edited quantity or price.
 * The current order, the selected item and the pending quantity and price are inherited from
 * ViewModelListOfItemsBase. This class supplies the inventory-specific list, delete and save
 * steps. InitializeAsync has to run before the page is used, because RefreshUI reads the current
 * order's rows and date.
 */
using System;
using System.Threading.Tasks;
using OrderCentral.Xamarin.Services.Abstractions;
using System.ComponentModel;
using Xamarin.Forms;
using OrderCentral.Xamarin.Domain.Models.Base;
using System.Collections.ObjectModel;
using OrderCentral.Xamarin.Domain.Models.Inventory;
using OrderCentral.Xamarin.Interfaces;
using OrderCentral.Xamarin.BusinessLogic;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Tools;
using OrderCentral.Xamarin.ViewModels.BaseListOfItems;

namespace OrderCentral.Xamarin.ViewModels
{
    internal class InventoryPageViewModel : ViewModelListOfItemsBase
    {
        IInventoryService _inventoryService;
        /// <summary>
        /// Starts at the current time; the setter only changes it when a current inventory exists.
        /// </summary>
        DateTime _chosenDate = DateTime.Now;

        public InventoryPageViewModel(IItemService itemService, IInventoryService inventoryService, ISettingsService settingsService) : base(itemService, settingsService)
        {
            _inventoryService = inventoryService;
            _settingsService = settingsService;
            _currentOrder = null;
        }

        public override string DeliveryDateText
        {
            get 
            {
                return Localization.InventoryDate;
            }
        }

        public bool IsDateChangeEnabled
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Shows the inventory's name, or the generic Inventory text when there is no current
        /// inventory. The setter ignores its value and only raises a change.
        /// </summary>
        public string PageTitle
        {
            get
            {
                if (_currentOrder == null)
                    return Localization.Inventory;
                var currentOrder = _currentOrder as Inventory;
                if (currentOrder == null)
                    return Localization.Inventory;
                else
                    return currentOrder.Name;
            }
            set
            {
                RaisePropertyChanged(() => PageTitle);
            }
        }

        /// <summary>
        /// The equality check uses the incoming value before it is converted to local time. With no
        /// current inventory the set is ignored. Otherwise the local time (an unspecified value, as a
        /// date picker gives, is taken as local) is stored, written to the
        /// inventory's DeliveryDate and saved through the inventory service before the change is
        /// raised. This means RefreshUI also writes the inventory back whenever the date it copies
        /// differs from the stored one.
        /// </summary>
        public DateTime ChosenDate
        {
            get { return _chosenDate; }
            set
            {
                if (_chosenDate == value || _currentOrder == null)
                    return;

                _chosenDate = new DateTimeOffset(value).LocalDateTime;
                _currentOrder.DeliveryDate = _chosenDate;
                _inventoryService.UpdateInventory(_currentOrder as Inventory);

                RaisePropertyChanged(() => ChosenDate);
            }
        }

        /// <summary>
        /// Only an Inventory argument replaces the current order; anything else keeps the order
        /// that was set before. Returns a task that has already completed.
        /// </summary>
        public override Task InitializeAsync(object navigationData)
        {
            var inventory = navigationData as Inventory;
            if (inventory != null)
            {
                _currentOrder = inventory;
            }

            RefreshUI();

            return Task.FromResult(true);
        }

        /// <summary>
        /// The list is built anew on every read, so setting the property, even to null, only raises
        /// a change and the view re-reads fresh entries. Each row shows its item description, or
        /// the Unknown item text for a NonExistingItem, or the item Id when the description is
        /// empty. The Id also serves as the barcode. The image path is the base path plus ItemId,
        /// and only when item images are enabled.
        /// </summary>
        public override ObservableCollection<IItemListItem> ItemsListSource
        {
            get
            {
                var itemsListSource = new ObservableCollection<IItemListItem>();

                if (_currentOrder == null)
                    return itemsListSource;

                for (int i = 0; i < _currentOrder.Rows.Count; ++i)
                {
                    var row = _currentOrder.Rows[i];
                    string description = row.Item.Description;
                    if (row.Item is Domain.Models.NonExistingItem)
                        description = Localization.UnknownItemTitle;
                    
                    if (string.IsNullOrEmpty(description))
                        description = row.Item.Id;
                    string barcode = row.Item.Id;
                    string imagePath = _settingsService.UseItemImages == false ? string.Empty : _settingsService.ImagesBasePath + row.Item.ItemId;
                    IItemListItem item = new InventoryLabelListItemViewModel(description, imagePath, row.Quantity, row, barcode, true);
                    itemsListSource.Add(item);
                }

                return itemsListSource;
            }
            set
            {
                RaisePropertyChanged(() => ItemsListSource);
            }
        }

        protected override void DeleteItemFromOrder(IBaseOrder currentOrder, IBaseRow row)
        {
            currentOrder = _inventoryService.DeleteRowFromOrder(currentOrder as Inventory, row as InventoryRow);
        }

        /// <summary>
        /// Setting ItemsListSource and PageTitle with placeholder values only raises their change
        /// events. NumberOfItems receives the row count as text.
        /// </summary>
        void RefreshUI()
        {
            ItemsListSource = null;

            NumberOfItems = _currentOrder.Rows.Count.ToString();

            ChosenDate = _currentOrder.DeliveryDate.LocalDateTime;

            PageTitle = "";
        }

        /// <summary>
        /// A negative pending quantity together with a pending price of exactly -1 means no value
        /// was entered, so the scanner opens with inventory scan actions. Otherwise the entered
        /// values first pass the large-value warning and then WarnOnDoubleTap for the selected row
        /// before SaveTemporaryQuantity stores them.
        /// </summary>
        protected async override void IconizedButtonTap()
        {
            if (_currentOrder == null)
            {
                return;
            }
            //check if custom quantity is given
            if (_temporaryNewQuantity < 0 && _temporaryNewPrice == -1)
            {
                await NavigationService.NavigateToAsync<BarcodeScannerPageViewModel>(new InventoryScannerActions((_currentOrder as Inventory), _itemService, _inventoryService, _settingsService, DialogService), false);
            }
            else 
            {
                if(await WarnOnBigInventory())
                {
                    if (await WarnOnDoubleTap(_selectedItem.ParentItem))
                    {
                        SaveTemporaryQuantity();
                    }
                }
            }
        }

        /// <summary>
        /// Applies only when the warning setting is on. Quantity is checked before price, so when
        /// both are large only the quantity warning appears. For example, a quantity of 12000 shows
        /// the alert and returns false, which blocks the save, while a quantity of 9999 with a
        /// price of 9999 passes.
        /// </summary>
        async Task<bool> WarnOnBigInventory()
        {
            if (!_settingsService.ShouldWarnOnBigInventory)
                return true;

            if (_temporaryNewQuantity >= ConstantDefinitions.WarnOnBigInventory)
            {
                await DialogService.ShowAlertAsync(Localization.WarnBigInventoryText, Localization.Warning, Localization.OK);
                return false;
            }
            else if(_temporaryNewPrice >= ConstantDefinitions.WarnOnBigPrice)
            {
                await DialogService.ShowAlertAsync(Localization.WarnBigPriceText, Localization.Warning, Localization.OK);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the inventory row behind the selected list entry.
        /// </summary>
        protected override void SaveToDataBase()
        {
            _inventoryService.SaveInventoryRow(_selectedItem.ParentItem as InventoryRow);
        }

        protected override void AddSearchRow(BusinessLogic.SearchRow row)
        {
            _inventoryService.AddInventoryRowToInventory(_currentOrder as Inventory, row.ToInventoryRow(), true);
        }
    }
}
