/*
 * Lists the saved order templates so staff can open or delete them. UpdateItemsList asks the
 * template service for all templates with their rows and wraps each one in a TemplateListItem that
 * carries its name, its row count and the template itself as Parent. The list is rebuilt at
 * construction, on each page appearance and after a delete. Selecting an item navigates to
 * SingleTemplatePageViewModel with that Parent. DeleteTemplateCommand asks the user to confirm,
 * deletes through the service and rebuilds the list.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

using OrderCentral.Xamarin.Domain.Models.OrderTemplate;
using OrderCentral.Xamarin.Services.Abstractions;

using Xamarin.Forms;

using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Views;
using OrderCentral.Xamarin.ViewModels.Base;
using OrderCentral.Xamarin.Interfaces;

namespace OrderCentral.Xamarin.ViewModels
{
    internal class OrderTemplatePageViewModel : ViewModelBase
    {
        /// <summary>
        /// Replaced as a whole by UpdateItemsList rather than edited in place.
        /// </summary>
        private ObservableCollection<TemplateListItem> _listItems;

        private IOrderTemplateService _templateService;
        private IOrderService _orderService;
        /// <summary>
        /// Last template opened, compared by reference in SelectedItem.
        /// </summary>
        private OrderTemplate _selectedItem;

        /* Commands */
        public ICommand DeleteTemplateCommand { get; private set; }

        public ObservableCollection<TemplateListItem> ListItems
        {
            get => _listItems;
            set
            {
                _listItems = value;
                RaisePropertyChanged(() => ListItems);
            }
        }

        public TemplateListItem SelectedItem
        {
            // Always reports no selection, so after the setter raises PropertyChanged a bound list
            // reads null rather than the tapped row.
            get { return null; }
            set
            {
                // Only a different template triggers navigation. A null value clears the stored
                // template, so tapping the same template again after that opens it again.
                if (value != null && !ReferenceEquals(_selectedItem, value.Parent))
                {
                    _selectedItem = value.Parent;
                    ShowTemplateEditionPage(_selectedItem);
                    RaisePropertyChanged(() => SelectedItem);
                }
                else if (value == null)
                {
                    _selectedItem = null;
                }
            }
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            UpdateItemsList();
        }

        private async void ShowTemplateEditionPage(OrderTemplate template)
        {
            await NavigationService.NavigateToAsync<SingleTemplatePageViewModel>(template, false);
        }

        private async void DeleteTemplate(object item)
        {
            if (!await DialogService.ShowConfirmAsync(Localization.DeleteTemplateMessage, Localization.DeleteTemplateTitle, Localization.Yes,
                Localization.No))
            {
                return;
            }

            // An argument that is not a TemplateListItem is dropped after the confirmation, and
            // nothing is deleted.
            if (!(item is TemplateListItem templateListItem))
            {
                return;
            }

            // It will be a OrderTemplate
            OrderTemplate toDelete = templateListItem.Parent;

            await _templateService.DeleteAsync(toDelete);
            // Reloading from the service removes the deleted template from the list and refreshes
            // every row count.
            UpdateItemsList();
        }

        public OrderTemplatePageViewModel(IOrderTemplateService templateService, IOrderService orderService)
        {
            _orderService = orderService;
            _templateService = templateService;

            DeleteTemplateCommand = new Command(DeleteTemplate);

            UpdateItemsList();
        }

        private void UpdateItemsList()
        {
            var templates = _templateService.GetAllWithRows();

            ObservableCollection<TemplateListItem> itemList = new ObservableCollection<TemplateListItem>();

            foreach (OrderTemplate template in templates)
            {
                itemList.Add(new TemplateListItem()
                {
                    Title = template.Name,
                    NumberOfRows = template.Rows != null ? template.Rows.Count : 0,
                    Parent = template
                });
            }

            // Assigning a fresh collection raises one ListItems change. A template whose Rows is
            // null shows 0 rows.
            ListItems = itemList;
        }
    }
}
