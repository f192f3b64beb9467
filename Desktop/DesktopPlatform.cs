/*
 * The Xamarin.Forms platform set-up that Forms.Init does on a device (renderer stand-in, the host's
 * part): one main thread that runs queued work in order, the platform services Device calls
 * (main-thread dispatch, timers, the animation ticker, named sizes) and the system resources.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace OrderCentral.Xamarin.Desktop
{
    /// <summary>
    /// One queue with one consumer: the thread that calls Run executes posted actions in FIFO
    /// order, while any thread may post.
    /// </summary>
    public static class MainLoop
    {
        private static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        private static int _mainThreadId;

        public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == _mainThreadId;

        /// <summary>When the last queued work ran, and how much waits; the console prints when idle.</summary>
        public static DateTime LastActivity { get; private set; } = DateTime.UtcNow;

        /// <summary>
        /// Counts actions still queued, not one that is running.
        /// </summary>
        public static int Pending => Queue.Count;

        public static void Post(Action action) => Queue.Add(action);

        /// <summary>Runs queued work on the calling thread until Stop is called.</summary>
        public static void Run()
        {
            // Both are set before the first action, so awaits inside actions resume on this loop
            // and IsMainThread holds here.
            _mainThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(new MainSynchronizationContext());
            // Blocks while the queue is empty. After Stop, actions already queued still run before
            // the loop ends.
            foreach (var action in Queue.GetConsumingEnumerable())
            {
                try
                {
                    LastActivity = DateTime.UtcNow;
                    action();
                    // Stamped again after the action, so idle time is measured from the end of the
                    // last action.
                    LastActivity = DateTime.UtcNow;
                }
                catch (Exception ex)
                {
                    // A failing action is printed and the loop keeps going.
                    Console.Error.WriteLine("Unhandled: " + ex);
                }
            }
        }

        /// <summary>
        /// After CompleteAdding, any further Post throws InvalidOperationException.
        /// </summary>
        public static void Stop() => Queue.CompleteAdding();

        private class MainSynchronizationContext : SynchronizationContext
        {
            /// <summary>
            /// Continuations posted to this context become queued main loop actions.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => MainLoop.Post(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class DesktopPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => !MainLoop.IsMainThread;

        /// <summary>
        /// Reports Android, so platform checks in shared code take the Android branch.
        /// </summary>
        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);

        public Ticker CreateTicker() => new DesktopTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        /// <summary>
        /// UTF-8 bytes are hashed with MD5 and returned as 32 lowercase hex characters.
        /// </summary>
        public string GetMD5Hash(string input)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Fixed sizes per name; any name not listed, such as Default or Body, gets 14.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Title: case NamedSize.Header: return 24;
                default: return 14;
            }
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(0, 0));

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            Http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new DesktopStorage();

        /// <summary>
        /// Opening an address only prints it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[open] " + uri);

        public void QuitApplication() => MainLoop.Stop();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            // The threading timer fires on a pool thread and posts the callback to the main loop.
            // A false return disposes the timer, which the lambda reaches through the captured
            // variable.
            timer = new Timer(_ => MainLoop.Post(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }

        private class DesktopTicker : Ticker
        {
            private Timer _timer;

            /// <summary>
            /// Signals every 16 ms, about 60 per second, and each one runs on the main loop.
            /// </summary>
            protected override void EnableTimer() =>
                _timer = new Timer(_ => MainLoop.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => _timer?.Dispose();
        }
    }

    /// <summary>The app's store (the image cache of UriImageSource): a folder in the personal folder.</summary>
    public class DesktopStorage : IIsolatedStorageFile
    {
        /// <summary>
        /// All store paths are relative to a ".store" folder inside the personal folder.
        /// </summary>
        private static readonly string Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".store");

        private static string Full(string path) => Path.Combine(Root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        /// <summary>
        /// Without a share mode, others may read the file.
        /// </summary>
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    public class DesktopDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Pixel size is the scaled size times ScalingFactor: 360 × 3 = 1080 and 640 × 3 = 1920.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    public class DesktopSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            // Each device style key gets an empty Label style, so lookups of Device.Styles find an
            // entry.
            foreach (var key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey,
                Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey, Device.Styles.CaptionStyleKey })
            {
                resources[key] = new Style(typeof(Label));
            }
            return resources;
        }
    }
}
