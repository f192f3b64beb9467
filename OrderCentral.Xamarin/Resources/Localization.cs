/*
 * Strongly typed access to the app's localized strings (Localization.resx and its cultures).
 */
using System.Globalization;
using System.Resources;

namespace OrderCentral.Xamarin.Resources
{
    public class Localization
    {
        /// <summary>
        /// Stays null until the ResourceManager getter first builds it; after that the same
        /// instance serves every lookup.
        /// </summary>
        static ResourceManager resourceManager;

        /// <summary>
        /// The base name must match the name of the embedded Localization.resx resource;
        /// culture-specific satellite resources are found under this same name.
        /// </summary>
        public static ResourceManager ResourceManager =>
            resourceManager ?? (resourceManager = new ResourceManager("OrderCentral.Xamarin.Resources.Localization", typeof(Localization).Assembly));

        /// <summary>
        /// Null by default, and then GetString uses the current thread's CurrentUICulture. Setting
        /// it forces one culture for every property below, whatever the thread culture is.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// Each property looks up its key on every read and caches nothing, so a change to Culture
        /// shows on the next read. A key missing only in a culture falls back to the neutral
        /// resource, and a key missing from all of them gives null.
        /// </summary>
        public static string AdvancedSettings => ResourceManager.GetString("AdvancedSettings", Culture);
        public static string All => ResourceManager.GetString("All", Culture);
        public static string ArticleNumber => ResourceManager.GetString("ArticleNumber", Culture);
        public static string ArticleQuantityUpdated => ResourceManager.GetString("ArticleQuantityUpdated", Culture);
        /// <summary>
        /// This title and message pair is read as two separate keys; each must exist in the resx on
        /// its own.
        /// </summary>
        public static string BigQuantityMessage => ResourceManager.GetString("BigQuantityMessage", Culture);
        public static string BigQuantityTitle => ResourceManager.GetString("BigQuantityTitle", Culture);
        public static string Cancel => ResourceManager.GetString("Cancel", Culture);
        public static string Close => ResourceManager.GetString("Close", Culture);
        public static string CreateNew => ResourceManager.GetString("CreateNew", Culture);
        /// <summary>
        /// The three CreateNew…WhenExists pairs below, for inventory, label and order, each have a
        /// Text key and a Title key.
        /// </summary>
        public static string CreateNewInventoryWhenExistsText => ResourceManager.GetString("CreateNewInventoryWhenExistsText", Culture);
        public static string CreateNewInventoryWhenExistsTitle => ResourceManager.GetString("CreateNewInventoryWhenExistsTitle", Culture);
        public static string CreateNewLabelWhenExistsText => ResourceManager.GetString("CreateNewLabelWhenExistsText", Culture);
        public static string CreateNewLabelWhenExistsTitle => ResourceManager.GetString("CreateNewLabelWhenExistsTitle", Culture);
        public static string CreateNewOrderWhenExistsText => ResourceManager.GetString("CreateNewOrderWhenExistsText", Culture);
        public static string CreateNewOrderWhenExistsTitle => ResourceManager.GetString("CreateNewOrderWhenExistsTitle", Culture);
        public static string CreateOrder => ResourceManager.GetString("CreateOrder", Culture);
        public static string CustomerNumber => ResourceManager.GetString("CustomerNumber", Culture);
        public static string DateSent => ResourceManager.GetString("DateSent", Culture);
        public static string Delete => ResourceManager.GetString("Delete", Culture);
        /// <summary>
        /// The key is a string literal, not nameof, so renaming a property keeps the lookup
        /// working, while renaming the resx entry breaks it and the property then returns null.
        /// </summary>
        public static string DeleteItemConfirmationText => ResourceManager.GetString("DeleteItemConfirmationText", Culture);
        public static string DeleteItemConfirmationTitle => ResourceManager.GetString("DeleteItemConfirmationTitle", Culture);
        public static string DeleteTemplateMessage => ResourceManager.GetString("DeleteTemplateMessage", Culture);
        public static string DeleteTemplateTitle => ResourceManager.GetString("DeleteTemplateTitle", Culture);
        public static string Deliveries => ResourceManager.GetString("Deliveries", Culture);
        public static string DeliveriesContain => ResourceManager.GetString("DeliveriesContain", Culture);
        public static string DeliveryDate => ResourceManager.GetString("DeliveryDate", Culture);
        public static string DeliveryDateText => ResourceManager.GetString("DeliveryDateText", Culture);
        /// <summary>
        /// EnterPIN, PIN, WrongPinMessage and WrongPinTitle are separate keys and are looked up one
        /// by one.
        /// </summary>
        public static string EnterPIN => ResourceManager.GetString("EnterPIN", Culture);
        public static string EstimatedDelivery => ResourceManager.GetString("EstimatedDelivery", Culture);
        public static string FailedRowsText => ResourceManager.GetString("FailedRowsText", Culture);
        public static string Favourites => ResourceManager.GetString("Favourites", Culture);
        public static string FreightClass => ResourceManager.GetString("FreightClass", Culture);
        public static string Information => ResourceManager.GetString("Information", Culture);
        public static string InvalidLoginOrPassword => ResourceManager.GetString("InvalidLoginOrPassword", Culture);
        public static string Inventory => ResourceManager.GetString("Inventory", Culture);
        public static string InventoryDataNotCompleted => ResourceManager.GetString("InventoryDataNotCompleted", Culture);
        public static string InventoryDate => ResourceManager.GetString("InventoryDate", Culture);
        /// <summary>
        /// Each "…DateSending" key is its own resx entry, apart from the matching "…Date" key above
        /// it.
        /// </summary>
        public static string InventoryDateSending => ResourceManager.GetString("InventoryDateSending", Culture);
        public static string InventoryId => ResourceManager.GetString("InventoryId", Culture);
        public static string InventoryName => ResourceManager.GetString("InventoryName", Culture);
        public static string InventoryNameConfirmationTitle => ResourceManager.GetString("InventoryNameConfirmationTitle", Culture);
        public static string InventoryPersonName => ResourceManager.GetString("InventoryPersonName", Culture);
        public static string InventorySendConfirm => ResourceManager.GetString("InventorySendConfirm", Culture);
        public static string InventorySendTitle => ResourceManager.GetString("InventorySendTitle", Culture);
        public static string InventorySentSuccesful => ResourceManager.GetString("InventorySentSuccesful", Culture);
        public static string InventorySetup => ResourceManager.GetString("InventorySetup", Culture);
        public static string ItemsInPack => ResourceManager.GetString("ItemsInPack", Culture);
        public static string LabelId => ResourceManager.GetString("LabelId", Culture);
        public static string LabelSendConfirm => ResourceManager.GetString("LabelSendConfirm", Culture);
        public static string LabelSendTitle => ResourceManager.GetString("LabelSendTitle", Culture);
        public static string Labeling => ResourceManager.GetString("Labeling", Culture);
        public static string LabelingDate => ResourceManager.GetString("LabelingDate", Culture);
        public static string LabelingDateSending => ResourceManager.GetString("LabelingDateSending", Culture);
        public static string LoadCarriers => ResourceManager.GetString("LoadCarriers", Culture);
        public static string LoginButton => ResourceManager.GetString("LoginButton", Culture);
        public static string LoginFailed => ResourceManager.GetString("LoginFailed", Culture);
        public static string Menu => ResourceManager.GetString("Menu", Culture);
        public static string Messages => ResourceManager.GetString("Messages", Culture);
        public static string NewInventory => ResourceManager.GetString("NewInventory", Culture);
        public static string NewLabel => ResourceManager.GetString("NewLabel", Culture);
        public static string NewOrder => ResourceManager.GetString("NewOrder", Culture);
        public static string NextDelivery => ResourceManager.GetString("NextDelivery", Culture);
        public static string No => ResourceManager.GetString("No", Culture);
        public static string NoDeliveries => ResourceManager.GetString("NoDeliveries", Culture);
        public static string NoMessages => ResourceManager.GetString("NoMessages", Culture);
        public static string NumberOfItems => ResourceManager.GetString("NumberOfItems", Culture);
        public static string OK => ResourceManager.GetString("OK", Culture);
        public static string Ongoing => ResourceManager.GetString("Ongoing", Culture);
        public static string OrderDeliveryDateInPast => ResourceManager.GetString("OrderDeliveryDateInPast", Culture);
        public static string OrderId => ResourceManager.GetString("OrderId", Culture);
        public static string OrderSendConfirm => ResourceManager.GetString("OrderSendConfirm", Culture);
        /// <summary>
        /// The OrderSendConfirmation… keys below share one prefix but are looked up one by one;
        /// there is no grouping in the ResourceManager.
        /// </summary>
        public static string OrderSendConfirmationDoYouWantToCreateTemplate => ResourceManager.GetString("OrderSendConfirmationDoYouWantToCreateTemplate", Culture);
        public static string OrderSendConfirmationDoYouWantToDeleteTemplate => ResourceManager.GetString("OrderSendConfirmationDoYouWantToDeleteTemplate", Culture);
        public static string OrderSendConfirmationDoYouWantToModifyTemplate => ResourceManager.GetString("OrderSendConfirmationDoYouWantToModifyTemplate", Culture);
        public static string OrderSendConfirmationNotModified => ResourceManager.GetString("OrderSendConfirmationNotModified", Culture);
        public static string OrderSendConfirmationResendOrderMessage => ResourceManager.GetString("OrderSendConfirmationResendOrderMessage", Culture);
        public static string OrderSendConfirmationResendOrderTitle => ResourceManager.GetString("OrderSendConfirmationResendOrderTitle", Culture);
        public static string OrderSendConfirmationTemplateCreated => ResourceManager.GetString("OrderSendConfirmationTemplateCreated", Culture);
        public static string OrderSendConfirmationTemplateDeleted => ResourceManager.GetString("OrderSendConfirmationTemplateDeleted", Culture);
        public static string OrderSendConfirmationTemplateModified => ResourceManager.GetString("OrderSendConfirmationTemplateModified", Culture);
        public static string OrderSendConfirmationTemplateNamePlaceholder => ResourceManager.GetString("OrderSendConfirmationTemplateNamePlaceholder", Culture);
        public static string OrderSendConfirmationTemplateNotDeleted => ResourceManager.GetString("OrderSendConfirmationTemplateNotDeleted", Culture);
        public static string OrderSendConfirmationTemplateTitle => ResourceManager.GetString("OrderSendConfirmationTemplateTitle", Culture);
        /// <summary>
        /// OrderSendTitle and OrderSendConfirm are separate keys from the OrderSendConfirmation…
        /// group above.
        /// </summary>
        public static string OrderSendTitle => ResourceManager.GetString("OrderSendTitle", Culture);
        public static string OrderedItems => ResourceManager.GetString("OrderedItems", Culture);
        public static string Orders => ResourceManager.GetString("Orders", Culture);
        public static string Other => ResourceManager.GetString("Other", Culture);
        public static string PIN => ResourceManager.GetString("PIN", Culture);
        public static string Password => ResourceManager.GetString("Password", Culture);
        public static string PasswordCannotBeEmpty => ResourceManager.GetString("PasswordCannotBeEmpty", Culture);
        public static string Price => ResourceManager.GetString("Price", Culture);
        public static string Quantity => ResourceManager.GetString("Quantity", Culture);
        public static string Rows => ResourceManager.GetString("Rows", Culture);
        public static string Save => ResourceManager.GetString("Save", Culture);
        public static string SaveCurrentQuantity => ResourceManager.GetString("SaveCurrentQuantity", Culture);
        /// <summary>
        /// The key is written exactly as shown here, and the resx entry must have the same spelling
        /// for the lookup to succeed.
        /// </summary>
        public static string SavenAndScan => ResourceManager.GetString("SavenAndScan", Culture);
        public static string ScanNow => ResourceManager.GetString("ScanNow", Culture);
        public static string SearchBarPlaceholder => ResourceManager.GetString("SearchBarPlaceholder", Culture);
        public static string SearchPageTitle => ResourceManager.GetString("SearchPageTitle", Culture);
        public static string SendingFailed => ResourceManager.GetString("SendingFailed", Culture);
        public static string SendingOrder => ResourceManager.GetString("SendingOrder", Culture);
        public static string SendingSucceeded => ResourceManager.GetString("SendingSucceeded", Culture);
        public static string Sent => ResourceManager.GetString("Sent", Culture);
        public static string ServerAddress => ResourceManager.GetString("ServerAddress", Culture);
        public static string Settings => ResourceManager.GetString("Settings", Culture);
        public static string SettingsLogInConfirm => ResourceManager.GetString("SettingsLogInConfirm", Culture);
        public static string ShowMore => ResourceManager.GetString("ShowMore", Culture);
        /// <summary>
        /// As for every property here, the value comes from GetString with Culture, so null Culture
        /// means the thread's UI culture.
        /// </summary>
        public static string StatusOfYourDelivery => ResourceManager.GetString("StatusOfYourDelivery", Culture);
        public static string SuccessfulSent => ResourceManager.GetString("SuccessfulSent", Culture);
        public static string TemplateCreationFailed => ResourceManager.GetString("TemplateCreationFailed", Culture);
        public static string Today => ResourceManager.GetString("Today", Culture);
        public static string Tomorrow => ResourceManager.GetString("Tomorrow", Culture);
        public static string UnknownItemInOrderQuestion => ResourceManager.GetString("UnknownItemInOrderQuestion", Culture);
        public static string UnknownItemTitle => ResourceManager.GetString("UnknownItemTitle", Culture);
        public static string Update => ResourceManager.GetString("Update", Culture);
        public static string UpdateAndScan => ResourceManager.GetString("UpdateAndScan", Culture);
        /// <summary>
        /// Like every other property, this one reads the resource again on each access; callers
        /// that need a fixed value should keep the string themselves.
        /// </summary>
        public static string UpdateAvailable => ResourceManager.GetString("UpdateAvailable", Culture);
        public static string UpdateProgressText => ResourceManager.GetString("UpdateProgressText", Culture);
        public static string UseItemImages => ResourceManager.GetString("UseItemImages", Culture);
        public static string Version => ResourceManager.GetString("Version", Culture);
        /// <summary>
        /// The Warn… keys below come in Text, Message and Title forms, and each form is a separate
        /// resx entry.
        /// </summary>
        public static string WarnBigInventoryText => ResourceManager.GetString("WarnBigInventoryText", Culture);
        public static string WarnBigPriceText => ResourceManager.GetString("WarnBigPriceText", Culture);
        public static string WarnOnDoubleTapMessage => ResourceManager.GetString("WarnOnDoubleTapMessage", Culture);
        public static string WarnOnDoubleTapTitle => ResourceManager.GetString("WarnOnDoubleTapTitle", Culture);
        public static string WarnOnNonExistingMessage => ResourceManager.GetString("WarnOnNonExistingMessage", Culture);
        public static string WarnOnNonExistingTitle => ResourceManager.GetString("WarnOnNonExistingTitle", Culture);
        public static string Warning => ResourceManager.GetString("Warning", Culture);
        public static string Warnings => ResourceManager.GetString("Warnings", Culture);
        public static string WouldYouLikeToSave => ResourceManager.GetString("WouldYouLikeToSave", Culture);
        /// <summary>
        /// WrongPinMessage and WrongPinTitle are read as two separate keys, like the other title
        /// and message pairs.
        /// </summary>
        public static string WrongPinMessage => ResourceManager.GetString("WrongPinMessage", Culture);
        public static string WrongPinTitle => ResourceManager.GetString("WrongPinTitle", Culture);
        /// <summary>
        /// Also the last key in the list: a new string needs a resx entry with the same name, plus
        /// a property like these, to be reachable this way.
        /// </summary>
        public static string Yes => ResourceManager.GetString("Yes", Culture);
    }
}
