/*
 * Lazily creates one in-memory settings object on first access, with the undo popup turned on, and
 * returns that same object on every later access.
 */
using OrderCentral.Xamarin.Interfaces;

namespace OrderCentral.Xamarin.BusinessLogic
{
    public static class SettingsInstanceX
    {
        private static ISettings _settings;

        public static ISettings Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = new MemorySettings();

                    _settings.SetUndoPopupActive(true);
                }

                return _settings;
            }
        }
    }
}
