/*
 * Collects fixed facts about the Android device and the installed app once, in the constructor,
 * and exposes them through the IDeviceInfo properties. The client id comes from
 * DeviceUtils.DeviceId, and the program version joins the package's version name with its long
 * version code.
 */
using System;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.Content.PM;
using OrderCentral.Xamarin.Services.Abstractions;

namespace OrderCentral.Xamarin.Droid
{
    public class DeviceInfoDroid : IDeviceInfo
    {
        public string ApplicationId { get; }
        public string ClientId { get; }
        public string Manufacturer { get; }
        public string Model { get; }
        public string Os { get; }
        public string OsVersion { get; }
        public string ProgramVersion { get; }

        public DeviceInfoDroid()
        {
            ApplicationId = "dralevex.oc";
            ClientId = DeviceUtils.DeviceId();
            Os = "Android";
            Manufacturer = Build.Manufacturer;
            Model = Build.Model;
            // Joins the SDK level and the release string with a space.
            OsVersion = Build.VERSION.SdkInt + " " + Build.VERSION.Release;

            var packageInfo = Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0);
            ProgramVersion = packageInfo.VersionName;
            // Appends the long version code to the version name, so a version name "1.4" with code
            // 27 gives "1.4.27".
            ProgramVersion = ProgramVersion + "." + PackageInfoCompat.GetLongVersionCode(packageInfo);
        }
    }
}
