/*
 * Declares read-only facts about the device and the running app, such as OS, model and program
 * version.
 */
namespace OrderCentral.Xamarin.Services.Abstractions
{
    public interface IDeviceInfo
    {
        string Os { get; }

        string ApplicationId { get; }

        string ClientId { get; }

        string Manufacturer { get; }

        string Model { get; }

        string OsVersion { get; }

        string ProgramVersion { get; }
    }
}
