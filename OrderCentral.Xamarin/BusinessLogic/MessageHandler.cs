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
        private const int PULL_TIMER_INTERVAL = 5 * 60 * 1000;

        /// <summary>
        /// Given the 300000 ms (5 × 60 × 1000) interval in the constructor. Elapsed is raised on a
        /// thread-pool thread.
        /// </summary>
        Timer _pullTimer = new System.Timers.Timer();

        public MessageHandler()
        {
            Initialize();

            // Adjust the value in milliseconds.
            _pullTimer.Interval = PULL_TIMER_INTERVAL;

            // Stopping before sending prevents a second request while the pull is still running.
            _pullTimer.Elapsed += (source, e) =>
            {
                CancelPullTimer();

                // Let the one pulling know that the time has elapsed, 
                // only here will the message pulling be initiated
                MessagingCenter.Send<object>(this, "PullMessages");
            };

            _pullTimer.Start();
        }

        /// <summary>
        /// Unsubscribes first, so repeated calls do not register the handlers twice.
        /// </summary>
        public void Initialize()
        {
            DeInitialize();

            // Set up the MessagingCenter subscriptions
            SubscribeToPullMessages();
        }

        public void DeInitialize()
        {
            // Remove the MessagingCenter subscriptions
            UnsubscribeFromPullMessages();
        }

        private void SubscribeToPullMessages()
        {
            // MessagingCenter
            MessagingCenter.Subscribe<object>(this, "PullMessagesStarted", (sender) =>
            {
                CancelPullTimer();
            });

            MessagingCenter.Subscribe<object>(this, "MessagesPulled", (sender) =>
            {
                _pullTimer.Start();
            });
        }

        private void UnsubscribeFromPullMessages()
        {
            // MessagingCenter
            MessagingCenter.Unsubscribe<object>(this, "PullMessagesStarted");
            MessagingCenter.Unsubscribe<object>(this, "MessagesPulled");
        }

        private void CancelPullTimer()
        {
            _pullTimer.Enabled = false;
            _pullTimer.Stop();
        }
    }
}
