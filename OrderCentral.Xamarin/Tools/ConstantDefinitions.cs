/*
 * App-wide constants: the notification hub name and listen connection string, a scanner license
 * key per platform, tab type numbers, warning thresholds, and key names for notification and
 * registration values.
 */
namespace OrderCentral.Xamarin.Tools
{
    public static class ConstantDefinitions
    {
        // both platforms are typed here, and not in the platform source flies, so that we have them accessible easily
        public static string NotificationHubName { get; set; } = "orders-push-nh";
        public static string ListenConnectionString { get; set; } = "Endpoint=sb://push-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<shared-access-key>";

        public static string GetScanditApiKeyAndroid()
        {
            return "<scandit-license-key-android>";
        }

        public static string GetScanditApiKeyIos()
        {
            return "<scandit-license-key-ios>";
        }

        /// <summary>
        /// The message tab values below reuse 1 and 2, so a tab number alone does not tell which
        /// set it belongs to.
        /// </summary>
        public const int TabTypeSent = 1;
        public const int TabTypeOngoing = 2;
        public const int TabTypeFavorites = 3;

        public const int TabTypeAllMessages = 1;
        public const int TabTypeOtherMessages = 2;

        /// <summary>
        /// ViewModelListOfItemsBase.WarnOnBigQuantity prompts when the pending quantity is 99 or
        /// more; lower values pass silently.
        /// </summary>
        public const double WarnOnQuantity = 99;
        public const double WarnOnBigInventory = 10000;

        public const double WarnOnBigPrice = 10000;
        public const string Type = "type";
        public const string Subtype = "subtype";
        public const string NotificationMessageType = "NotificationMessageType";
        public const string NotificationMessageSubtype = "NotificationMessageSubtype";
        public const string FirebaseToken = "FirebaseToken";
        public const string DeviceToken = "DeviceToken";
        public const string AzureRegistrationId = "AzureRegistrationId";
        public const string AzureHubName = "AzureHubName";
        public const string AzureListenConnectionString = "AzureListenConnectionString";
    }
}
