/*
 * Serilog sink that writes each event to Android logcat under one fixed tag. It prefixes the
 * rendered message with its source context and maps each Serilog level to a logcat priority.
 */
using Android.Util;
using Serilog.Core;
using Serilog.Events;
using System;

namespace OrderCentral.Xamarin.Droid.Diagnostics
{
    public class LogCatSink : ILogEventSink
    {
        private const string Tag = "oc.example";

        private readonly IFormatProvider formatProvider;

        public LogCatSink() : base()
        {
        }

        public LogCatSink(IFormatProvider formatProvider)
        {
            this.formatProvider = formatProvider;
        }

        public void Emit(LogEvent logEvent)
        {
            // Only a string scalar SourceContext is used; a missing or non-string value keeps the
            // Default label.
            string sourceContext = "Default";

            if (logEvent.Properties.TryGetValue("SourceContext", out var sourceContextPropertyValue))
            {
                if (sourceContextPropertyValue is ScalarValue sourceContextValue && sourceContextValue.Value is string)
                {
                    sourceContext = (string) sourceContextValue.Value;
                }
            }

            var message = $"{sourceContext} {logEvent.RenderMessage(this.formatProvider)}";
            // Exception text is appended only for Warning, Error and Fatal, and lower levels drop
            // it. With no exception, those messages still end in a newline.
            var exceptionMessage = logEvent.Exception?.ToString() ?? "";

            switch (logEvent.Level)
            {
                case LogEventLevel.Verbose:
                    Log.Verbose(Tag, message);
                    break;
                case LogEventLevel.Debug:
                    Log.Debug(Tag, message);
                    break;
                case LogEventLevel.Information:
                    Log.Info(Tag, message);
                    break;
                case LogEventLevel.Warning:
                    Log.Warn(Tag, message + "\n" + exceptionMessage);
                    break;
                case LogEventLevel.Error:
                    Log.Error(Tag, message + "\n" + exceptionMessage);
                    break;
                // Fatal is written at Error priority with a FATAL prefix, so it can be told apart
                // from ordinary errors.
                case LogEventLevel.Fatal:
                    Log.Error(Tag, "FATAL: " + message + "\n" + exceptionMessage);
                    break;
                default:
                    break;
            }
        }
    }
}
