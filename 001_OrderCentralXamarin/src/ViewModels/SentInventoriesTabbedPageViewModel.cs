/*
 * The sent tab: the inventory confirmations of the history, newest first, each green when the
 * server took it and red when it reported an error, loaded at the start and again when a
 * send has finished ("ShowSentTab"). Tapping one sends "SentInventorySelected", which
 * the tabbed page answers by showing the confirmation; the button creates a new inventory as the
 * other tab's button does.
 */
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.ViewModels.Base;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    internal class SentInventoriesTabbedPageViewModel : ViewModelBase
    {
        private readonly IInventoryService _inventoryService;
        private ObservableCollection<SentInventoryListItem> _listItems;

        public SentInventoriesTabbedPageViewModel(IInventoryService inventoryService)
        {
            _inventoryService = inventoryService;
            IconizedButtonTapped = new Command(() => MessagingCenter.Send<object>(this, "GenericTabbedPageButtonTapped"));
            MessagingCenter.Subscribe<object>(this, "ShowSentTab", sender => LoadHistory());
            LoadHistory();
        }

        public ICommand IconizedButtonTapped { get; }

        public string Text => Localization.CreateNew;

        public string Icon => "\uF055";

        public Color ButtonColor => (Color)Application.Current.Resources["Blue"];

        public ObservableCollection<SentInventoryListItem> ListItems
        {
            get => _listItems;
            set
            {
                _listItems = value;
                RaisePropertyChanged(() => ListItems);
            }
        }

        public SentInventoryListItem SelectedItem
        {
            get => null;
            set
            {
                if (value != null)
                {
                    MessagingCenter.Send<SentInventoriesTabbedPageViewModel, SentInventoryListItem>(this, "SentInventorySelected", value);
                    RaisePropertyChanged(() => SelectedItem);
                }
            }
        }

        private void LoadHistory()
        {
            ListItems = new ObservableCollection<SentInventoryListItem>(_inventoryService.GetHistory().Select(c => new SentInventoryListItem
            {
                Title = string.IsNullOrEmpty(c.Name) ? c.Registered.ToLocalTime().ToString("yyyy-MM-dd HH:mm") : c.Name,
                NumberOfRows = c.Confirmations?.Count ?? 0,
                StatusColor = c.Error ? Color.Red : Color.Green,
                Parent = c
            }));
        }
    }
}
