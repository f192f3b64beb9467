/*
 * Asynchronous alert, confirm and text-input dialogs. The confirm yields a bool, the input yields
 * a string, and secureInput asks for masked entry.
 */
using System.Threading.Tasks;

namespace OrderCentral.Xamarin.Services.DialogService
{
    public interface IDialogService
    {
        Task ShowAlertAsync(string message, string title, string buttonLabel);
        Task<bool> ShowConfirmAsync(string message, string title, string okText, string cancelText);
        Task<string> ShowInputDialog(string message, string title, string okText, string cancelText, string placeholder, bool secureInput);
    }
}
