/*
 * Hosts the Xamarin.Forms app. OnCreate takes a screen wake lock, asks Firebase for an
 * installation token and starts App Center. If the camera and phone-state permissions are already
 * granted, it starts Essentials and Forms at once; otherwise OnRequestPermissionsResult starts
 * them. Notification "type" and "subtype" extras from the launch intent or a later intent are kept
 * in two fields, used to switch tabs, and later stored by HandleNotificationAsync. Back and
 * toolbar-home presses on the barcode scanner page, pause and resume, and the toolbar send button
 * are all passed on as MessagingCenter messages.
 */
using System;
using System.Threading.Tasks;
using AndroidX.AppCompat.App;
using OrderCentral.Xamarin.Droid.CustomRenderers;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Services.Macros;
using OrderCentral.Xamarin.ViewModels.Base;
using OrderCentral.Xamarin.Views;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Android.Graphics;
using Android.Views;
using Android.Provider;
using AndroidX.Core.Content;
using OrderCentral.Xamarin.Common.Diagnostics;
using Firebase.Installations;
using Firebase.Messaging;
using Acr.UserDialogs;
using FFImageLoading.Forms.Platform;
using Java.Util;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using View = Android.Views.View;
using RelativeLayout = Android.Widget.RelativeLayout;
using ImageButton = Android.Widget.ImageButton;

namespace OrderCentral.Xamarin.Droid
{
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity, View.IOnClickListener, Android.Gms.Tasks.IOnSuccessListener
    {
        public const string TAG = "MainActivity";
        public static readonly string CHANNEL_ID = "my_notification_channel";
        internal static readonly int NOTIFICATION_ID = 100;
        /// <summary>
        /// Acquired in MakeWakeLock from OnCreate and released in OnDestroy; it stays null if the
        /// power service is not available.
        /// </summary>
        private PowerManager.WakeLock _wakeLock;
        /// <summary>
        /// "-1" means no pending notification; HandleNotificationAsync acts only on values above -1
        /// and resets both fields to "-1" afterwards.
        /// </summary>
        private string _notificationMessageType = "-1";
        private string _notificationMessageSubtype = "-1";
        /// <summary>
        /// Set once the toolbar has become the support action bar, so that calls to
        /// SetToolbarActionBar without force do not set it again.
        /// </summary>
        private bool _toolbarSet = false;
        /// <summary>
        /// The layout most recently added by a forced SetToolbarActionBar, kept so that
        /// ClearTempSendButtons can remove it.
        /// </summary>
        private RelativeLayout _relativeLayout;

        protected override void OnCreate(Bundle bundle)
        {
            // These resources are set before base.OnCreate because the Forms activity reads them
            // when it builds its tab bar and toolbar.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            SetTheme(Resource.Style.MainTheme);
            base.OnCreate(bundle);
            MakeWakeLock();

            // This activity is the success listener, so the token result arrives in OnSuccess;
            // false asks for the current token without forcing a refresh.
            FirebaseInstallations.Instance.GetToken(false).AddOnSuccessListener(this);

            AppCenter.Start("APPCENTER_APP_SECRET",
                typeof(Analytics), typeof(Crashes));
            Analytics.SetEnabledAsync(true);

            // When permissions are missing, Forms is not started here; OnRequestPermissionsResult
            // starts it once they are answered.
            if (CheckPermissions())
            {
                global::Xamarin.Essentials.Platform.Init(this, bundle);
                InitXamarinForms(bundle);

                // Keys are compared in lower case, so "Type" and "TYPE" match too; each value is
                // read as a Java string.
                if (Intent.Extras != null)
                {
                    foreach (var key in Intent.Extras.KeySet())
                    {
                        if (key.ToLower() == "subtype")
                        {
                            string result = Intent.Extras.Get(key).JavaCast<Java.Lang.String>().ToString();
                            _notificationMessageSubtype = result;
                        }
                        else if (key.ToLower() == "type")
                        {
                            string result = Intent.Extras.Get(key).JavaCast<Java.Lang.String>().ToString();
                            _notificationMessageType = result;
                        }
                    }
                }

                // Any value that parses as an integer switches the tab, for example type "2" calls
                // ChangeTab(2). The default "-1" also parses, so ChangeTab(-1) is called when no
                // type extra was present.
                if (global::Xamarin.Forms.Application.Current is App app && int.TryParse(_notificationMessageType, out int idx))
                {
                    app.ChangeTab(idx);
                }
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // The result is passed on whatever was answered, and Forms starts either way: a
            // denied permission leaves only what needs it (the camera of the scanner) without it.
            global::Xamarin.Essentials.Platform.Init(this, null);
            // Essentials gets the result first so that its own pending permission requests
            // complete, and then the base activity gets it.
            global::Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // On this path Forms starts with a null bundle, the launch intent's extras are not
            // read, and no tab is changed.
            InitXamarinForms(null);
        }

        private void MakeWakeLock()
        {
            // The as cast yields null when no PowerManager is returned; in that case no lock is
            // taken.
            var pm = GetSystemService(Context.PowerService) as PowerManager;
            if (pm != null)
            {
                // ScreenDim keeps the screen on, dimmed, while the lock is held. Acquire is given
                // no timeout, so the lock lasts until ReleaseWakeLock.
                _wakeLock = pm.NewWakeLock(WakeLockFlags.ScreenDim, "OrderCentral");
                _wakeLock.Acquire();
            }
        }

        private void ReleaseWakeLock()
        {
            _wakeLock.Release();
        }

        /// <summary>
        /// The Android implementations are registered before new App() is created, so they are in
        /// place while the app is built. Every call registers them again, and Forms is initialized
        /// again.
        /// </summary>
        private void InitXamarinForms(Bundle bundle)
        {
            ViewModelLocator.Register<ILoggerProvider, Diagnostics.SerilogLoggerProvider>();
            ViewModelLocator.Register<DataAccess.ISqLiteContext, DroidSqLiteContext>();
            ViewModelLocator.Register<IDeviceInfo, DeviceInfoDroid>();

            // Forms.Init runs before any Forms page is created, and the FFImageLoading renderer is
            // set up before the cached images are shown.
            Forms.Init(this, bundle);
            CachedImageRenderer.Init(false);

            UserDialogs.Init(this);

            LoadApplication(new App());

            // Without Google Play Services, no notification channel is created and there is no
            // subscription to the "all" topic.
            if (IsPlayServicesAvailable())
            {
                CreateNotificationChannel();
            }

            // The settings service is resolved only after LoadApplication. Its PersonalFolder is
            // the same folder that DroidSqLiteContext uses for the database.
            var settings = ViewModelLocator.Resolve<ISettingsService>();
            settings.PersonalFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Sent after base.OnPause; it pairs with ActivityStartMessage, which OnResume sends.
            MessagingCenter.Send<object>(this, ScannerViewRenderer.ActivityStopMessage);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Without force, this only makes the toolbar the action bar on the first resume that
            // finds it.
            SetToolbarActionBar(false);

            MessagingCenter.Send<object>(this, ScannerViewRenderer.ActivityStartMessage);
        }

        /// <summary>
        /// With force and a toolbar present, builds a right-aligned refresh-icon button inside a
        /// RelativeLayout, adds that layout to the toolbar and sets the toolbar as the action bar.
        /// Each forced call adds another layout, and _relativeLayout refers only to the newest one.
        /// </summary>
        public void SetToolbarActionBar(bool force)
        {
            var actionBar = this.SupportActionBar;
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);

            if (toolbar != null && force)
            {
                var colorPrimary = GetColor(Resource.Color.color_toolbar);
                var btnSend = new ImageButton(this);
                btnSend.SetImageDrawable(this.GetDrawable(Resource.Drawable.ic_refresh));

                var layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                layoutParams.AddRule(LayoutRules.AlignParentRight);

                btnSend.LayoutParameters = layoutParams;
                btnSend.SetBackgroundColor(new Android.Graphics.Color(colorPrimary));
                btnSend.SetColorFilter(Android.Graphics.Color.White);
                btnSend.SetScaleType(ImageView.ScaleType.FitEnd);
                // Clicks go to OnClick, which sends "BarcodeScannerPageSend".
                btnSend.SetOnClickListener(this);

                var txt = new TextView(this);
                var textLayoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                textLayoutParams.AddRule(LayoutRules.AlignParentLeft);
                txt.LayoutParameters = textLayoutParams;

                var relativeLayout = new RelativeLayout(this);
                var relativeLayoutParams = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
                relativeLayout.LayoutParameters= relativeLayoutParams;
                relativeLayout.AddView(btnSend);
                relativeLayout.SetBackgroundColor(new Android.Graphics.Color(colorPrimary));
                
                toolbar.AddView(relativeLayout);
                _relativeLayout = relativeLayout;

                this.SetSupportActionBar(toolbar);
                _toolbarSet = true;
            }
            else
            {
                // A call without force sets the toolbar at most once, and only when no earlier
                // call has set it.
                if (toolbar != null && !_toolbarSet)
                {
                    this.SetSupportActionBar(toolbar);
                    _toolbarSet = true;
                }
            }
        }

        /// <summary>
        /// Returns true, after sending "ScannerPageBackPressed", only when the main page is a
        /// RootPage whose detail navigation currently shows a BarcodeScannerPage; in every other
        /// case it returns false and sends nothing. OnOptionsItemSelected uses it for the toolbar
        /// home button.
        /// </summary>
        private bool HandleBackPress()
        {
            if (!(global::Xamarin.Forms.Application.Current.MainPage is RootPage rootPage))
                return false;

            var detailPage = rootPage.Detail as NavigationPage;

            var scannerPage = detailPage.CurrentPage as BarcodeScannerPage;
            if (scannerPage == null)
                return false;

            global::Xamarin.Forms.MessagingCenter.Send<object>(this, "ScannerPageBackPressed");
            return true;
        }

        /// <summary>
        /// Every case except the barcode scanner page falls through to the base behaviour. On the
        /// scanner page, base.OnBackPressed is not called, so the only effect of the system back
        /// press is the message.
        /// </summary>
        public override void OnBackPressed()
        {
            if (global::Xamarin.Forms.Application.Current == null || global::Xamarin.Forms.Application.Current.MainPage == null)
            {
                base.OnBackPressed();
                return;
            }

            if (!(global::Xamarin.Forms.Application.Current.MainPage is RootPage rootPage))
            {
                base.OnBackPressed();
                return;
            }

            if (rootPage.Detail == null)
            {
                base.OnBackPressed();
                return;
            }

            // Unlike HandleBackPress, this path requires the detail page to be a
            // CustomNavigationView.
            if (!(rootPage.Detail is CustomNavigationView detailPage))
            {
                base.OnBackPressed();
                return;
            }

            var scannerPage = detailPage.CurrentPage as BarcodeScannerPage;
            if (scannerPage == null)
            {
                base.OnBackPressed();
                return;
            }

            global::Xamarin.Forms.MessagingCenter.Send<object>(this, "ScannerPageBackPressed");
        }

        /// <summary>
        /// The home button is handled in order. On the scanner page, it sends the scanner's back
        /// message. At the root of the navigation stack (count 1), it opens the flyout by setting
        /// IsPresented. On deeper pages, it is left to the base behaviour.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                if (HandleBackPress())
                    return true;

                if (global::Xamarin.Forms.Application.Current.MainPage is RootPage rootPage)
                {
                    var detailPage = rootPage.Detail as NavigationPage;

                    if (detailPage.Navigation.NavigationStack.Count == 1)
                    {
                        rootPage.IsPresented = true;
                        return true;
                    }
                }
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// No menu items are inflated here; returning true still lets the options menu be shown.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        /// <summary>
        /// Below API 23 the permissions are granted at install, so the method returns true at once.
        /// Otherwise, if either permission is missing, it requests both with request code 1 and
        /// returns false, so OnCreate skips starting Forms. The request code is not checked in
        /// OnRequestPermissionsResult.
        /// </summary>
        private bool CheckPermissions()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
                return true;

            var permissionReadCamera = "android.permission.CAMERA";
            var permissionDevice = "android.permission.READ_PHONE_STATE";

            if (CheckSelfPermission(permissionReadCamera) != Permission.Granted ||
                (CheckSelfPermission(permissionDevice) != Permission.Granted))
            {
                var requiredPermissions = new string[] {
                                                    permissionReadCamera,
                                                    permissionDevice
                                                 };

                RequestPermissions(requiredPermissions, 1);
                return false;
            }

            return true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The wake lock is released after the base teardown has run.
            ReleaseWakeLock();
        }

        public void OnClick(View v)
        {
            MessagingCenter.Send<object>(this, "BarcodeScannerPageSend");
        }

        /// <summary>
        /// Uses the same parsing of extras as OnCreate, but for an intent delivered to the running
        /// activity. It changes only the two fields; the activity's Intent property is left as it
        /// was.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            if (intent.Extras != null)
            {
                foreach (var key in intent.Extras.KeySet())
                {
                    if (key.ToLower() == "subtype")
                    {
                        string result = intent.Extras.Get(key).JavaCast<Java.Lang.String>().ToString();
                        _notificationMessageSubtype = result;
                    }
                    else if (key.ToLower() == "type")
                    {
                        string result = intent.Extras.Get(key).JavaCast<Java.Lang.String>().ToString();
                        _notificationMessageType = result;
                    }
                }
            }


            // The tab changes only if the Forms App already exists, which is not yet the case
            // while the permission request from startup is still unanswered.
            if (global::Xamarin.Forms.Application.Current is App app &&  int.TryParse(_notificationMessageType, out int idx))
            {
                app.ChangeTab(idx);
            }
        }


        void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.Oreo)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            // Uses CHANNEL_ID as the channel id, with "OC" as both the visible name and the
            // description.
            var channel = new NotificationChannel(CHANNEL_ID,
                                                  "OC",
                                                  NotificationImportance.Default)
            {
                Description = "OC"
            };

            var notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);


            // This call sits after the API 26 check, so on older Android versions the device is
            // never subscribed to the "all" topic.
            FirebaseMessaging.Instance.SubscribeToTopic("all");
        }

        /// <summary>
        /// Any result other than Success counts as unavailable, including an outdated or disabled
        /// Play Services.
        /// </summary>
        private bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
                return false;

            return true;
        }

        /// <summary>
        /// For example, type "3" with subtype "1" stores "3" and "1" in SecureStorage and resets
        /// both fields to "-1", so a second call does nothing. The values are stored before
        /// "NotificationReceived" is sent, so they are already in storage when the message goes
        /// out.
        /// </summary>
        public async Task HandleNotificationAsync()
        {
            if (Convert.ToInt32(_notificationMessageType) > -1)
            {
                await global::Xamarin.Essentials.SecureStorage.SetAsync("NotificationMessageType", _notificationMessageType);
                await global::Xamarin.Essentials.SecureStorage.SetAsync("NotificationMessageSubtype", _notificationMessageSubtype);

                _notificationMessageSubtype = _notificationMessageType = "-1";

                MessagingCenter.Send<object>(this, "NotificationReceived");
            }
        }

        /// <summary>
        /// The layout is removed, and the field cleared, only while it is still attached to a
        /// parent; a detached layout stays referenced.
        /// </summary>
        public void ClearTempSendButtons()
        {
            if (_relativeLayout!= null)
            {
                if (_relativeLayout.Parent is ViewGroup viewgroup)
                {
                    viewgroup.RemoveView(_relativeLayout);
                    _relativeLayout = null;
                }
            }
        }

        /// <summary>
        /// Reads the current installation token, then blocks with Wait on the calling thread until
        /// the "FirebaseToken" value has been read from SecureStorage.
        /// </summary>
        public void OnSuccess(Java.Lang.Object result)
        {
            var deviceToken = result.JavaCast<InstallationTokenResult>();
            var currentToken = deviceToken.Token;

            var savedToken = global::Xamarin.Essentials.SecureStorage.GetAsync("FirebaseToken");
            savedToken.Wait();
            var token = savedToken.Result;
        }


    }
}
