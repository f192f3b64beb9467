/*
 * Update page: runs the sync steps of the update service one after the other (modules, items,
 * store items, item images when images are on, order and inventory history, order templates and
 * the client log upload) when the page appears or the button is tapped, showing the overall
 * progress, and the roles of the loaded modules for the menu. A failed step does not stop the
 * others; the errors are shown at the end.
 */
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    /// <summary>
    /// A run starts either from the button command or from OnPageAppearing, and IsBusy stops a
    /// second trigger from starting another run while one is under way. RunUpdate awaits eight step
    /// delegates in list order. Each step gets a Progress&lt;int&gt; reporter for 0 to 100 and
    /// returns an error message or nothing. ShowProgress turns a step index and its percent into
    /// one bar value and its text. Once all steps are done, the roles from the module service go
    /// out as "UserRolesFetched", which the side menu uses to rebuild its entries.
    /// </summary>
    internal class UpdatePageViewModel : ViewModelBase
    {
        private readonly IUpdateService _updateService;
        private readonly ISettingsService _settingsService;
        private readonly IModuleService _moduleService;
        private double _progress;
        private string _progressText = "";

        public UpdatePageViewModel(IUpdateService updateService, ISettingsService settingsService, IModuleService moduleService)
        {
            _moduleService = moduleService;
            _updateService = updateService;
            _settingsService = settingsService;
            IconizedButtonTapped = new Command(async () => await RunUpdate());
        }

        public ICommand IconizedButtonTapped { get; }

        public string Text => Localization.Update;

        public string Icon => "\uf021";

        public Color ButtonColor => (Color)Application.Current.Resources["Blue"];

        public double Progress
        {
            get => _progress;
            set { _progress = value; RaisePropertyChanged(() => Progress); }
        }

        public string ProgressText
        {
            get => _progressText;
            set { _progressText = value; RaisePropertyChanged(() => ProgressText); }
        }

        public override async void OnPageAppearing()
        {
            base.OnPageAppearing();
            await RunUpdate();
        }

        public async Task RunUpdate()
        {
            // Returns at once, without waiting, while a run is going. IsBusy is set before the
            // first await, so on the UI thread the page appearing and the button cannot start
            // overlapping runs.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            // The items step's closure writes this from its Result, and it is shown even when that
            // step reported an error.
            var itemCount = 0;
            var steps = new List<Func<IProgress<int>, Task<string>>>
            {
                async p => (await _updateService.UpdateModules()).ErrorMessage,
                async p => { var r = await _updateService.UpdateItems(p, CancellationToken.None); itemCount = r.Result; return r.ErrorMessage; },
                async p => (await _updateService.UpdateStoreItems(p, CancellationToken.None)).ErrorMessage,
                async p => _settingsService.UseItemImages ? (await _updateService.UpdateItemImages(p, CancellationToken.None)).ErrorMessage : null,
                async p => (await _updateService.UpdateOrderHistory()).ErrorMessage,
                async p => (await _updateService.UpdateInventoryHistory()).ErrorMessage,
                async p => (await _updateService.UpdateOrderTemplates()).ErrorMessage,
                async p => (await _updateService.SendClientLog()).ErrorMessage
            };

            var errors = new List<string>();
            for (var i = 0; i < steps.Count; i++)
            {
                // Each pass needs its own copy because the Progress callbacks can run later. A
                // lambda that captured i would see a later value and draw the bar for the wrong
                // step.
                var step = i;
                ShowProgress(step, 0);
                var error = await steps[step](new Progress<int>(percent => ShowProgress(step, percent)));
                // Null or empty counts as success, so the images step, which returns null when
                // images are off, adds no error.
                if (!string.IsNullOrEmpty(error))
                {
                    errors.Add(error);
                }
            }

            Progress = 1;
            // The first line is the item count, then each error on its own line. With 120 items
            // and one failed step, the text has two lines.
            ProgressText = string.Join("\n", new[] { $"{Localization.NumberOfItems}: {itemCount}" }.Concat(errors));
            IsBusy = false;
            // Sent after every run, failed steps or not, so the menu shows the roles of the
            // modules loaded now.
            MessagingCenter.Send<object, int>(this, "UserRolesFetched", _moduleService.GetUserRoles());
            if (errors.Count > 0)
            {
                await DialogService.ShowAlertAsync(string.Join("\n", errors), Localization.Warning, Localization.OK);
            }
        }

        private void ShowProgress(int step, int percent)
        {
            // The divisor 8 is the number of entries in steps. For example, step 2 at 50 percent
            // gives (2 + 0.5) / 8 = 0.3125. Adding or removing a step needs this divisor to match.
            Progress = (step + percent / 100.0) / 8;
            // The cast truncates, so 0.3125 shows as 31%.
            ProgressText = $"{Localization.UpdateProgressText} {(int)(Progress * 100)}%";
        }
    }
}
