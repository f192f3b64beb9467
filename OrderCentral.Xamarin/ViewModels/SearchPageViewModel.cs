/*
 * Search page: typed text is looked up through the item service. Tapping a found item shows it in
 * the product detail card, and the button then hands it, with the quantity set there, to the list
 * the page was opened from ("SearchScanItemSelected") and goes back. With nothing chosen the button
 * opens the scanner, whose SearchScannerActions hand over a scanned item the same way.
 */
using OrderCentral.Xamarin.BusinessLogic;
using OrderCentral.Xamarin.Constants;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.ViewModels.Base;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    /// <summary>
    /// Keeps no found-item state beyond FoundItemsSource and the selected item. The button has two
    /// modes: with no selection it opens the scanner, and with a selection it saves that item.
    /// </summary>
    internal class SearchPageViewModel : ViewModelBase
    {
        private readonly IItemService _itemService;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Set from the navigation data with as, so navigation data of any other type leaves it
        /// null. It is used only to build the SearchScannerActions when the scanner opens.
        /// </summary>
        private IBaseOrder _currentOrder;
        private string _searchText;
        private SearchListItem _selectedItem;

        public SearchPageViewModel(IItemService itemService, ISettingsService settingsService)
        {
            _itemService = itemService;
            _settingsService = settingsService;
            IconizedButtonTapped = new Command(IconizedButtonTap);
        }

        public ICommand IconizedButtonTapped { get; }

        public bool UIEnabled => true;

        public bool IsButtonVisible => true;

        public string MessageLabelText => Localization.SearchBarPlaceholder;

        public ObservableCollection<SearchListItem> FoundItemsSource { get; private set; } = new ObservableCollection<SearchListItem>();

        public bool SearchListVisible => FoundItemsSource.Count > 0;

        /// <summary>
        /// Each assignment runs a new search synchronously and replaces the whole collection. Null
        /// or empty text gives an empty list without calling the item service. For example, an item
        /// with an empty Description and Id "X1" is listed as "X1". The image path is set only when
        /// item images are enabled. Each entry gets a fresh SearchRow with quantity 1, created at
        /// search time.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                var items = string.IsNullOrEmpty(value) ? new Domain.Models.Item[0] : _itemService.SearchForItems(value).ToArray();
                FoundItemsSource = new ObservableCollection<SearchListItem>(items.Select(item => new SearchListItem
                {
                    Name = string.IsNullOrEmpty(item.Description) ? item.Id : item.Description,
                    ImagePath = _settingsService.UseItemImages ? _settingsService.ImagesBasePath + item.ItemId : string.Empty,
                    StrQuantity = "1",
                    Price = "",
                    ParentItem = new SearchRow { Created = DateTime.Now, Item = item, ItemId = item.Id, Quantity = 1 }
                }));
                // Because the collection object is replaced rather than refilled, the list binding
                // only sees the change through this notification. SearchListVisible is recomputed
                // from the new count.
                RaisePropertyChanged(() => FoundItemsSource);
                RaisePropertyChanged(() => SearchListVisible);
            }
        }

        public SearchListItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                // Any change, including back to null, refreshes the button text, icon and colour.
                // Only a non-null item is sent to the detail card and makes the card appear.
                _selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
                UpdateButton();
                if (value != null)
                {
                    MessagingCenter.Send<object, Interfaces.IItemListItem>(this, MessageKeys.OrderRowSelected, value);
                    MessagingCenter.Send<object>(this, MessageKeys.ShowProductDetailDialog);
                }
            }
        }

        public string Text => _selectedItem == null ? Localization.ScanNow : Localization.Save;

        public string Icon => _selectedItem == null ? "\uf030" : "\uf291";

        public Color ButtonColor => (Color)Application.Current.Resources[_selectedItem == null ? "Blue" : "Orange"];

        public override Task InitializeAsync(object navigationData)
        {
            _currentOrder = navigationData as IBaseOrder;
            return Task.CompletedTask;
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            // A quantity from the card is applied only when it is positive and an item is
            // selected. Zero or a negative value is ignored and leaves the previous quantity, such
            // as the initial 1, in place.
            MessagingCenter.Subscribe<object, double>(this, MessageKeys.OrderRowQuantityChanged, (sender, qty) =>
            {
                if (qty > 0 && _selectedItem != null)
                {
                    _selectedItem.ParentItem.Quantity = qty;
                }
            });
            // Closing the card clears the selection, which puts the button back into scan mode.
            MessagingCenter.Subscribe<object>(this, MessageKeys.ItemDetailCardWasClosed, (sender) => SelectedItem = null);
        }

        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();
            MessagingCenter.Unsubscribe<object, double>(this, MessageKeys.OrderRowQuantityChanged);
            MessagingCenter.Unsubscribe<object>(this, MessageKeys.ItemDetailCardWasClosed);
        }

        private void UpdateButton()
        {
            RaisePropertyChanged(() => Text);
            RaisePropertyChanged(() => Icon);
            RaisePropertyChanged(() => ButtonColor);
        }

        /// <summary>
        /// With no selection, the scanner opens with SearchScannerActions built from the stored
        /// order and the services. With a selection, the item is handed over as a SearchRow; every
        /// entry built in SearchText holds one, so the cast holds. The page then removes itself
        /// from the back stack.
        /// </summary>
        private async void IconizedButtonTap()
        {
            if (_selectedItem == null)
            {
                await NavigationService.NavigateToAsync<BarcodeScannerPageViewModel>(
                    new SearchScannerActions(_currentOrder, _itemService, _settingsService, DialogService), false);
                return;
            }

            MessagingCenter.Send<object, SearchRow>(this, MessageKeys.SearchScanItemSelected, (SearchRow)_selectedItem.ParentItem);
            await NavigationService.RemoveLastFromBackStackAsync();
        }
    }
}
