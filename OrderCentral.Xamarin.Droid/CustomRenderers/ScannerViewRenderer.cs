/*
 * Hosts a barcode picker as the native control of a Forms view, enables a fixed set of linear
 * symbologies and limits decoding to a thin horizontal band. The rest of the app drives it through
 * MessagingCenter: a button message carrying a bool pauses or resumes scanning, a cleanup message
 * stops scanning and detaches the listener, and a stop message followed by a start message
 * restarts the picker. Each recognized code pauses the picker and is broadcast as a string
 * message.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using OrderCentral.Xamarin.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ScanditBarcodePicker.Android;

namespace OrderCentral.Xamarin.Droid.CustomRenderers
{
    internal class ScannerViewRenderer : ViewRenderer, IOnScanListener
    {
        /// <summary>
        /// Assigned only when the native control is created; the handlers below use it without
        /// checking for null, except the start handler.
        /// </summary>
        BarcodePicker _picker = null;
        public static String ActivityStopMessage = "OnStopActivity";
        public static String ActivityStartMessage = "OnStartActivity";
        public ScannerViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<View> e)
        {
            base.OnElementChanged(e);

            if (Control == null) // Create native control when Xamarin control is created
            {
                // The start handler is registered only after a stop message, so a start with no
                // stop before it does nothing. Once it runs with the picker still being the
                // control, it unsubscribes itself, so one stop leads to one restart.
                MessagingCenter.Subscribe<object>(this, ActivityStopMessage, stopSender =>
                {
                    MessagingCenter.Subscribe<object>(this, ActivityStartMessage, startSender =>
                    {
                        // Skips the restart if no picker was created or the control is no longer
                        // this picker.
                        if (_picker != null && _picker == Control)
                        {
                            MessagingCenter.Unsubscribe<object>(this, ActivityStartMessage);
                            _picker.SetOnScanListener(this);
                            // Stopping before StartScanning(true) means the restart always begins
                            // from a stopped state, whether the picker was running or paused.
                            _picker.StopScanning();
                            _picker.StartScanning(true);
                            // Re-adds the button and cleanup handlers, because the cleanup message
                            // removes them.
                            MessagingCenter.Subscribe<OrderCentral.Xamarin.Interfaces.IBarcodeScannerHandler, bool>(this, "ScannerButtonTappedCustomRenderer", ScanButtonPressed);
                            MessagingCenter.Subscribe<object>(this, "ScannerCleanup", cleanupSender =>
                            {
                                MessagingCenter.Unsubscribe<object>(this, "ScannerCleanup");
                                MessagingCenter.Unsubscribe<OrderCentral.Xamarin.Interfaces.IBarcodeScannerHandler, bool>(this, "ScannerButtonTappedCustomRenderer");
                                _picker.StopScanning();
                                _picker.SetOnScanListener(null);

                            });
                        }
                    });
                });

                var settings = ScanditBarcodePicker.Android.ScanSettings.Create();
                settings.SetSymbologyEnabled(ScanditBarcodePicker.Android.Recognition.Barcode.SymbologyEan13, true);
                settings.SetSymbologyEnabled(ScanditBarcodePicker.Android.Recognition.Barcode.SymbologyUpca, true);
                settings.SetSymbologyEnabled(ScanditBarcodePicker.Android.Recognition.Barcode.SymbologyEan8, true);
                settings.SetSymbologyEnabled(ScanditBarcodePicker.Android.Recognition.Barcode.SymbologyUpce, true);
                settings.SetSymbologyEnabled(ScanditBarcodePicker.Android.Recognition.Barcode.SymbologyCode128, true);
                settings.SetSymbologyEnabled(ScanditBarcodePicker.Android.Recognition.Barcode.SymbologyCode39, true);
                settings.SetSymbologyEnabled(ScanditBarcodePicker.Android.Recognition.Barcode.SymbologyInterleaved2Of5, true);
                // Settings box to decode barcode
                settings.SetActiveScanningArea(1, new RectF(0.0f, 0.45f, 1.0f, 0.55f));
                // Assigned before the picker is constructed below.
                ScanditLicense.AppKey = OrderCentral.Xamarin.Tools.ConstantDefinitions.GetScanditApiKeyAndroid();

                var picker = new BarcodePicker(Context, settings);
                picker.OverlayView.SetGuiStyle(ScanOverlay.GuiStyleLaser);
                // The listener will receive a callback whenever a code is recognized
                picker.SetOnScanListener(this);

                SetNativeControl(picker);
                
                _picker = picker;

            }
            // When an element is replaced or removed, this stops, detaches and disposes the picker
            // and drops all four subscriptions.
            if (e.OldElement != null) // Unsubscribe
            {
                _picker.StopScanning();
                _picker.SetOnScanListener(null);
                _picker.Dispose();
                MessagingCenter.Unsubscribe<OrderCentral.Xamarin.Interfaces.IBarcodeScannerHandler, Boolean>(this, "ScannerButtonTappedCustomRenderer");
                MessagingCenter.Unsubscribe<object>(this, ActivityStartMessage);
                MessagingCenter.Unsubscribe<object>(this, ActivityStopMessage);
                MessagingCenter.Unsubscribe<object>(this, "ScannerCleanup");
            }
            // For a new element, scanning starts at once. The cleanup handler unsubscribes itself
            // and the button handler, so it runs only once.
            if (e.NewElement != null) // Subscribe
            {
                MessagingCenter.Subscribe<object>(this, "ScannerCleanup", sender =>
                {
                    MessagingCenter.Unsubscribe<object>(this, "ScannerCleanup");
                    MessagingCenter.Unsubscribe<OrderCentral.Xamarin.Interfaces.IBarcodeScannerHandler, Boolean>(this, "ScannerButtonTappedCustomRenderer");
                    _picker.StopScanning();
                    _picker.SetOnScanListener(null);
                });
                MessagingCenter.Subscribe<OrderCentral.Xamarin.Interfaces.IBarcodeScannerHandler, Boolean>(this, "ScannerButtonTappedCustomRenderer", ScanButtonPressed);
                _picker.StartScanning(true);
            }
        }

        /// <summary>
        /// Pauses before reporting. Scanning stays paused until a button message with true resumes
        /// it or a restart happens.
        /// </summary>
        public void DidScan(IScanSession session)
        {
            _picker.PauseScanning();
            if (session != null)
            {
                // When the session holds several codes, only the data of the last one is sent.
                var value = session.AllRecognizedCodes.Last().Data;
                try
                {
                    // Any exception thrown by a subscriber is discarded, so it does not reach the
                    // picker callback.
                    MessagingCenter.Send<object, String>(this, "BarcodeRecoginized", value);

                }
                catch (System.Exception)
                {
                }
            }
        }

        private void ScanButtonPressed(OrderCentral.Xamarin.Interfaces.IBarcodeScannerHandler sender, Boolean isOn)
        {
            if (isOn)
            {
                _picker.ResumeScanning();
            }
            else
            {
                _picker.PauseScanning();
            }
        }
    }
}
