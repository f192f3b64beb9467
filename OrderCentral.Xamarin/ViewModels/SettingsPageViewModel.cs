/*
 * Backs the settings screen. Most toggles read and write straight through ISettingsService, while
 * the login fields start from the stored customer id and shared key and are sent to ILoginService
 * by the login command. A successful login may register the device with an Azure notification hub
 * and then broadcasts UserHasLoggedIn over MessagingCenter. Advanced settings sit behind a PIN
 * prompt, and _passwordOK remembers a correct entry until the section is switched off. Each time
 * the page appears it may offer a store update, and it starts background push registration and a
 * module refresh.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Services.PushNotificationService;
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    internal class SettingsPageViewModel : ViewModelBase
    {
        readonly ISettingsService settingsService;
        /// <summary>
        /// Cached copy of the stored image setting, read once in the constructor; the UseItemImages
        /// setter keeps this copy and the store in step.
        /// </summary>
        bool _useItemImages;

        readonly ILoginService _loginService;
        readonly IClientSettingsService _clientSettingsService;
        readonly IUpdateService _updateService;
        readonly IModuleService _moduleService;
        bool _showAdvancedSettings;
        /// <summary>
        /// Set only by a correct PIN in AskForPassword and cleared whenever advanced settings are
        /// switched off, so each new opening asks for the PIN again.
        /// </summary>
        bool _passwordOK;

        /// <summary>
        /// Stops OnPageAppearing from registering for push again once a background registration has
        /// finished during this view model's life.
        /// </summary>
        bool _didRegisterPush;

        public SettingsPageViewModel(ISettingsService settingsService, ILoginService loginService, IClientSettingsService clientSettingsService,
                                     IUpdateService updateService, IModuleService moduleService)
        {
            this.settingsService = settingsService;
            _useItemImages = settingsService.UseItemImages;
            _loginService = loginService;
            IconizedButtonTapped = new Command(DoLogin);
            // The entry fields start filled with the stored customer id and shared key rather than
            // empty.
            LoginText = settingsService.CustomerId;
            Password = settingsService.SharedKey;
            _clientSettingsService = clientSettingsService;
            _updateService = updateService;
            _moduleService = moduleService;
        }

        public bool IsUIEnabled => !IsLoggingIn;

        public bool UseItemImages
        {
            get => _useItemImages;
            set
            {
                // Returns early on an unchanged value, so the store is not rewritten and no change
                // notice fires.
                if (_useItemImages == value)
                {
                    return;
                }
                _useItemImages = value;
                settingsService.UseItemImages = value;
                RaisePropertyChanged(() => UseItemImages);
            }
        }

        public bool ShowAdvancedSettings
        {
            get => _showAdvancedSettings;

            set
            {
                // Three cases. Turning on after a correct PIN shows the section. Turning on
                // without one only starts the PIN prompt and leaves the backing value unchanged.
                // Turning off hides the section and forgets the PIN.
                if (_passwordOK && value)
                {
                    _showAdvancedSettings = value;
                    RaisePropertyChanged(() => ShowAdvancedSettings);
                    return;
                }
                if (value)
                {
                    // AskForPassword is async void, so this returns before the user answers; the
                    // dialog's outcome later sets this property again.
                    AskForPassword();
                    return;
                }
                _showAdvancedSettings = false;
                _passwordOK = false;
                RaisePropertyChanged(() => ShowAdvancedSettings);
            }
        }

        readonly string PINCode = "1155"; //don't change, keep it simple instead of adding another string

        /// <summary>
        /// Example: the user toggles on and types the matching PIN, so _passwordOK becomes true and
        /// the nested ShowAdvancedSettings = true takes the setter's first branch. A cancel (null)
        /// or a wrong PIN sets the property to false, which raises a change so the bound toggle is
        /// told to show false.
        /// </summary>
        async void AskForPassword()
        {
            //show alert AskForPassword
            var pwd = await DialogService.ShowInputDialog(Localization.EnterPIN, Localization.PIN, Localization.OK, Localization.Cancel, Localization.PIN, true);
            if (pwd == null)
            {
                ShowAdvancedSettings = false;
                return;
            }
            if (pwd == PINCode)
            {
                _passwordOK = true;
                ShowAdvancedSettings = true;
                return;
            }
            await DialogService.ShowAlertAsync(Localization.WrongPinMessage, Localization.WrongPinTitle, Localization.OK);
            _passwordOK = false;
            ShowAdvancedSettings = false;
            return;
        }

        public bool WarnOverBigQuantity
        {
            // The warning toggles keep no local copy: they read and write the settings store
            // directly and raise a change notice on every set, even when the value is unchanged.
            get => settingsService.ShouldWarnOnBigQuantity;
            set
            {
                settingsService.ShouldWarnOnBigQuantity = value;
                RaisePropertyChanged(() => WarnOverBigQuantity);
            }
        }

        public bool WarnInventoryQuantity
        {
            get => settingsService.ShouldWarnOnBigInventory;
            set
            {
                settingsService.ShouldWarnOnBigInventory = value;
                RaisePropertyChanged(() => WarnInventoryQuantity);
            }
        }


        public bool WarnOnDoubleTap
        {
            get => settingsService.ShouldWarnOnDoubleTap;
            set
            {
                settingsService.ShouldWarnOnDoubleTap = value;
                RaisePropertyChanged(() => WarnOnDoubleTap);
            }
        }


        public string ServerAddress
        {
            get => settingsService.ServerAddress;
            set
            {
                settingsService.ServerAddress = value;
                RaisePropertyChanged(() => ServerAddress);
            }
        }

        /// <summary>
        /// Resolved through DependencyService from the platform implementation on each read.
        /// </summary>
        public string VersionNumber => DependencyService.Get<Interfaces.IGetAppVersion>().GetApplicationVersion();

        string _login;
        public string LoginText
        {
            get => _login;

            set
            {
                _login = value;
                RaisePropertyChanged(() => LoginText);
            }
        }

        string _password;
        public string Password
        {
            get => _password;

            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
            }
        }

        public Color ButtonColor => (Color)global::Xamarin.Forms.Application.Current.Resources["Blue"];

        public string Icon => "\uF2F6";

        public string Text => Localization.LoginButton;

        bool _isLoggingIn;
        public bool IsLoggingIn
        {
            get => _isLoggingIn;
            set
            {
                _isLoggingIn = value;
                RaisePropertyChanged(() => IsLoggingIn);
                // IsUIEnabled is derived from this flag, so both notices are raised to keep bound
                // controls in step.
                RaisePropertyChanged(() => IsUIEnabled);
            }
        }

        public ICommand IconizedButtonTapped { get; private set; }

        /// <summary>
        /// Async void command handler; the IsLoggingIn check drops taps that arrive while a login
        /// is still being awaited.
        /// </summary>
        protected async void DoLogin()
        {
            if (IsLoggingIn)
            {
                return;
            }

            // When a shared key is already stored, the user must confirm before logging in again;
            // declining leaves everything unchanged.
            if (!string.IsNullOrEmpty(settingsService.SharedKey))
            {
                bool confirmed = await DialogService.ShowConfirmAsync(Resources.Localization.SettingsLogInConfirm, "", Resources.Localization.Yes, Resources.Localization.No);
                if (!confirmed)
                {
                    return;
                }
            }

            MessagingCenter.Send<object>(this, "HideKeyboard");

            // Both fields must be non-empty; if either is empty the same PasswordCannotBeEmpty
            // alert is shown, even when only the login is missing.
            if (!string.IsNullOrEmpty(_password) && !string.IsNullOrEmpty(_login))
            {
                IsLoggingIn = true;
                var result = await _loginService.Login(_login, _password);
                IsLoggingIn = false;

                if (result.Result)
                {
                    // On success the last full sync time is overwritten with a fixed parsed value,
                    // replacing whatever was stored.
                    settingsService.LastFullSync = DateTime.Parse("1970-01-01");
                    // Push registration is attempted only when messages are enabled, both hub
                    // settings are non-empty and the platform reports that notification permission
                    // was granted.
                    if (settingsService.MessagesEnabled && !string.IsNullOrEmpty(_clientSettingsService.AzureHubListenConnectionString) && !string.IsNullOrEmpty(_clientSettingsService.AzureHubName))
                    {
                        IPushNotificationService pushService = DependencyService.Get<IPushNotificationService>();
                        if (pushService.GrantedNotificationPermission())
                        {
                            // The stored registration id is overwritten before the device
                            // registers with the hub under the customer id.
                            await SecureStorage.SetAsync("AzureRegistrationId", "");
                            await pushService.RegisterInAzureServerAsync(settingsService.CustomerId, _clientSettingsService.AzureHubName, _clientSettingsService.AzureHubListenConnectionString);
                        }
                    }
                    // Subscribers learn of the login and receive the current image setting as the
                    // payload.
                    MessagingCenter.Send<object, bool>(this, "UserHasLoggedIn", UseItemImages);
                }
                else
                {

                    // A failed login shows the service's own error message when there is one,
                    // otherwise a generic invalid-login text.
                    if (string.IsNullOrEmpty(result.ErrorMessage))
                    {
                        await DialogService.ShowAlertAsync(Resources.Localization.InvalidLoginOrPassword,
                                                           Resources.Localization.LoginFailed, Resources.Localization.OK);
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync(result.ErrorMessage,
                                                           Resources.Localization.LoginFailed, Resources.Localization.OK);
                    }
                }
            }
            else
            {
                await DialogService.ShowAlertAsync(Localization.PasswordCannotBeEmpty,
                                                   "", Resources.Localization.OK);
            }
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            var appVersionService = DependencyService.Resolve<Interfaces.IGetAppVersion>();
            // The App flag is set before the check starts, so later appearances skip the check
            // unless other code clears the flag.
            if (!(global::Xamarin.Forms.Application.Current as App).DidCheckStoreUpdates)
            {
                (global::Xamarin.Forms.Application.Current as App).DidCheckStoreUpdates = true;
                appVersionService.IsUpdateInStoreAvailable(() =>
                {
                    // The callback's confirm dialog is shown through the main thread; answering
                    // yes opens the store through the same version service.
                    Device.InvokeOnMainThreadAsync(async () =>
                    {
                        if (await DialogService.ShowConfirmAsync(Localization.UpdateAvailable, "", Localization.Yes, Localization.No))
                        {
                            appVersionService.GoToAppStore();
                        }
                    });
                });

            }
            // Runs on the thread pool without being awaited, so the page is not held up;
            // _didRegisterPush is set only after the registration call completes.
            Task.Run(async () =>
               {
                   if (settingsService.MessagesEnabled && !string.IsNullOrEmpty(settingsService.CustomerId) && !_didRegisterPush
                    && !string.IsNullOrEmpty(_clientSettingsService.AzureHubListenConnectionString) && !string.IsNullOrEmpty(_clientSettingsService.AzureHubName))
                   {
                       var pushService = DependencyService.Get<IPushNotificationService>();
                       await pushService.RegisterInAzureServerAsync(settingsService.CustomerId, _clientSettingsService.AzureHubName, _clientSettingsService.AzureHubListenConnectionString);
                       _didRegisterPush = true;
                   }
               });

            // Module refresh runs only when a shared key is stored; once it completes, the roles
            // value from IModuleService is broadcast as UserRolesFetched.
            Task.Run(async () =>
               {
                   if (!string.IsNullOrEmpty(settingsService.SharedKey))
                   {
                       await _updateService.UpdateModulesBackgroundTask();
                       MessagingCenter.Send<object, int>(this, "UserRolesFetched", _moduleService.GetUserRoles());
                   }
               });

        }
    }
}
