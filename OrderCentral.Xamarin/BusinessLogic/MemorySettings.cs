/*
 * Keeps the undo-popup flag in a private field. It starts false and lasts only as long as this
 * instance, with nothing written to storage.
 */
using OrderCentral.Xamarin.Interfaces;

namespace OrderCentral.Xamarin.BusinessLogic
{
    /// <summary>
    /// Memory implementation of the ISettings
    /// </summary>
    internal class MemorySettings : ISettings
    {
        private bool _undoPopupActive = false;

        /// <summary>
        /// Returns true if the undo popup is marked as active in memory
        /// </summary>
        public bool IsUndoPopupActive()
        {
            return _undoPopupActive;
        }

        public void SetUndoPopupActive(bool isActive)
        {
            _undoPopupActive = isActive;
        }
    }
}
