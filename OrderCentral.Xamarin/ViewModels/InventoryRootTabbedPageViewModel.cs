/*
 * Coordinates the inventory tabs through MessagingCenter. It reacts to the create button, builds
 * the list of active inventories for the tab that reports type 2, and opens an inventory or a
 * sent-inventory confirmation when one is chosen. Subscriptions are cleared and added again on
 * each appearance and cleared once more on disappearance. A tab's "SetGenericTabPageVMTypeSetDone"
 * reply triggers SetupList, which answers with an "OrderLabelTitleSet" container.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using OrderCentral.Xamarin.Domain.Models.Inventory;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Tools;
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    internal class InventoryRootTabbedPageViewModel : ViewModelBase
    {
        IInventoryService _inventoryService;
        int _VisibleTabType;
        public Inventory SelectedOrder { get; set; }

        public InventoryRootTabbedPageViewModel(IInventoryService inventoryService)
        {
            _inventoryService = inventoryService;
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();

            // Removes earlier subscriptions before adding them again, so each message reaches only
            // the handlers registered below.
            UnsubscribeMessages();

            _VisibleTabType = 0;
            // When at least one active inventory exists the user has to confirm creating another;
            // declining stops here. SelectedOrder is cleared only after navigation to the setup
            // page completes.
            MessagingCenter.Subscribe<object>(this, "GenericTabbedPageButtonTapped", async (a) =>
            {
                var goOn = true;
                if (_inventoryService.GetAllActiveInventories().Count >= 1)
                    goOn = await DialogService.ShowConfirmAsync(Localization.CreateNewInventoryWhenExistsText, Localization.CreateNewInventoryWhenExistsTitle, Localization.Yes, Localization.No);
                if (!goOn)
                {
                    return;
                }

                await NavigationService.NavigateToAsync<InventorySetupPageViewModel>(false);
                SelectedOrder = null;
            });

            // The last tab to report sets the visible type, and only type 2 produces a list.
            MessagingCenter.Subscribe<object, int>(this, "SetGenericTabPageVMTypeSetDone", (sender, type) =>
            {
                _VisibleTabType = type;
                SetupList();
            });

            MessagingCenter.Subscribe<object, OrderLabelInventoryTitleListItem>(this, "OrderLabelInventorySelected", async (sender, arg) =>
            {
                if (arg.Parent is Inventory)
                {
                    await NavigationService.NavigateToAsync<InventoryPageViewModel>(arg.Parent as Inventory, false);
                }
            });

            // A sent inventory opens modally on the confirmation page, which receives the entry's
            // parent.
            MessagingCenter.Subscribe<SentInventoriesTabbedPageViewModel, SentInventoryListItem>(this, "SentInventorySelected", async (sender, arg) =>
            {
                await NavigationService.ModalAsync<InventorySendConfirmationPageViewModel>(arg.Parent);
            });
        }

        /// <summary>
        /// Each title is the inventory's name, or its date in local time as yyyy-MM-dd when the
        /// name is empty, shown together with its row count. The container carries the tab type, so
        /// only the matching tab accepts it.
        /// </summary>
        void SetupList()
        {
            if (_VisibleTabType == ConstantDefinitions.TabTypeOngoing)
            {
                var inventories = _inventoryService.GetAllActiveInventories();

                ObservableCollection<OrderLabelInventoryTitleListItem> listItems = new ObservableCollection<OrderLabelInventoryTitleListItem>();

                var culture = CultureInfo.CurrentCulture;
                foreach (Inventory inventory in inventories)
                {
                    string deliveryDateOrName;
                    if(string.IsNullOrEmpty(inventory.Name))
                        deliveryDateOrName = inventory.DeliveryDate.LocalDateTime.Date.ToString("yyyy-MM-dd",culture);
                    else
                        deliveryDateOrName = inventory.Name;
                    
                    listItems.Add(new OrderLabelInventoryTitleListItem { Title = deliveryDateOrName, NumberOfRows = inventory.Rows.Count, Parent = inventory });
                }
                OrderLabelInventoryListTitleContainer container = new OrderLabelInventoryListTitleContainer { Items = listItems, TabType = _VisibleTabType };
                MessagingCenter.Send<object, OrderLabelInventoryListTitleContainer>(this, "OrderLabelTitleSet", container);
            }
        }

        void UnsubscribeMessages()
        {
            MessagingCenter.Unsubscribe<object>(this, "GenericTabbedPageButtonTapped");
            MessagingCenter.Unsubscribe<object, int>(this, "SetGenericTabPageVMTypeSetDone");
            MessagingCenter.Unsubscribe<object, OrderLabelInventoryTitleListItem>(this, "OrderLabelInventorySelected");
            MessagingCenter.Unsubscribe<SentInventoriesTabbedPageViewModel, SentInventoryListItem>(this, "SentInventorySelected");
        }

        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();
            UnsubscribeMessages();
        }
    }
}
