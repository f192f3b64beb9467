/*
 * Sends a "PullMessages" request through MessagingCenter five minutes after construction. The
 * timer then stays off until "MessagesPulled" arrives and restarts it, so this handler never has
 * more than one request pending. A "PullMessagesStarted" message also stops the timer. If
 * "MessagesPulled" never arrives, no further request is sent.
 */
using OrderCentral.Xamarin.Interfaces;
using OrderCentral.Xamarin.Services.Abstractions;
using System;
using System.Timers;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.BusinessLogic
{
    public class MessageHandler : IMessageHandler
    {
        // Timer constants are in milliseconds
        private const int SCAN_TIMER_INTERVAL = 5 * 60 * 1000;

        /// <summary>
        /// Given the 300000 ms (5 × 60 × 1000) interval in the constructor. Elapsed is raised on a
        /// thread-pool thread.
        /// </summary>
        Timer _scanTimer = new System.Timers.Timer();

        public MessageHandler()
        {
            Initialize();

            // Adjust the value in milliseconds.
            _scanTimer.Interval = SCAN_TIMER_INTERVAL;

            // Stopping before sending prevents a second request while the pull is still running.
            _scanTimer.Elapsed += (source, e) =>
            {
                CancelScannerTimer();

                // Let the one pulling know that the time has elapsed, 
                // only here will the message pulling be initiated
                MessagingCenter.Send<object>(this, "PullMessages");
            };

            _scanTimer.Start();
        }

        /// <summary>
        /// Unsubscribes first, so repeated calls do not register the handlers twice.
        /// </summary>
        public void Initialize()
        {
            DeInitialize();

            // Set up the MessangingCenter subscriptions
            SubscribeToScannerMessages();
        }

        public void DeInitialize()
        {
            // Remove the MessangingCenter subscriptions
            UnsubscribeFromScannerMessages();
        }

        private void SubscribeToScannerMessages()
        {
            // MessagingCenter
            MessagingCenter.Subscribe<object>(this, "PullMessagesStarted", (sender) =>
            {
                CancelScannerTimer();
            });

            MessagingCenter.Subscribe<object>(this, "MessagesPulled", (sender) =>
            {
                _scanTimer.Start();
            });
        }

        private void UnsubscribeFromScannerMessages()
        {
            // MessagingCenter
            MessagingCenter.Unsubscribe<object>(this, "PullMessagesStarted");
            MessagingCenter.Unsubscribe<object>(this, "MessagesPulled");
        }

        private void CancelScannerTimer()
        {
            _scanTimer.Enabled = false;
            _scanTimer.Stop();
        }
    }
}
