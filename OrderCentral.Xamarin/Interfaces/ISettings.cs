/*
 * Reads and writes whether the undo popup is shown; SettingsInstanceX supplies an in-memory
 * implementation.
 */
namespace OrderCentral.Xamarin.Interfaces
{
    public interface ISettings
    {
        bool IsUndoPopupActive();
        void SetUndoPopupActive(bool isActive);
    }

}
