/*
 * Lists the active label orders and lets staff open, create or delete them. The list is rebuilt
 * from the service each time the page appears and after each delete. Selecting a row opens that
 * order in the label editor. Creating a new order asks for confirmation when an active order
 * already exists. Deleting asks first, then removes the order through the service and reloads the
 * list.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;

using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.ViewModels.Base;
using System.Linq;
using OrderCentral.Xamarin.Domain.Models.Inventory;
using OrderCentral.Xamarin.Domain.Models.Label;

namespace OrderCentral.Xamarin.ViewModels
{
    class LabelListPageViewModel : ViewModelBase
    {
        ObservableCollection<OrderLabelInventoryTitleListItem> _listItems;
        OrderLabelInventoryTitleListItem _selectedItem;
        ILabelService _labelService;

        public ICommand IconizedButtonTapped { get; protected set; }
        public ICommand DeleteItemCommand { get; private set; }

        public ObservableCollection<OrderLabelInventoryTitleListItem> ListItems
        {
            get { return _listItems; }
            set
            {
                _listItems = value;
                this.RaisePropertyChanged(() => ListItems);
            }
        }

        /// <summary>
        /// The getter always returns null, so the list never keeps a selection and tapping the same
        /// row again still fires the setter. A non-null tap opens that row's order.
        /// </summary>
        public OrderLabelInventoryTitleListItem SelectedItem
        {
            get { return null; }
            set
            {
                if (value != null)
                {
                    _selectedItem = value;
                    this.RaisePropertyChanged(() => SelectedItem);
                    // EditLabeling is async void, so the setter returns before navigation
                    // finishes.
                    EditLabeling(value.Parent as LabelOrder);
                }
                else
                {
                    _selectedItem = null;
                }
            }
        }

        public string Text
        {
            get
            {
                return Localization.CreateNew;
            }
        }

        public string Icon
        {
            get
            {
                return "\uf055";
            }
        }

        public Color ButtonColor
        {
            get
            {
                return (Color)Application.Current.Resources["Blue"];
            }
        }

        public LabelListPageViewModel(ILabelService labelService)
        {
            _labelService = labelService;
            IconizedButtonTapped = new Command(CreateNewLabeling);
            DeleteItemCommand = new Command(DeleteItem);
        }

        #region Delete item
        /// <summary>
        /// Asks for confirmation before checking the parameter, so a value that is not a list item
        /// returns only after the dialog.
        /// </summary>
        private async void DeleteItem(Object item)
        {
            bool result = await DialogService.ShowConfirmAsync(Localization.DeleteItemConfirmationText, Localization.DeleteItemConfirmationTitle, Localization.Yes, Localization.No);
            if (result == false)
            {
                return;
            }

            if (!(item is OrderLabelInventoryTitleListItem titleItem))
            {
                return;
            }

            // The Parent is cast with as, so a Parent that is not a LabelOrder passes null to the
            // service.
            _labelService.DeleteLabelOrder(titleItem.Parent as LabelOrder);
            // Reloads the whole list from the service instead of removing just the one row.
            FillListItems();
        }
        #endregion

        #region Page Wide

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            FillListItems();
        }

        /// <summary>
        /// Builds a new collection and replaces ListItems, so the binding is refreshed through the
        /// property change.
        /// </summary>
        private void FillListItems()
        {
            var labelings = _labelService.GetAllActiveLabelOrders();
            ObservableCollection<OrderLabelInventoryTitleListItem> items = new ObservableCollection<OrderLabelInventoryTitleListItem>();

            var ci = System.Globalization.CultureInfo.CurrentCulture;

            foreach (var labeling in labelings)
            {
                items.Add(new OrderLabelInventoryTitleListItem()
                {
                    Title = labeling.DeliveryDate.LocalDateTime.Date.ToString("yyyy-MM-dd", ci),
                    NumberOfRows = labeling.Rows.Count,
                    Parent = labeling
                });
            }

            ListItems = items;
        }

        #endregion

        #region Navigation

        private async void CreateNewLabeling()
        {
            bool accepted = true;
            // With zero active orders the new order is created without a dialog; with one or more,
            // the user must confirm.
            if(_labelService.GetAllActiveLabelOrderHeaders().Count >= 1)
            {
                accepted = await DialogService.ShowConfirmAsync(Localization.CreateNewLabelWhenExistsText, Localization.CreateNewLabelWhenExistsTitle, Localization.Yes, Localization.No);
            }
        
            if (accepted == false)
                return;

            // CreateLabelOrder returns a repository result, whose Result is the new order the
            // editor is opened with.
            var result = _labelService.CreateLabelOrder(DateTime.Now);
            await NavigationService.NavigateToAsync<NewLabelPageViewModel>(result.Result, false);
        }

        private async void EditLabeling(LabelOrder labeling)
        {
            await NavigationService.NavigateToAsync<NewLabelPageViewModel>(labeling, false);
        }

        #endregion
    }
}
