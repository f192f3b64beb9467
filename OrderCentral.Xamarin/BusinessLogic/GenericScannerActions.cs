/*
 * Holds the scan workflow shared by the order, inventory and labeling screens. A recognized
 * barcode becomes a pending row in _currentItem, and the user edits its quantity or price.
 * Pressing the scan button then runs the subclass's SaveCurrentItem, which runs the warning
 * prompts below before storing or dropping the row. _scanText records which button state is
 * showing and drives both the button text and its colour. Initialize must be called with the
 * scanner view model before any member that touches _scannerInterface, because the constructor
 * leaves it unset.
 */
using System;
using System.Threading.Tasks;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Domain.Models.Inventory;
using OrderCentral.Xamarin.Domain.Models.Label;
using OrderCentral.Xamarin.Interfaces;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Services.DialogService;
using OrderCentral.Xamarin.Tools;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.BusinessLogic
{
    /// <summary>
    /// Use this as base class for all business logic classes dealing with scanning and order/inventory/labels.. put common code logic here
    /// </summary>
    /// <typeparam name="TListItemType">Type of List item to provide to the interface</typeparam>
    public abstract class GenericScannerActions<TListItemType> : IBarcodeScannerActions where TListItemType : IItemListItem, new()
    {
        protected IBaseOrder _currentOrder;
        protected IBarcodeScanner _scannerInterface;
        /// <summary>
        /// The pending, unsaved row. Null means nothing is being edited, which is what
        /// OnBackButtonPressed and OnScanButtonPressed test for.
        /// </summary>
        protected IBaseRow _currentItem;
        protected IItemService _itemService;
        protected ISettingsService _settingsService;
        protected IDialogService _dialogService;

        public GenericScannerActions(IBaseOrder currentOrder, IItemService itemService, ISettingsService settingsService, IDialogService dialogService)
        {
            _currentOrder = currentOrder;
            _itemService = itemService;
            _settingsService = settingsService;
            _dialogService = dialogService;
        }

        public IBaseOrder CurrentOrder => _currentOrder;

        public abstract void OnBarcodeRecognized(string barcode);

        public abstract void SetSelectedDate(DateTime newDate);

        protected abstract Task SaveCurrentItem();

        public abstract void UpdateDisplayedItemsList();

        public abstract void DeleteRowFromOrder(IBaseRow row);

        /// <summary>
        /// Setting it marks the row as an update of an existing row and switches the button to the
        /// update-and-scan text. Both the value and _scannerInterface must be non-null at that
        /// point.
        /// </summary>
        public IBaseRow CurrentItem
        {
            get => _currentItem;
            set
            {
                _currentItem = value;
                _currentItem.IsUpdatingQty = true;
                _scanText = Localization.UpdateAndScan;
                _scannerInterface.Text = _scanText;
            }
        }

        /// <summary>
        /// Button state, starting at ScanNow. GetScanButtonColor compares it against the ScanNow
        /// and SavenAndScan texts, so any other text shows as orange.
        /// </summary>
        protected string _scanText = Localization.ScanNow;

        #region Warnings

        /// <summary>
        /// Asks only when the quantity is 99 or more and the setting is on. For example, 98 passes
        /// silently, while 150 prompts and returns the user's answer; false tells the caller not to
        /// store the row.
        /// </summary>
        protected virtual async Task<bool> WarnOnBigQuantity()
        {
            // if quantity is small just return true
            if (_currentItem.Quantity < ConstantDefinitions.WarnOnQuantity)
                return true;

            // if quantity is big but settings are don't care, just return true
            if (!_settingsService.ShouldWarnOnBigQuantity)
                return true;

            // if the quantity is big and the setting is to warn give warning to user

            // if not canceld return true otherwise return false
            if (await _dialogService.ShowConfirmAsync(Localization.BigQuantityMessage, Localization.BigQuantityTitle,
                Localization.Yes, Localization.No))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Looks for two equal neighbouring characters, first in the quantity and then in the price
        /// of label and inventory rows. The price is checked only when the quantity showed no
        /// repeat. Once the quantity prompt has been answered, that answer is returned directly.
        /// </summary>
        protected virtual async Task<bool> WarnOnDoubleTap()
        {
            // warnings disabled in settings so warning is not relevant
            if (!_settingsService.ShouldWarnOnDoubleTap)
            {
                return true;
            }

            // convert quantity to string and check the numbers
            var text = _currentItem.Quantity.ToString("#.###");
            var foundDuplicates = false;
            for (var i = 0; i < text.Length - 1; i++)
            {
                if (text[i] == text[i + 1])
                {
                    foundDuplicates = true;
                }
            }

            if (foundDuplicates)
            {
                // if not canceld return true otherwise return false
                if (await _dialogService.ShowConfirmAsync(Localization.WarnOnDoubleTapMessage, Localization.WarnOnDoubleTapTitle,
                    Localization.Yes, Localization.No))
                {
                    return true;
                }

                return false;
            }

            // check the stuff for double taps on the price in case of labeling or inventory
            text = null;
            // Order rows match neither type, so text stays null and the method returns true below
            // without a price check.
            if (_currentItem is LabelRow labelRow)
            {
                // A null price becomes an empty string, which also skips the check. A price of
                // 2.55 formats as "2.55", and its "55" triggers the prompt.
                if (labelRow.Price.HasValue)
                    text = labelRow.Price.Value.ToString("#.##");
                else
                    text = "";
            }
            else if (_currentItem is InventoryRow inventoryRow)
            {
                if (inventoryRow.Price.HasValue)
                    text = inventoryRow.Price.Value.ToString("#.##");
                else
                    text = "";
            }


            if (string.IsNullOrEmpty(text))
            {
                // empty means price is not specified.. so dont warn
                return true;
            }

            foundDuplicates = false;
            for (var i = 0; i < text.Length - 1; i++)
            {
                if (text[i] == text[i + 1])
                {
                    foundDuplicates = true;
                }
            }

            if (foundDuplicates)
            {
                // if not canceld return true otherwise return false
                if (await _dialogService.ShowConfirmAsync(Localization.WarnOnDoubleTapMessage, Localization.WarnOnDoubleTapTitle,
                    Localization.Yes, Localization.No))
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Prompts only when the row's item is the NonExistingItem placeholder made for an unknown
        /// barcode. A null item or a known item passes without a question.
        /// </summary>
        protected virtual async Task<bool> WarnOnNonExisting()
        {
            if (_currentItem.Item == null || !(_currentItem.Item is NonExistingItem))
            {
                return true;
            }

            // if not canceld return true otherwise return false
            if (await _dialogService.ShowConfirmAsync(Localization.WarnOnNonExistingMessage, Localization.WarnOnNonExistingTitle,
                Localization.Yes, Localization.No))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region IBarcodeScannerActions

        public virtual string GetDateText()
        {
            return Localization.DeliveryDate;
        }

        public virtual int GetNumberOfItems()
        {
            return _currentOrder.Rows.Count;
        }

        /// <summary>
        /// ScanNow maps to the "Blue" resource and SavenAndScan to "Green"; anything else, such as
        /// the update text, maps to "Orange". The application resources must define all three keys.
        /// </summary>
        public virtual Color GetScanButtonColor()
        {
            if (_scanText == Localization.ScanNow)
                return (Color)global::Xamarin.Forms.Application.Current.Resources["Blue"];
            if (_scanText == Localization.SavenAndScan)
                return (Color)global::Xamarin.Forms.Application.Current.Resources["Green"];
            return (Color)global::Xamarin.Forms.Application.Current.Resources["Orange"];
        }

        public virtual string GetScanButtonIcon()
        {
            return "\uF02A";
        }

        public virtual string GetScanButtonText()
        {
            return _scanText;
        }

        public virtual string GetScanPageTitle()
        {
            return Localization.NewOrder;
        }

        public virtual DateTime GetSelectedDate()
        {
            return _currentOrder.DeliveryDate.LocalDateTime;
        }

        public virtual void Initialize(IBarcodeScanner scannerViewModel)
        {
            _scannerInterface = scannerViewModel;
        }

        /// <summary>
        /// With no pending row it navigates back at once. Otherwise Yes runs the subclass save,
        /// including its warnings, and then navigates back whatever the save decided. No drops the
        /// row and goes back.
        /// </summary>
        public virtual async void OnBackButtonPressed()
        {
            if (_currentItem == null)
            {
                _scannerInterface.NavigationGoBack();
            }
            else
            {
                _scannerInterface.ShowQuestionDialog(Localization.WouldYouLikeToSave, Localization.SaveCurrentQuantity,
                    Localization.Yes, Localization.No,
                    async () => { await SaveCurrentItem(); _scannerInterface.NavigationGoBack(); },
                    () => { _currentItem = null; _scannerInterface.NavigationGoBack(); });
            }
        }

        /// <summary>
        /// Resets only the shown text, via the main thread. _scanText and any pending row are left
        /// as they are.
        /// </summary>
        public virtual void OnBarcodeNotRecognized()
        {
            Device.BeginInvokeOnMainThread(() => { _scannerInterface.Text = Localization.ScanNow; });
        }

        /// <summary>
        /// Clears the pending row and the stored button state but does not push the text to
        /// _scannerInterface. The next SetScanButton call or CurrentItem assignment does that.
        /// </summary>
        public virtual void OnDismissItemClicked()
        {
            _currentItem = null;
            _scanText = Localization.ScanNow;
        }

        public virtual void OnQuantityChanged(double newQuantity)
        {
            SetNewQuantity(newQuantity);
        }

        public virtual void OnPriceChanged(double newPrice)
        {
            SetNewPrice(newPrice);
        }

        /// <summary>
        /// Adds to the pending row's quantity without the sign check that SetNewQuantity makes. It
        /// requires a pending row.
        /// </summary>
        protected void IncreaseQuantity(double increaseBy)
        {
            _currentItem.Quantity += increaseBy;
        }

        /// <summary>
        /// Negative values are ignored and the old quantity stays; zero is accepted.
        /// </summary>
        protected void SetNewQuantity(double newQuantity)
        {
            // currently we cant accept negative prices or quantities
            if (newQuantity < 0)
            {
                return;
            }

            _currentItem.Quantity = newQuantity;
        }

        /// <summary>
        /// A negative input means "no price": -1 clears the nullable Price, while 0 stores 0. Only
        /// inventory and label rows have a price, so order rows are left untouched.
        /// </summary>
        protected void SetNewPrice(double newPrice)
        {
            // Eventhough it is a double, the Price is nullable since it is optional, using negative to set it to null
            if (newPrice < 0)
            {
                if (_currentItem is InventoryRow inventoryRow)
                {
                    inventoryRow.Price = null;
                }
                else if (_currentItem is LabelRow labelRow)
                {
                    labelRow.Price = null;
                }
            }
            else
            {
                if (_currentItem is InventoryRow inventoryRow)
                {
                    inventoryRow.Price = newPrice;
                }
                else if (_currentItem is LabelRow labelRow)
                {
                    labelRow.Price = newPrice;
                }
            }
        }

        /// <summary>
        /// With a pending row it saves first. A null CurrentItem afterwards means the save stored
        /// or discarded the row, so the list and button are refreshed. If the save returned early
        /// and kept the row, nothing else changes. The result is always true.
        /// </summary>
        public virtual async Task<bool> OnScanButtonPressed()
        {
            if (_currentItem != null)
            {
                await SaveCurrentItem();

                if (CurrentItem == null)
                {
                    UpdateDisplayedItemsList();
                    SetScanButton(Localization.ScanNow);
                }
            }
            else
            {
                SetScanButton(Localization.ScanNow);
            }

            return true;
        }

        /// <summary>
        /// Stores the text before marshalling the UI update to the main thread, so
        /// GetScanButtonColor already sees the new state.
        /// </summary>
        protected virtual void SetScanButton(string text)
        {
            _scanText = text;
            Device.BeginInvokeOnMainThread(() => { _scannerInterface.Text = text; });
        }

        #endregion
    }
}
