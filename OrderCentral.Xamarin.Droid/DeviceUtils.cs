/*
 * Returns the device's hardware serial as its id, or an empty string when reading it throws, the
 * serial is five characters or shorter, or it equals "unknown".
 */
using System;

namespace OrderCentral.Xamarin.Droid
{
    public class DeviceUtils
    {
        public static string DeviceId()
        {
            string deviceId = "";

            try
            {
                string serial = Android.OS.Build.GetSerial();

                if ((serial.Length > 5) && !serial.Equals("unknown"))
                {
                    deviceId = serial;
                }
            }
            catch (Exception)
            {
            }

            return deviceId;
        }
    }
}
