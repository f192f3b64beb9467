/*
 * Describes the scanner page view model as seen by scanner actions: bound button text, icon,
 * colour and item list, an item-detail dialog, message and yes/no dialogs, and back navigation.
 * SearchScannerActions calls the back navigation on the main thread.
 */
using OrderCentral.Xamarin.Domain.Models.Base;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.Interfaces
{
    public interface IBarcodeScanner
    {
        void ShowItemDetailDialog(IBaseRow item, bool requestQuantityFocus);
        void CloseItemDetailDialog();

        string Text { get; set; }
        string Icon { get; set; }
        ObservableCollection<IItemListItem> ListItems { get; set; }
        Color ButtonColor { set; get; }

        void ShowDialog(string text, string title, string okButtonText);
        void NavigationGoBack();
        void ShowQuestionDialog(string title, string message, string yes, string no, System.Action onAcceptedAction, System.Action onNotAcceptedAction);
    }
}
