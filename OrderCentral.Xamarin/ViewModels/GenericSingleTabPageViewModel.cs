/*
 * Drives one tab of a generic list page: it shows title rows for inventories or orders, deletes
 * one after confirmation, and forwards button taps to whatever owns the tab set. Its tab type
 * starts at 0 on each appearance and is fixed by the first "SetGenericTabPageVMType" message,
 * which it answers with "SetGenericTabPageVMTypeSetDone". The owner then sends
 * "OrderLabelTitleSet" containers, and only a container whose tab type matches fills ListItems.
 * The create button only sends "GenericTabbedPageButtonTapped".
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Tools;
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    internal class GenericSingleTabPageViewModel : ViewModelBase
    {
        /// <summary>
        /// 0 means not yet assigned; once the first type message sets it, later type messages are
        /// ignored until the page appears again.
        /// </summary>
        int _TabType;

        OrderLabelInventoryTitleListItem _selectedItem;
        /// <summary>
        /// The getter always returns null. A non-null selection is stored. For tab type 1 it only
        /// raises a change, so the view re-reads null; for any other type it is broadcast as
        /// "OrderLabelInventorySelected". Setting null does nothing.
        /// </summary>
        public OrderLabelInventoryTitleListItem SelectedItem
        {
            get
            {
                return null;
            }
            set
            {
                if (value != null)
                {
                    _selectedItem = value;
                    if (_TabType != ConstantDefinitions.TabTypeSent)
                        MessagingCenter.Send<object, OrderLabelInventoryTitleListItem>(this, "OrderLabelInventorySelected", _selectedItem);
                    else
                        RaisePropertyChanged(() => SelectedItem);
                }
            }
        }

        public ICommand DeleteItemCommand { get; private set; }

        ObservableCollection<OrderLabelInventoryTitleListItem> _listItems;
        public ObservableCollection<OrderLabelInventoryTitleListItem> ListItems
        {
            get
            {
                return _listItems;
            }
            set
            {
                _listItems = value;
                RaisePropertyChanged(() => ListItems);
            }
        }

        public ICommand IconizedButtonTapped { get; protected set; }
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

        IInventoryService _inventoryService;
        IOrderService _orderService;

        public GenericSingleTabPageViewModel(IInventoryService inventoryService, IOrderService orderService)
        {
            IconizedButtonTapped = new Command(ButtonTapped);
            DeleteItemCommand = new Command(DeleteItem);
            _inventoryService = inventoryService;
            _orderService = orderService;
        }

        /// <summary>
        /// The confirmation comes before the type check, so the user is asked even when the
        /// argument is not a title row. The parent is deleted through the inventory service or the
        /// order service depending on its type; a parent of any other type is left alone. For tab
        /// type 2 the tab sends its done message again, which makes the root page rebuild and
        /// resend the list so the deleted entry disappears.
        /// </summary>
        async void DeleteItem(object item)
        {
            var confirm = await DialogService.ShowConfirmAsync(Localization.DeleteItemConfirmationText, Localization.DeleteItemConfirmationTitle, Localization.Yes, Localization.No);
            if (!confirm)
                return;

            var titleItem = item as OrderLabelInventoryTitleListItem;
            if (titleItem == null)
                return;

            if (titleItem.Parent is Domain.Models.Inventory.Inventory)
                _inventoryService.DeleteInventory(titleItem.Parent as Domain.Models.Inventory.Inventory);
            else if (titleItem.Parent is Domain.Models.Order.Order)
                _orderService.DeleteOrder(titleItem.Parent as Domain.Models.Order.Order);

            if (_TabType == ConstantDefinitions.TabTypeOngoing)
                MessagingCenter.Send<object, int>(this, "SetGenericTabPageVMTypeSetDone", _TabType);
        }

        protected void ButtonTapped()
        {
            MessagingCenter.Send<object>(this, "GenericTabbedPageButtonTapped");
        }

        /// <summary>
        /// Resetting the type to 0 here lets the next type message assign it afresh.
        /// </summary>
        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            _TabType = 0;
            MessagingCenter.Subscribe<object, int>(this, "SetGenericTabPageVMType", (sender, type) =>
            {
                if (_TabType == 0)
                {
                    _TabType = type;
                    MessagingCenter.Send<object, int>(this, "SetGenericTabPageVMTypeSetDone", _TabType);
                }
            });

            // Containers meant for other tab types are ignored, so several tabs can listen to the
            // same message.
            MessagingCenter.Subscribe<object, OrderLabelInventoryListTitleContainer>(this, "OrderLabelTitleSet", (object sender, OrderLabelInventoryListTitleContainer args) =>
            {
                if (_TabType == args.TabType)
                    ListItems = args.Items;
            });
        }

        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();
            MessagingCenter.Unsubscribe<object, OrderLabelInventoryListTitleContainer>(this, "OrderLabelTitleSet");
            MessagingCenter.Unsubscribe<object, int>(this, "SetGenericTabPageVMType");
        }
    }
}
