/*
 * Backs one tab whose kind is decided at run time through MessagingCenter. On appearing it resets
 * its tab type to 0 and subscribes to two messages. The first SetGenericTabPageVMType message
 * fixes the type and is echoed back, and OrderLabelTitleSet replaces the list only when its
 * TabType matches. Row taps and the create button are forwarded as messages rather than handled
 * here, and both subscriptions are removed when the page disappears.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Order;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Tools;
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    internal class SingleTabPageOrderViewModel : ViewModelBase
    {
        /// <summary>
        /// 0 means not yet assigned; OnPageAppearing resets it, and the first
        /// SetGenericTabPageVMType message sets it.
        /// </summary>
        int _TabType;
        OrderLabelInventoryTitleListItem _selectedItem;
        public OrderLabelInventoryTitleListItem SelectedItem
        {
            // The getter always returns null, whatever was last set, so the bound list shows no
            // lasting selection. For tab type 1 the setter only raises a change, which makes the
            // view read that null back; other types broadcast the tapped row.
            get => null;
            set
            {
                if (value != null)
                {
                    _selectedItem = value;
                    if (_TabType != ConstantDefinitions.TabTypeSent)
                    {
                        MessagingCenter.Send<object, OrderLabelInventoryTitleListItem>(this, "OrderLabelInventorySelected", _selectedItem);
                    }
                    else
                    {
                        RaisePropertyChanged(() => SelectedItem);
                    }
                }
            }
        }

        public ICommand DeleteItemCommand { get; private set; }

        ObservableCollection<OrderLabelInventoryTitleListItem> _listItems;
        public ObservableCollection<OrderLabelInventoryTitleListItem> ListItems
        {

            get => _listItems;
            set
            {
                _listItems = value;
                RaisePropertyChanged(() => ListItems);
            }
        }

        readonly IInventoryService _inventoryService;
        readonly IOrderService _orderService;

        public ICommand IconizedButtonTapped { get; protected set; }

        public string Text => Localization.CreateNew;

        public string Icon => "\uF055";

        public Color ButtonColor => (Color)global::Xamarin.Forms.Application.Current.Resources["Blue"];

        public SingleTabPageOrderViewModel(IInventoryService inventoryService, IOrderService orderService)
        {
            IconizedButtonTapped = new Command(ButtonTapped);
            DeleteItemCommand = new Command(DeleteItem);

            _inventoryService = inventoryService;
            _orderService = orderService;
        }

        /// <summary>
        /// Confirmation is asked before the argument is checked, so the dialog appears even when
        /// the argument is not a list row. Only rows whose Parent is an Order are passed to the
        /// order service for deletion.
        /// </summary>
        private async void DeleteItem(object item)
        {
            var confirmed = await DialogService.ShowConfirmAsync(Localization.DeleteItemConfirmationText,
                                                     Localization.DeleteItemConfirmationTitle, Localization.Yes,
                                                     Localization.No);

            if (!confirmed)
            {
                return;
            }

            if (!(item is OrderLabelInventoryTitleListItem titleItem))
            {
                return;
            }

            if (titleItem.Parent is Order)
            {
                _orderService.DeleteOrder(titleItem.Parent as Order);
            }

            if (_TabType == ConstantDefinitions.TabTypeOngoing)
            {
                //force recalculation of list
                MessagingCenter.Send<object, int>(this, "SetGenericTabPageVMTypeSetDone", _TabType);
            }
        }

        protected void ButtonTapped()
        {
            MessagingCenter.Send<object>(this, "SingleTabPageOrderButtonTapped");
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            _TabType = 0;
            MessagingCenter.Subscribe<object, int>(this, "SetGenericTabPageVMType", (sender, type) =>
            {
                // Only the first type message after appearing is taken; later ones are ignored
                // until OnPageAppearing resets the type to 0.
                if (_TabType == 0)
                {
                    _TabType = type;
                    MessagingCenter.Send<object, int>(this, "SetGenericTabPageVMTypeSetDone", _TabType);
                }
            });

            MessagingCenter.Subscribe<object, OrderLabelInventoryListTitleContainer>(this, "OrderLabelTitleSet", (sender, args) =>
            {

                // Several tabs can receive the same broadcast, so each keeps only the container
                // whose TabType equals its own.
                if (_TabType == args.TabType)
                {
                    ListItems = args.Items;
                }
            });
        }

        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();
            // Unsubscribing here keeps the next OnPageAppearing from adding a second handler for
            // the same messages.
            MessagingCenter.Unsubscribe<object, OrderLabelInventoryListTitleContainer>(this, "OrderLabelTitleSet");
            MessagingCenter.Unsubscribe<object, int>(this, "SetGenericTabPageVMType");
        }
    }
}
