/*
 * The code that BarcodeScannerHandler passes on with its BarcodeFoundEvent.
 */
using System;

namespace OrderCentral.Xamarin.BusinessLogic
{
    public class BarcodeFoundEventArgs : EventArgs
    {
        public BarcodeFoundEventArgs(string barcode)
        {
            Barcode = barcode;
        }

        public string Barcode { get; }
    }
}
