/*
 * Answers app-version and store questions for shared code on Android. The version string is built
 * from package info. The update check asks Google Play's app update manager asynchronously and
 * calls back only when an update is reported. The store is opened through the Play Store app or,
 * failing that, its website.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Runtime;
using AndroidX.Core.Content.PM;
using OrderCentral.Xamarin.Interfaces;
using System;
using Xamarin.Google.Android.Play.Core.AppUpdate;
using Xamarin.Google.Android.Play.Core.Tasks;
using Xamarin.Essentials;

namespace OrderCentral.Xamarin.Droid.DependencyServices
{
    class GetAppVersion : IGetAppVersion
    {
        public string GetApplicationVersion()
        {
            try
            {
                // Package info comes from the current activity, so a current activity is needed;
                // any failure in this block returns the fixed fallback name.
                var packageInfo = global::Xamarin.Essentials.Platform.CurrentActivity.PackageManager.GetPackageInfo(global::Xamarin.Essentials.Platform.CurrentActivity.PackageName, 0);
                string version = packageInfo.VersionName;

#pragma warning disable CA1422, CS0618
                var labelRes = packageInfo.ApplicationInfo.LabelRes;
                // A label resource id of zero means the label is stored as plain text, so the
                // non-localized label is used instead of a string lookup.
                var appName = labelRes == 0 ? packageInfo.ApplicationInfo.NonLocalizedLabel.ToString() : global::Xamarin.Essentials.Platform.CurrentActivity.GetString(labelRes);
                var build = PackageInfoCompat.GetLongVersionCode(packageInfo).ToString();
#pragma warning restore CA1422, CS0618

                // For example, app name Shop, version name 1.2 and version code 34 give "Shop 1.2
                // b.34".
                return appName + " " + version + " b." + build;
            }
            catch (Exception)
            {
                return "OrderCentral";
            }
        }

        /// <summary>
        /// Returns at once. The callback runs later, only from OnSuccess, and never runs if the
        /// request fails.
        /// </summary>
        public void IsUpdateInStoreAvailable(Action onUpdateAvailable)
        {
            var listener = new OnAppInfoSuccessListener(onUpdateAvailable);

            var appUpdateManager = AppUpdateManagerFactory.Create(Android.App.Application.Context);
            Task appInfoTask = appUpdateManager.AppUpdateInfo;

            appInfoTask.AddOnSuccessListener(listener);
            appInfoTask.AddOnFailureListener(listener);
            appInfoTask.AddOnCompleteListener(listener);
        }

        public void GoToAppStore()
        {
            var packageName= Android.App.Application.Context.PackageName;
            
            try
            {
                // NewTask is required because the activity is started from the application
                // context, not from an activity. If no app handles the store scheme, the website
                // address is tried. An exception from that second attempt is thrown inside the
                // catch block, so it reaches the caller.
                Android.App.Application.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + packageName)).SetFlags(ActivityFlags.NewTask));
            }
            catch (ActivityNotFoundException)
            {
                Android.App.Application.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + packageName)).SetFlags(ActivityFlags.NewTask));
            }
            catch (Exception)
            {
            }
        }

        private class OnAppInfoSuccessListener : Java.Lang.Object, global::Xamarin.Google.Android.Play.Core.Tasks.IOnSuccessListener,
                                                                global::Xamarin.Google.Android.Play.Core.Tasks.IOnFailureListener, global::Xamarin.Google.Android.Play.Core.Tasks.IOnCompleteListener
        {
            private Action _onUpdateAvailable;

            public OnAppInfoSuccessListener(Action onUpdateAvailable)
            {
                _onUpdateAvailable = onUpdateAvailable;
            }

            public void OnComplete(Task p0)
            {
                //no-op            
            }

            public void OnFailure(Java.Lang.Exception p0)
            {
                //no-op
            }

            public void OnSuccess(Java.Lang.Object p0)
            {
                AppUpdateInfo appUpdateInfo = p0.JavaCast<AppUpdateInfo>();

                if (appUpdateInfo != null)
                {
                    // The availability value is compared with the constant named UpdateAvailable;
                    // any other value leaves the callback uncalled.
                    const int UpdateAvailable = 2;

                    int updateAvailability = appUpdateInfo.UpdateAvailability();

                    if (updateAvailability == UpdateAvailable)
                    {
                        _onUpdateAvailable?.Invoke();
                    }
                }
            }
        }
    }
}
