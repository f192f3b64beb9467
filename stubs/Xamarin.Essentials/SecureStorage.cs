/*
 * Stand-in for the SecureStorage of Xamarin.Essentials (the package's netstandard build only throws
 * off the device): the values are kept, unencrypted, in one JSON file, securestorage.json in the
 * user's personal folder.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Settings;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly Lazy<FileSettings> Store = new Lazy<FileSettings>(() => new FileSettings(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "securestorage.json")));

        public static Task SetAsync(string key, string value)
        {
            Store.Value.AddOrUpdateValue(key, value);
            return Task.CompletedTask;
        }
    }
}
