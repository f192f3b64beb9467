using System;

namespace OrderCentral.Xamarin.Droid
{
    public class DeviceUtils
    {
        /// <summary>
        /// Returns the hardware serial, or an empty string when it is five characters or shorter,
        /// equals "unknown", or reading it throws.
        /// </summary>
        public static string DeviceId()
        {
            string deviceId = "";

            try
            {
                string serial = Android.OS.Build.GetSerial();

                if ((Android.OS.Build.GetSerial().Length > 5) && !Android.OS.Build.GetSerial().Equals("unknown"))
                {
                    deviceId = Android.OS.Build.GetSerial();
                }
            }
            catch (Exception)
            {
            }

            return deviceId;
        }
    }
}
