/*
 * Wraps synchronous System.IO file and directory calls in Task.Run and reports each outcome
 * through a TaskCompletionSource, turning exceptions into false or an empty array instead of
 * rethrowing. Write and CreateDirectory take a static lock shared by every instance, so within the
 * process appends and directory creation never run at the same time.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using OrderCentral.Xamarin.Services.Abstractions;

namespace OrderCentral.Xamarin.Services.Implementations
{
    public class FileSystem : IFileSystem
    {
        private static readonly object Lock = new object();

        public void Dispose()
        {
        }

        public async Task<byte[]> Read(string uri)
        {
            // The task is already complete after the await, so checking IsFaulted never blocks; a
            // failed read, such as a missing file, yields an empty array.
            var tcs = new TaskCompletionSource<byte[]>();
            var task = tcs.Task;
            await Task.Run(() =>
            {
                try
                {
                    var result = File.ReadAllBytes(uri);
                    tcs.SetResult(result);
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            });

            return task.IsFaulted ? new byte[0] : task.Result;
        }

        /// <summary>
        /// Writes 'Content' to file found at 'uri'
        /// </summary>
        /// <returns>bool indicating success</returns>
        public async Task<bool> Write(string uri, byte[] content)
        {
            var tcs = new TaskCompletionSource<bool>();
            var task = tcs.Task;
            await Task.Run(() =>
            {
                try
                {
                    lock (Lock)
                    {
                        // Append creates the file when it is absent and adds to its end, so
                        // repeated writes build up instead of replacing earlier content.
                        using (var stream = File.Open(uri, System.IO.FileMode.Append))
                        {
                            using (var writer = new BinaryWriter(stream))
                            {
                                writer.Write(content);
                            }
                        }
                        tcs.TrySetResult(true);
                    }
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            });

            // False when opening or writing threw.
            return !task.IsFaulted;
        }

        public Task<bool> Create(string uri)
        {
            throw new NotImplementedException();
        }

        public async Task<bool> Delete(string uri)
        {
            var tcs = new TaskCompletionSource<bool>();
            var task = tcs.Task;
            await Task.Run(() =>
            {
                try
                {
                    // File.Delete does not throw for a file that doesn't exist, so deleting an
                    // absent file still returns true; a missing directory in the path makes it
                    // false.
                    File.Delete(uri);
                    tcs.SetResult(true);
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            });

            return !task.IsFaulted;
        }

        public Task InstallAndTerminate(string uri, Action completed)
        {
            throw new NotImplementedException();
        }

        public Task CreateDirectory(string uri)
        {
            var tcs = new TaskCompletionSource<bool>();
            var task = tcs.Task;
            // Not awaited: the caller gets the TaskCompletionSource task, which finishes once the
            // background work does.
            Task.Run(() =>
            {
                try
                {
                    lock (Lock)
                    {
                        if (!Directory.Exists(uri))
                        {
                            // Directory creation is recursive.
                            Directory.CreateDirectory(uri);
                            tcs.TrySetResult(true);
                        }
                        // After a successful creation the result is already true, so this call has
                        // no effect; it yields false only when the directory already existed.
                        tcs.TrySetResult(false);
                    }
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            });

            return task;
        }

        public Task<bool> Install(string uri)
        {
            throw new NotImplementedException();
        }
    }
}
