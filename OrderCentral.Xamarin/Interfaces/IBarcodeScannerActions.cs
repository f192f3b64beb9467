/*
 * Holds the mode-specific logic behind a scanner page. Initialize hands over the page's
 * IBarcodeScanner. The page then forwards scan results, button presses and quantity, price and
 * date edits to these methods, and reads back the button appearance, title, item count and date
 * text. CurrentOrder and CurrentItem expose the order and the row being edited.
 */
using OrderCentral.Xamarin.Domain.Models.Base;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.Interfaces
{
    public interface IBarcodeScannerActions
    {
        void Initialize(IBarcodeScanner scannerViewModel);
        void OnBarcodeRecognized(string barcode);
        void OnBarcodeNotRecognized();
        Task<bool> OnScanButtonPressed();
        string GetScanButtonIcon();
        string GetScanButtonText();
        string GetScanPageTitle();
        Color GetScanButtonColor();
        void OnDismissItemClicked();
        void OnQuantityChanged(double newQuantity);
        void OnPriceChanged(double newPrice);
        int GetNumberOfItems();
        DateTime GetSelectedDate();
        void SetSelectedDate(DateTime newDate);
        string GetDateText();
        void OnBackButtonPressed();
        void UpdateDisplayedItemsList();
        IBaseOrder CurrentOrder { get; }
        IBaseRow CurrentItem { get; set; }
        void DeleteRowFromOrder(IBaseRow row);
    }
}
