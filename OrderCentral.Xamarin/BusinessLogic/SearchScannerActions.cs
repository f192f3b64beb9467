/*
 * Handles barcode scans on the search screen, where a scan picks an item instead of adding it to
 * an order. A recognized barcode becomes a SearchRow, which is published through MessagingCenter
 * before the page navigates back. The order-editing hooks inherited from GenericScannerActions are
 * empty here, and saving completes at once with true.
 */
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Interfaces;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Services.DialogService;
using OrderCentral.Xamarin.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.BusinessLogic
{
    internal class SearchScannerActions : GenericScannerActions<SearchListItem>
    {
        public SearchScannerActions(IBaseOrder currentOrder, IItemService itemService,
         ISettingsService settingsService, IDialogService dialogService)
             : base(currentOrder, itemService, settingsService, dialogService)
        {
        }

        public override void DeleteRowFromOrder(IBaseRow row)
        {
            // do nothing
        }

        public override void OnBarcodeRecognized(string barcode)
        {
            var item = _itemService.Get(barcode);
            var quantity = 1;
            
            // A barcode with no matching item still yields a row: a NonExistingItem whose Id and
            // ItemId are both the barcode and whose description is the localized unknown-item
            // title.
            if (item == null)
            {
                item = new NonExistingItem
                {
                    ItemId = barcode,
                    Id = barcode,
                    Description = Localization.UnknownItemTitle
                };
            }

            _currentItem = new SearchRow
            {
                Created = DateTime.Now,
                IsUpdatingQty = false,
                Item = item,
                ItemId = item.Id,
                Quantity = quantity
            };

            // Subscribers to "SearchScanItemSelected" receive the row before navigation starts.
            // The cast holds because _currentItem was just set to a SearchRow.
            MessagingCenter.Send<object, SearchRow>(this, "SearchScanItemSelected", (SearchRow)_currentItem);

            // Navigation back is marshalled to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                _scannerInterface.NavigationGoBack();
            });
        }

        public override void SetSelectedDate(DateTime newDate)
        {
            // do nothing
        }

        public override void UpdateDisplayedItemsList()
        {
            // nothing
        }

        protected override Task SaveCurrentItem()
        {
            return Task.FromResult(true);
        }
    }
}
