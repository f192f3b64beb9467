/*
 * Carries shared-code log calls into Serilog. Each call is first checked against the Serilog
 * logger's enabled levels, and its level is translated. The caller's formatter then builds the
 * text, which is written together with the exception at the matching Serilog level.
 */
using OrderCentral.Xamarin.Common.Diagnostics;
using Serilog;
using System;

namespace OrderCentral.Xamarin.Droid.Diagnostics
{
    /// <summary>
    /// Adapts the Common.Diagnostics ILogger interface onto a Serilog logger.
    /// </summary>
    public class SerilogLogger : OrderCentral.Xamarin.Common.Diagnostics.ILogger
    {
        /// <summary>
        /// Serilog logger that arrives with a SourceContext property already bound when
        /// SerilogLoggerProvider creates it, so every event carries that name.
        /// </summary>
        private readonly Serilog.ILogger logger;

        public SerilogLogger(Serilog.ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Maps the six LogLevel values one to one onto Serilog levels; any other value throws,
        /// including from IsEnabled.
        /// </summary>
        public static Serilog.Events.LogEventLevel ConvertToLogEventLevel(LogLevel logLevel) =>
            logLevel switch
            {
                LogLevel.Trace => Serilog.Events.LogEventLevel.Verbose,
                LogLevel.Debug => Serilog.Events.LogEventLevel.Debug,
                LogLevel.Information => Serilog.Events.LogEventLevel.Information,
                LogLevel.Warning => Serilog.Events.LogEventLevel.Warning,
                LogLevel.Error => Serilog.Events.LogEventLevel.Error,
                LogLevel.Critical => Serilog.Events.LogEventLevel.Fatal,
                _ => throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null)
            };

        public void Log(LogLevel logLevel, int eventId, object state, Exception exception, Func<object, Exception, string> formatter)
        {
            // The enabled check comes first, so the formatter never runs for events that would be
            // thrown away.
            if (!this.IsEnabled(logLevel))
            {
                return;
            }

            var logEventLevel = ConvertToLogEventLevel(logLevel);
            // The formatted text becomes the Serilog message template, so braces in it are parsed
            // as template syntax.
            string messageFromFormatter = formatter(state, exception);

            switch (logEventLevel)
            {
                case Serilog.Events.LogEventLevel.Verbose:
                    this.logger.Verbose(exception, messageFromFormatter);
                    break;
                case Serilog.Events.LogEventLevel.Debug:
                    this.logger.Debug(exception, messageFromFormatter);
                    break;
                case Serilog.Events.LogEventLevel.Information:
                    this.logger.Information(exception, messageFromFormatter);
                    break;
                case Serilog.Events.LogEventLevel.Warning:
                    this.logger.Warning(exception, messageFromFormatter);
                    break;
                case Serilog.Events.LogEventLevel.Error:
                    this.logger.Error(exception, messageFromFormatter);
                    break;
                case Serilog.Events.LogEventLevel.Fatal:
                    this.logger.Fatal(exception, messageFromFormatter);
                    break;
                // Unreachable, since ConvertToLogEventLevel throws for any value outside the six
                // it maps.
                default:
                    break;
            }
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            // Whether a level is enabled depends on the Serilog logger's minimum level, which the
            // provider's level switch controls.
            return this.logger.IsEnabled(ConvertToLogEventLevel(logLevel));
        }
    }
}
