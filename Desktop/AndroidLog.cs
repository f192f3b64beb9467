/*
 * Desktop stand-in for the Android system log (Android.Util.Log) that the Android head's
 * LogCatSink writes to: each line goes to standard error, tagged and with its level.
 */
namespace Android.Util
{
    public static class Log
    {
        public static void Verbose(string tag, string message) => Write("V", tag, message);
        public static void Debug(string tag, string message) => Write("D", tag, message);
        public static void Info(string tag, string message) => Write("I", tag, message);
        public static void Warn(string tag, string message) => Write("W", tag, message);
        public static void Error(string tag, string message) => Write("E", tag, message);

        private static void Write(string level, string tag, string message) =>
            System.Console.Error.WriteLine($"{level}/{tag}: {message}");
    }
}
