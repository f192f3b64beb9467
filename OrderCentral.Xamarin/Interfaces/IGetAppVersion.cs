/*
 * Reports the app version, runs a callback when a store update is available, and opens the store.
 */
using System;

namespace OrderCentral.Xamarin.Interfaces
{
    public interface IGetAppVersion
    {
        string GetApplicationVersion();
        void IsUpdateInStoreAvailable(Action onUpdateAvailable);
        void GoToAppStore();
    }
}
