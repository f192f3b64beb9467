/*
 * Maps a device operating-system name to ClientType without regard to case. Only "android" and
 * "ios" are recognised, anything else becomes Other, and WINCE is never returned by this helper.
 */
namespace OrderCentral.Xamarin.DataAccess.Dtos
{
    /// <summary>
    /// Klienttyp.
    /// </summary>
    public enum ClientType
    {
        /// <summary>
        /// WINCE
        /// </summary>
        WINCE = 0,
        /// <summary>
        /// Android
        /// </summary>
        Android = 1,
        /// <summary>
        /// iOS
        /// </summary>
        IOS = 2,
        /// <summary>
        /// Okänd enhet
        /// </summary>
        Other = 3
    }

    public static class ClientTypeHelpers
    {
        public static ClientType ConvertFromString(this string os)
        {
            // A null os throws here, because ToLower is called on it directly.
            switch (os.ToLower())
            {
                case "android":
                    return ClientType.Android;
                case "ios":
                    return ClientType.IOS;

                default:
                    return ClientType.Other;
            }
        }
    }
}
