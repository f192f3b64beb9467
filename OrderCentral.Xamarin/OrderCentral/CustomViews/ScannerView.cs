/*
 * Passes scan state and barcodes to subscribers. ResumeScan and PauseScan raise ScanButtonPressed
 * with true or false, and BarcodeRecognized raises OnBarcodeRecognized with the code.
 */
using Xamarin.Forms;

namespace OrderCentral.CustomViews
{
    public class ScannerView : View
    {
        public delegate void OnScanChanged(bool isTurnedOn);

        public delegate void BarcodeScanned(string barcode);

        public event OnScanChanged ScanButtonPressed;

        public event BarcodeScanned OnBarcodeRecognized;

        public ScannerView()
        {
        }

        /// <summary>
        /// A handler must be attached before any of these calls, because the events are invoked
        /// directly.
        /// </summary>
        public void ResumeScan()
        {
            ScanButtonPressed(true);
        }

        public void PauseScan()
        {
            ScanButtonPressed(false);
        }

        public void BarcodeRecognized(string barcode)
        {
            OnBarcodeRecognized(barcode);
        }
    }
}
