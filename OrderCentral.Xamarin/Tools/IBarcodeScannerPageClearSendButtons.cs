/*
 * Lets a scanner page clear its send buttons on request.
 */
namespace OrderCentral.Xamarin.Tools
{
    public interface IBarcodeScannerPageClearSendButtons
    {
        void ClearSendButtons();
    }
}
