/*
 * Bridges MessagingCenter scanner messages to .NET events. A "ScannerButtonTapped" message is
 * passed on to the renderer channel and starts a one-second timer. A "BarcodeRecoginized" message
 * stops the timer and raises BarcodeFoundEvent. If the timer fires first, it raises
 * BarcodeScannerTimedOutEvent and sends false to switch reading off. The constructor subscribes,
 * and DeInitialize removes both subscriptions.
 */
using OrderCentral.Xamarin.Interfaces;
using System;
using Xamarin.Forms;
using System.Timers;

namespace OrderCentral.Xamarin.BusinessLogic
{
    /// <summary>
    /// Barcode Scanner Handler for iOS and Android.   
    /// </summary>
    public class BarcodeScannerHandler : IBarcodeScannerHandler
    {
        private const int SCAN_TIMER_INTERVAL = 1000;
        public event EventHandler BarcodeFoundEvent;
        public event EventHandler BarcodeScannerTimedOutEvent;
        private Timer _scanTimer = new Timer();

        public BarcodeScannerHandler()
        {
            Initialize();
            _scanTimer.Interval = SCAN_TIMER_INTERVAL;
            _scanTimer.Elapsed += OnTimedEvent;
        }

        public void Initialize()
        {
            // Unsubscribing first means repeated Initialize calls leave one subscription per
            // message.
            DeInitialize();
            SubscribeToScannerMessages();
        }

        public void DeInitialize()
        {
            UnsubscribeFromScannerMessages();
        }

        private void SubscribeToScannerMessages()
        {
            MessagingCenter.Subscribe<object, bool>(this, "ScannerButtonTapped", ScannerButtonPressedMessage);
            MessagingCenter.Subscribe<object, string>(this, "BarcodeRecoginized", BarcodeRecognizedMessage);
        }

        private void UnsubscribeFromScannerMessages()
        {
            MessagingCenter.Unsubscribe<object, bool>(this, "ScannerButtonTapped");
            MessagingCenter.Unsubscribe<object, string>(this, "BarcodeRecoginized");
        }

        private void ScannerButtonPressedMessage(object sender, bool isOn)
        {
            // The sender is typed as IBarcodeScannerHandler, so only subscribers registered for
            // that sender type receive the flag.
            MessagingCenter.Send<IBarcodeScannerHandler, bool>(this, "ScannerButtonTappedCustomRenderer", isOn);

            // Cancel any existing timer.  Start new timer.
            CancelScannerTimer();
            // The timer restarts whatever isOn is, so even a false tap leads to a timeout one
            // second later unless a barcode arrives first.
            _scanTimer.Start();
        }

        private void BarcodeRecognizedMessage(object sender, string barcode)
        {
            // Stopping first keeps a pending timeout from also firing after a barcode was found.
            CancelScannerTimer();

            // Pass barcode back to event subscriber
            if (BarcodeFoundEvent != null)
            {
                BarcodeFoundEvent(this, new BarcodeFoundEventArgs(barcode));
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so timeout subscribers run
        /// off the UI thread.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            // Cancel timers
            CancelScannerTimer();

            // Pass timer event back to subscriber.
            if (BarcodeScannerTimedOutEvent != null)
            {
                // The event arguments are null here, unlike the barcode event.
                BarcodeScannerTimedOutEvent(this, null);
            }

            // Turn off barcode reading
            MessagingCenter.Send<IBarcodeScannerHandler, bool>(this, "ScannerButtonTappedCustomRenderer", false);
        }

        private void CancelScannerTimer()
        {
            _scanTimer.Enabled = false;
            _scanTimer.Stop();
        }
    }
}
