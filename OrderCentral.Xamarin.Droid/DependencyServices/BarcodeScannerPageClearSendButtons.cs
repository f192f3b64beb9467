/*
 * Lets shared code ask the Android main activity to clear its temporary send buttons; nothing
 * happens when a different activity is current.
 */
using OrderCentral.Xamarin.Tools;
using Xamarin.Essentials;

namespace OrderCentral.Xamarin.Droid.DependencyServices
{
    public class BarcodeScannerPageClearSendButtons : IBarcodeScannerPageClearSendButtons
    {
        public void ClearSendButtons()
        {
            if (Platform.CurrentActivity is MainActivity activity)
            {
                activity.ClearTempSendButtons();
            }
        }
    }
}
