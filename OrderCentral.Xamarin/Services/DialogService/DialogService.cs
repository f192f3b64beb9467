/*
 * Shows alerts, yes/no confirmations and text prompts through the shared Acr.UserDialogs instance.
 * The library's task goes back to the caller so it can await the user's answer.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace OrderCentral.Xamarin.Services.DialogService
{
    public class DialogService : IDialogService
    {
        public Task ShowAlertAsync(string message, string title, string buttonLabel)
        {
            return UserDialogs.Instance.AlertAsync(message, title, buttonLabel);
        }

        public Task<bool> ShowConfirmAsync(string message, string title, string okText, string cancelText)
        {
            // Completes with true when the user taps okText and false for cancelText.
            return UserDialogs.Instance.ConfirmAsync(message, title, okText, cancelText);
        }

        public async Task<string> ShowInputDialog(string message, string title, string okText, string cancelText, string placeholder, bool secureInput)
        {
            // secureInput picks a masked password field; otherwise a name-style text field is
            // used.
            var result = await UserDialogs.Instance.PromptAsync(new PromptConfig
            {
                Message = message,
                Title = title,
                OkText = okText,
                CancelText = cancelText,
                Placeholder = placeholder,
                InputType = secureInput ? InputType.Password : InputType.Name
            });

            // Cancelling returns null rather than an empty string, so callers can tell a dismissed
            // prompt from blank input.
            if (result.Ok)
            {
                return result.Text;
            }

            return null;
        }
    }
}
