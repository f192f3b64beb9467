/*
 * Serilog sink that appends each event as one pipe-separated line to the log file named in the app
 * settings. The line holds timestamp, level, source context, customer id and rendered message,
 * plus the exception text when there is one. Writes from all instances go through one static lock
 * and are retried on failure.
 */
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.ViewModels.Base;
using Serilog.Core;
using Serilog.Events;
using System;
using System.IO;

namespace OrderCentral.Xamarin.Droid.Diagnostics
{
    public class FileLogSink : ILogEventSink
    {
        private static readonly object LoggingLock = new object();

        private readonly IFormatProvider formatProvider;
        private readonly ISettingsService settings;

        public FileLogSink()
        {
            // Settings are resolved when the sink is built, so ISettingsService must be registered
            // with ViewModelLocator before the Serilog logger is configured.
            this.settings = ViewModelLocator.Resolve<ISettingsService>();
        }

        public FileLogSink(IFormatProvider formatProvider) : this()
        {
            this.formatProvider = formatProvider;
        }

        public void Emit(LogEvent logEvent)
        {
            string sourceContext = "Default";

            if (logEvent.Properties.TryGetValue("SourceContext", out var sourceContextPropertyValue))
            {
                if (sourceContextPropertyValue is ScalarValue sourceContextValue && sourceContextValue.Value is string)
                {
                    sourceContext = (string)sourceContextValue.Value;
                }
            }

            // The s format gives a sortable date and time without the offset. LogPath and
            // CustomerId are read on every event, so setting changes apply from the next line on.
            var logMessage = $"{logEvent.Timestamp.DateTime:s}|{logEvent.Level}|{sourceContext}|{settings.CustomerId}|{logEvent.RenderMessage(this.formatProvider)}{Environment.NewLine}";

            if (logEvent.Exception != null)
            {
                logMessage = $"{logEvent.Timestamp.DateTime:s}|{logEvent.Level}|{sourceContext}|{settings.CustomerId}|{logEvent.RenderMessage(this.formatProvider)}{Environment.NewLine}{logEvent.Exception}{Environment.NewLine}";
            }

            TryAppendToLogFile(settings.LogPath, logMessage);
        }

        private static void TryAppendToLogFile(string path, string logMessage)
        {
            lock(LoggingLock)
            {
                const int maxRetries = 3;
                var retryCount = 1;

                // At most three attempts are made, with no delay: retryCount goes 1, 2, 3 on
                // failures, the loop ends at 4, and the message is dropped. A
                // FileNotFoundException ends at once without retrying.
                do
                {
                    try
                    {
                        File.AppendAllText(path, logMessage);
                        return;
                    }
                    catch (FileNotFoundException ex)
                    {
                        System.Console.WriteLine(ex);
                        return;
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex);
                        retryCount++;
                    }
                } while (retryCount <= maxRetries);
            }
        }
    }
}
