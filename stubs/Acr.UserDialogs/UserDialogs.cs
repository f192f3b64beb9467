/*
 * Stand-in for the Acr.UserDialogs package (dialogs are the host's part; the package is not served
 * by any registry here): each dialog prints its title, message and buttons to the console and
 * reads the typed answer through ReadLine, which the desktop start points at its input.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum InputType
    {
        Default,
        Name,
        Password
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public string Placeholder { get; set; }
        public InputType InputType { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
    }

    public interface IUserDialogs
    {
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogs();

        /// <summary>Where typed answers come from; the console by default.</summary>
        public static Func<Task<string>> ReadLine { get; set; } = () => Task.FromResult(Console.ReadLine());

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            Console.WriteLine($"[alert] {title}: {message} [{okText}]");
            return Task.CompletedTask;
        }

        public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            Console.WriteLine($"[confirm] {title}: {message} [{okText}] / [{cancelText}]");
            var answer = (await ReadLine())?.Trim();
            return string.Equals(answer, okText, StringComparison.OrdinalIgnoreCase);
        }

        public async Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
        {
            Console.WriteLine($"[prompt] {config.Title}: {config.Message} ({config.Placeholder}) [{config.OkText}] / [{config.CancelText}] – an empty line cancels");
            var answer = await ReadLine();
            return new PromptResult(!string.IsNullOrEmpty(answer), answer);
        }
    }
}
