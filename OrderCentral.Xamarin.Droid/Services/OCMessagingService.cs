/*
 * Handles push notifications on Android. The Firebase service turns each received notification
 * payload into a local notification that opens the main activity with the push data as extras. On
 * each new device token, it stores the token and clears the saved Azure registration id. The push
 * notification service reads that token when shared code asks to register. It registers with an
 * Azure Notification Hub under a store tag only when no registration id is saved.
 */
using Android.App;
using Android.Content;
using Android.Media;
using AndroidX.Core.App;
using Firebase.Messaging;
using OrderCentral.Xamarin.Services.PushNotificationService;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace OrderCentral.Xamarin.Droid.Services
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class OCMessagingService : Firebase.Messaging.FirebaseMessagingService
    {
        private const string TAG = "OCMessagingService";

        public override void OnMessageReceived(RemoteMessage message)
        {
            // Messages that carry only a data payload produce no notification here.
            if (message.GetNotification() != null)
            {
                var messageBody = message.GetNotification().Body;

                SendNotification(message.GetNotification().Title,messageBody, message.Data);
            }
        }

        private void SendNotification(string title, string messageBody, IDictionary<string, string> data)
        {
            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            // Each data entry is copied into the intent as a string extra under its own key.
            foreach (var key in data.Keys)
            {
                intent.PutExtra(key, data[key]);
            }

            // The request code is the same fixed id for every notification, so UpdateCurrent puts
            // this push's extras on it; OneShot means the intent can be used only once.
            var pendingIntent = PendingIntent.GetActivity(this, MainActivity.NOTIFICATION_ID, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

            var notificationBuilder = new NotificationCompat.Builder(this, MainActivity.CHANNEL_ID)
                .SetContentTitle(title)
                .SetContentText(messageBody)
                .SetAutoCancel(true)
                .SetSmallIcon(Resource.Drawable.oc_notification_icon)
                .SetPriority((int) NotificationPriority.High)
                .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                .SetContentIntent(pendingIntent);

            var notificationManager = NotificationManagerCompat.From(this);
            // The fixed id is used for every push, so a new notification replaces the one already
            // shown instead of adding another.
            notificationManager.Notify(MainActivity.NOTIFICATION_ID, notificationBuilder.Build());
        }

        public override void OnNewToken(string newToken)
        {
            // Clearing the registration id makes the next RegisterInAzureServerAsync call register
            // again with this token.
            SecureStorage.SetAsync("FirebaseToken", newToken);
            //Clear the registration Id for Azure
            SecureStorage.SetAsync("AzureRegistrationId", "");
        }
    }

    public class PushNotificationService : IPushNotificationService
    {
        /// <summary>
        /// Reports whether the user allows notifications for this app.
        /// </summary>
        public bool GrantedNotificationPermission()
        {
            var notificationManagerCompat = NotificationManagerCompat.From(Android.App.Application.Context);

            return notificationManagerCompat.AreNotificationsEnabled();
        }

        private async System.Threading.Tasks.Task RegisterToAzure(string tag, string token, string azureHubName,
            string azureListenConnectionString)
        {
            var hub = new WindowsAzure.Messaging.NotificationHub(azureHubName, azureListenConnectionString, Android.App.Application.Context);
            var tags = new List<string>();
            // For example, a tag of 42 gives the single hub tag store:42.
            tags.Add("store:" + tag);

            try
            {
                hub.Unregister();
            }
            catch (Exception)
            {
            }

            // Any failure here leaves no registration id saved, so a later
            // RegisterInAzureServerAsync call tries again.
            try
            {
                hub.UnregisterAll(token);

                var result = hub.Register(token, tags.ToArray());

                await SecureStorage.SetAsync("AzureRegistrationId", result.RegistrationId);
            }
            catch (Exception ex)
            {
            }
        }

        public async System.Threading.Tasks.Task RegisterInAzureServerAsync(string tag, string azureHubName, string azureListenConnectionString)
        {
            if (string.IsNullOrEmpty(tag))
                return;

            var azureRegistrationId = await SecureStorage.GetAsync("AzureRegistrationId");

            // A saved registration id means registration is already done, and nothing is sent.
            if (string.IsNullOrEmpty(azureRegistrationId))
            {
                var token = await SecureStorage.GetAsync("FirebaseToken");

                // The hub calls are synchronous, so they run on a thread-pool thread instead of
                // the caller's thread.
                await System.Threading.Tasks.Task.Run(async () => { await RegisterToAzure(tag, token, azureHubName, azureListenConnectionString); });
            }            
        }
    }
}
