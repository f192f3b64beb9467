/*
 * Declares file access and open-mode choices as enums with fixed integer values.
 */
namespace OrderCentral.Xamarin.Services.Abstractions
{
    public enum FileAccess
    {
        Read = 0,
        Write = 1,
        ReadWrite = 2
    }

    public enum FileMode
    {
        Append = 0,
        Create = 1,
        CreateNew = 2,
        Open = 3,
        OpenOrCreate = 4
    }
}
