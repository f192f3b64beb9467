/*
 * Status of a server call's result. Success is 0 and is therefore the default value of this enum.
 */
namespace OrderCentral.Xamarin.DataAccess.Responses
{
    /// <summary>
    /// Status som speglar fel vid eventuellt misslyckat anrop till serverns tjänster.
    /// </summary>
    public enum ResponseStatus
    {
        Success = 0,
        /// <summary>
        /// The name the proxy checks replies against; the same value as Success.
        /// </summary>
        Ok = Success,
        Warning = 1,
        Error = 2,
        Information = 3
    }
}
