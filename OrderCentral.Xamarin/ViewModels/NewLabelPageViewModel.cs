/*
 * Edits a new label order: it shows the order's rows as list items, lets the user change the
 * labeling date, deletes and saves rows through the label service, and starts the barcode scanner.
 * InitializeAsync takes the LabelOrder, then RefreshUI rebuilds the list, row count and date. The
 * base list view model supplies the shared order, selection and temporary value state that the tap
 * and save paths use.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using OrderCentral.Xamarin.BusinessLogic;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Domain.Models.Label;
using OrderCentral.Xamarin.Domain.Models.Order;
using OrderCentral.Xamarin.Interfaces;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.ViewModels.BaseListOfItems;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    class NewLabelPageViewModel : ViewModelListOfItemsBase
    {
        ILabelService _labelService;

        public NewLabelPageViewModel(IItemService itemService, ILabelService labelService, ISettingsService settingsService): base(itemService, settingsService)
        {
            _labelService = labelService;
        }

        #region UC Props

        public override string DeliveryDateText => Resources.Localization.LabelingDate;

        public bool IsDateChangeEnabled => true;


        #endregion

        #region Public Props
        DateTime _chosenDate = DateTime.Now;
        /// <summary>
        /// A value equal to the current one is ignored, and so is any value set before an order is
        /// loaded. Otherwise the value is stored in local time (an unspecified value, as the picker
        /// gives, is taken as local) on both the field and the order's
        /// DeliveryDate, and the order is saved at once. Every accepted change, including the one
        /// made by RefreshUI, is therefore persisted.
        /// </summary>
        public DateTime ChosenDate
        {
            get => _chosenDate;
            set
            {
                if (_chosenDate == value || _currentOrder == null)
                {
                    return;
                }

                _chosenDate = new DateTimeOffset(value).LocalDateTime;
                _currentOrder.DeliveryDate = _chosenDate;
                _labelService.UpdateLabelOrder(_currentOrder as LabelOrder);
                RaisePropertyChanged(() => ChosenDate);

            }
        }


        /// <summary>
        /// The list is built fresh from the current order's rows on every read and is never stored.
        /// An empty collection is returned when no order is loaded.
        /// </summary>
        public override ObservableCollection<IItemListItem> ItemsListSource
        {
            get
            {
                var itemList = new ObservableCollection<IItemListItem>();

                if (_currentOrder == null)
                {
                    return itemList;
                }

                for (int i = 0; i < _currentOrder.Rows.Count; i++)
                {
                    var row = _currentOrder.Rows[i];
                    // A NonExistingItem shows the localized unknown item title, and an empty
                    // description falls back to the item Id. For example, a row with no
                    // description and Id 123 is listed as 123.
                    var rowDescription = row.Item.Description;
                    if (row.Item is NonExistingItem)
                    {
                        rowDescription = Resources.Localization.UnknownItemTitle;
                    }

                    if (string.IsNullOrEmpty(rowDescription))
                    {
                        rowDescription = row.Item.Id;
                    }

                    var barcode = row.Item.Id;

                    // The image is the images base path followed by the ItemId when item images
                    // are enabled, and empty otherwise.
                    var image = !_settingsService.UseItemImages ? string.Empty : _settingsService.ImagesBasePath + row.Item.ItemId;
                    IItemListItem workListItem = new InventoryLabelListItemViewModel(rowDescription, image, row.Quantity, row, barcode, _settingsService.IsLabelQuantityVisible);
                    itemList.Add(workListItem);
                }

                return itemList;
            }

            // The assigned value is discarded. The setter only raises a change, so bindings read
            // the getter again and get a rebuilt list.
            set
            {
                RaisePropertyChanged(() => ItemsListSource);
            }
        }

        #endregion

        protected override void DeleteItemFromOrder(IBaseOrder currentOrder, IBaseRow row)
        {
            _labelService.DeleteRowFromOrder(_currentOrder as LabelOrder, row as LabelRow);
        }

        #region Navigation
        /// <summary>
        /// Only a LabelOrder is accepted; any other data returns false and leaves the page without
        /// an order.
        /// </summary>
        public override Task InitializeAsync(object navigationData)
        {
            if (navigationData is LabelOrder)
            {
                _currentOrder = (LabelOrder)navigationData;
                RefreshUI();

                return Task.FromResult(true);
            }
            return Task.FromResult(false);
        }

        #endregion

        #region Order Logic

        /// <summary>
        /// ChosenDate is assigned last because its setter does nothing until the order is loaded.
        /// </summary>
        private void RefreshUI()
        {
            ItemsListSource = null;
            NumberOfItems = _currentOrder.Rows.Count.ToString();
            ChosenDate = _currentOrder.DeliveryDate.LocalDateTime;
        }
        #endregion

        #region On Tap

        /// <summary>
        /// With no order loaded, a tap does nothing. When a temporary value is pending,
        /// WarnOnDoubleTap decides whether the selected row's pending quantity is saved.
        /// </summary>
        protected override async void IconizedButtonTap()
        {
            if (_currentOrder == null)
            {
                return;
            }

            if (_temporaryNewQuantity < 0 && _temporaryNewPrice == -1) // no temporary value entered, fire scanning instead
            {
                ProductDetailVisible = false;
                await NavigationService.NavigateToAsync<BarcodeScannerPageViewModel>(new LabelingScannerActions(_currentOrder, _itemService, _labelService, _settingsService, DialogService), false);
            }
            else
            {

                if (await WarnOnDoubleTap(_selectedItem.ParentItem))
                {
                    SaveTemporaryQuantity();
                }
            }
        }

        #endregion

        #region CRUD

        protected override void SaveToDataBase()
        {
            _labelService.SaveLabelRow(_selectedItem.ParentItem as LabelRow);
        }

        protected override void AddSearchRow(BusinessLogic.SearchRow row)
        {
            _labelService.AddOrderRowToOrder(_currentOrder as LabelOrder, row.ToLabelRow(), true);
        }

        #endregion
    }
}
