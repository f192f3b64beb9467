/*
 * Configures the global Serilog logger with the file and logcat sinks behind one adjustable
 * minimum level. It then hands out adapters bound to a source context name.
 */
using OrderCentral.Xamarin.Common.Diagnostics;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace OrderCentral.Xamarin.Droid.Diagnostics
{
	public class SerilogLoggerProvider : ILoggerProvider
	{
        private readonly LoggingLevelSwitch loggingLevelSwitchForFileLog;

		public SerilogLoggerProvider()
		{
			try
			{
                this.loggingLevelSwitchForFileLog = new LoggingLevelSwitch(LogEventLevel.Verbose);

                // Building a provider replaces the static Log.Logger. If configuration throws, the
                // exception is swallowed and Log.Logger stays as it was.
                Log.Logger = new Serilog.LoggerConfiguration()
					.MinimumLevel.ControlledBy(loggingLevelSwitchForFileLog)
					.WriteTo.Sink<FileLogSink>(LogEventLevel.Verbose)
					.WriteTo.Sink<LogCatSink>(LogEventLevel.Verbose)
					.CreateLogger();
			}
			catch (System.Exception)
			{
			}			
		}

		public OrderCentral.Xamarin.Common.Diagnostics.ILogger Create(string name)
		{
			var logger = Log.ForContext("SourceContext", name);

			return new SerilogLogger(logger);
		}

		public OrderCentral.Xamarin.Common.Diagnostics.ILogger Create()
		{
			string name = OrderCentral.Xamarin.Common.Diagnostics.Logger.GetClassFullName(3);
			var logger = Log.ForContext("SourceContext", name);

			return new SerilogLogger(logger);
		}

		public void SetMinLevel(LogLevel logLevel)
		{
			// The switch controls the whole logger's minimum level, so the change applies to both
			// sinks.
			this.loggingLevelSwitchForFileLog.MinimumLevel = SerilogLogger.ConvertToLogEventLevel(logLevel);
		}
	}
}
