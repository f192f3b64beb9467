/*
 * The app's logging abstraction: a logger provider set once at start (LogManager.LogProvider),
 * loggers made from it per class (LogManager.ForContext), and the Log* helpers the code calls.
 * The platform head supplies the provider (SerilogLoggerProvider on Android and the desktop start).
 */
using System;
using System.Diagnostics;

namespace OrderCentral.Xamarin.Common.Diagnostics
{
    public enum LogLevel
    {
        Trace,
        Debug,
        Information,
        Warning,
        Error,
        Critical
    }

    public interface ILogger
    {
        void Log(LogLevel logLevel, int eventId, object state, Exception exception, Func<object, Exception, string> formatter);
        bool IsEnabled(LogLevel logLevel);
    }

    public interface ILoggerProvider
    {
        ILogger Create(string name);
        ILogger Create();
        void SetMinLevel(LogLevel logLevel);
    }

    public static class LogManager
    {
        public static ILoggerProvider LogProvider { get; set; }

        /// <summary>
        /// Before a provider is set, the logger forwards to whatever provider is set later.
        /// </summary>
        public static ILogger ForContext<T>() => new DeferredLogger(typeof(T).FullName);

        private class DeferredLogger : ILogger
        {
            private readonly string name;
            private ILogger logger;

            public DeferredLogger(string name)
            {
                this.name = name;
            }

            private ILogger Inner => logger ?? (logger = LogProvider?.Create(name));

            public void Log(LogLevel logLevel, int eventId, object state, Exception exception, Func<object, Exception, string> formatter) =>
                Inner?.Log(logLevel, eventId, state, exception, formatter);

            public bool IsEnabled(LogLevel logLevel) => Inner?.IsEnabled(logLevel) ?? false;
        }
    }

    public static class Logger
    {
        /// <summary>
        /// The full name of the class of the method skipFrames levels up the stack.
        /// </summary>
        public static string GetClassFullName(int skipFrames)
        {
            return new StackFrame(skipFrames, false).GetMethod()?.DeclaringType?.FullName ?? "";
        }
    }

    public static class LoggerExtensions
    {
        public static void LogInformation(this ILogger logger, string message, params object[] args) =>
            Write(logger, LogLevel.Information, null, message, args);

        public static void LogError(this ILogger logger, string message, Exception exception = null) =>
            Write(logger, LogLevel.Error, exception, message);

        public static void LogCritical(this ILogger logger, string message, Exception exception = null) =>
            Write(logger, LogLevel.Critical, exception, message);

        private static void Write(ILogger logger, LogLevel level, Exception exception, string message, params object[] args)
        {
            logger.Log(level, 0, message, exception,
                (state, ex) => args == null || args.Length == 0 ? (string)state : string.Format((string)state, args));
        }
    }
}
