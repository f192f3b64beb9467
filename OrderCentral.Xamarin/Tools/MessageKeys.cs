/*
 * String keys for MessagingCenter messages, so senders and subscribers share one spelling.
 * MessagingCenter matches on a key's value, not on its field name.
 */
namespace OrderCentral.Xamarin.Constants
{
    public class MessageKeys
    {
        /// <summary>
        /// Changing a value breaks matching with any code that writes the key as a literal string
        /// instead of using the constant.
        /// </summary>
        public const string MessagesPulled = "MessagesPulled";
        public const string PullMessagesStarted = "PullMessagesStarted";
        public const string PullMessages = "PullMessages";
        public const string UpdateMessageViewEvent = "UpdateMessageViewEvent";
        public const string NotificationReceived = "NotificationReceived";
        public const string OrderRowSelected = "OrderRowSelected";
        public const string DeliveryRowSelected = "DeliveryRowSelected";
        public const string UpdateMessageView = "UpdateMessageView";
        public const string UpdateDeliveryView = "UpdateDeliveryView";
        public const string MessageRowSelected = "MessageRowSelected";
        public const string ItemWasSet = "ItemWasSet";
        public const string OrderRowQuantityChanged = "OrderRowQuantityChanged";
        public const string ItemDetailCardWasClosed = "ItemDetailCardWasClosed";
        public const string NewOrderRowQuantityWasSaved = "NewOrderRowQuantityWasSaved";
        public const string ScannerButtonTapped = "ScannerButtonTapped";
        public const string ScannerButtonTappedCustomRenderer = "ScannerButtonTappedCustomRenderer";
        /// <summary>
        /// The value's spelling differs from the field name, so anything matching by literal string
        /// must use the value exactly as written.
        /// </summary>
        public const string BarcodeRecognized = "BarcodeRecoginized";
        public const string ScannerPageBackPressed = "ScannerPageBackPressed";
        public const string ShowProductDetailDialog = "ShowProductDetailDialog";
        public const string HideProductDetailDialog = "HideProductDetailDialog";
        public const string ItemDetailRequestQuantityFocus = "ItemDetailRequestQuantityFocus";
        public const string SearchScanItemSelected = "SearchScanItemSelected";
        public const string HideKeyboard = "HideKeyboard";
        public const string  GenericTabbedPageButtonTapped = "GenericTabbedPageButtonTapped";
        public const string  SingleTabPageOrderButtonTapped = "SingleTabPageOrderButtonTapped";

        //login stuff etc
        public const string UserHasLoggedIn = "UserHasLoggedIn";
        public const string UserRolesFetched = "UserRolesFetched";
        public const string MessagesFetched = "MessagesFetched";

        //page navigation
        public const string  SetGenericTabPageVMType = "SetGenericTabPageVMType";
        /// <summary>
        /// A separate key from SetGenericTabPageVMType; because matching is by the exact string,
        /// subscribing to one does not receive the other.
        /// </summary>
        public const string SetGenericTabPageVMTypeSetDone = "SetGenericTabPageVMTypeSetDone";
        public const string MessageSet = "MessageSet";
        public const string OrderLabelTitleSet = "OrderLabelTitleSet";
        public const string OrderLabelInventorySelected = "OrderLabelInventorySelected";
        public const string ItemPriceChanged = "ItemPriceChanged";
        public const string PresentMasterMenu = "PresentMasterMenu";
        public const string ScannerCleanup = "ScannerCleanup";
        public const string NumericEntrySelectAll = "NumericEntrySelectAll";
        public const string SentOrderSelected = "SentOrderSelected";
        public const string SentInventorySelected = "SentInventorySelected";
        public const string ShowSentTab = "ShowSentTab";
        public const string NumericEntryLostFocus = "NumericEntryLostFocus";
        public const string BarcodeScannerPageSend = "BarcodeScannerPageSend";
        public const string MessageSelected = "MessageSelected";
    }
}
