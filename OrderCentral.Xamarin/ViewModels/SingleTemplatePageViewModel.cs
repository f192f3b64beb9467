/*
 * Shows the rows of one saved order template, which InitializeAsync receives as navigation data,
 * as item view models built by SetupListItems. Deleting a row removes it from the template, saves
 * the template through IOrderTemplateService and rebuilds the whole list. The create button builds
 * an order from the template dated now and navigates to the new order page with it.
 * TemplateListItem is a plain holder for a template, its title and its row count.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Order;
using OrderCentral.Xamarin.Domain.Models.OrderTemplate;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    internal class SingleTemplatePageViewModel : ViewModelBase
    {

        readonly IOrderService _orderService;
        readonly IOrderTemplateService _templateService;
        readonly IItemService _itemService;
        readonly ISettingsService _settingsService;

        /// <summary>
        /// Stays null until InitializeAsync receives an OrderTemplate; it must be set before
        /// SetupListItems, DeleteItem or the create button run.
        /// </summary>
        OrderTemplate _selectedTemplate;
        ObservableCollection<OrderInTemplateSingleItemViewModel> _listItems;
        public SingleTemplatePageViewModel(IOrderService orderService, IOrderTemplateService templateService, IItemService itemService, ISettingsService settingsService)
        {
            _orderService = orderService;
            _templateService = templateService;
            _itemService = itemService;
            _settingsService = settingsService;
            IconizedButtonTapped = new Command(ButtonTapped);
            DeleteItemCommand = new Command(DeleteItem);
        }

        public string Text => Localization.CreateOrder;

        public ICommand IconizedButtonTapped { get; private set; }

        public ICommand DeleteItemCommand { get; private set; }

        public string Icon => "\uF055";

        public Color ButtonColor => (Color)global::Xamarin.Forms.Application.Current.Resources["Blue"];

        public ObservableCollection<OrderInTemplateSingleItemViewModel> ListItems
        {
            get => _listItems;
            set
            {
                _listItems = value;
                RaisePropertyChanged(() => ListItems);
            }
        }

        public string TemplateName
        {
            // Falls back to the Favourites text when no template is set. The setter ignores its
            // value and only raises a change, so the view re-reads this getter.
            get => _selectedTemplate == null ? Localization.Favourites : _selectedTemplate.Name;
            set => RaisePropertyChanged(() => TemplateName);
        }

        /// <summary>
        /// Builds a new collection each time and swaps it in, so a single property change refreshes
        /// the view.
        /// </summary>
        void SetupListItems()
        {
            ObservableCollection<OrderInTemplateSingleItemViewModel> list = new ObservableCollection<OrderInTemplateSingleItemViewModel>();
            foreach (var row in _selectedTemplate.Rows)
            {
                var item = _itemService.Get(row.ItemId);
                if (item == null)
                {
                    // A row whose item is not found still gets a placeholder, with its Id and
                    // Description set to the row's item id, so the row is listed under that id.
                    item = new NonExistingItem { ItemId = "", Id = row.ItemId, Description = row.ItemId };
                }

                // With images turned off the path is empty; otherwise it is ImagesBasePath with
                // the item id appended, and no separator is added here.
                string imagePath = !_settingsService.UseItemImages ? string.Empty : _settingsService.ImagesBasePath + item.ItemId;

                // Parent keeps the template row, so DeleteItem can remove exactly that row from
                // the template.
                var itemView = new OrderInTemplateSingleItemViewModel
                {
                    Name = item.Description ?? item.ItemId,
                    ImagePath = imagePath,
                    Quantity = (int)row.Quantity,
                    Parent = row
                };
                list.Add(itemView);
            }
            ListItems = list;
        }

        void ButtonTapped()
        {
            ShowOrderFromTemplate(_selectedTemplate);
        }

        private async void DeleteItem(object data)
        {
            var confirmed = await DialogService.ShowConfirmAsync(Localization.DeleteItemConfirmationText,
                                                     Localization.DeleteItemConfirmationTitle, Localization.Yes,
                                                     Localization.No);

            if (!confirmed)
            {
                return;
            }

            if (!(data is OrderInTemplateSingleItemViewModel item))
            {
                return;
            }

            // The template is changed in memory first, then saved, and the list is rebuilt from
            // it.
            _selectedTemplate.Rows.Remove(item.Parent);
            await _templateService.UpdateAsync(_selectedTemplate);
            SetupListItems();
        }

        async void ShowOrderFromTemplate(OrderTemplate template)
        {
            var order = _orderService.CreateOrderFromTemplate(DateTime.Now, template);
            // Navigates only when CreateOrderFromTemplate returns a non-null value, and passes its
            // Result to the new order page.
            if (order != null)
            {
                await NavigationService.NavigateToAsync<NewOrderPageViewModel>(order.Result, false);
            }
        }


        public override Task InitializeAsync(object navigationData)
        {
            // Navigation data that is not an OrderTemplate leaves the template null and the list
            // unset; the returned task has already completed.
            _selectedTemplate = navigationData as OrderTemplate;
            if (_selectedTemplate != null)
            {
                SetupListItems();
                TemplateName = _selectedTemplate.Name;
            }
            return Task.FromResult(true);
        }

    }

    public class TemplateListItem
    {
        public string Title { get; set; }
        public int NumberOfRows { get; set; }
        public OrderTemplate Parent { get; set; }
    }
}
