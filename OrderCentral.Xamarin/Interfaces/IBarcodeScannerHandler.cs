/*
 * A barcode reader that Initialize sets up and DeInitialize tears down; it raises events when a
 * barcode is found or scanning times out.
 */
using System;

namespace OrderCentral.Xamarin.Interfaces
{
    public interface IBarcodeScannerHandler
    {
        event EventHandler BarcodeFoundEvent;
        event EventHandler BarcodeScannerTimedOutEvent;

        void DeInitialize();
        void Initialize();
    }
}
