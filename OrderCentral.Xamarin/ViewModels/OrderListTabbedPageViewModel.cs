/*
 * Coordinates the tabbed order list through MessagingCenter. Subscriptions exist only while the
 * page is visible: they are renewed on appear and removed on disappear. The toolbar message
 * creates a new order, asking first when active orders exist, and then opens it for editing. A
 * tab-type message of 2 builds the active-order entries and sends them back under
 * "OrderLabelTitleSet". Selecting an active order opens the editor, and selecting a sent order
 * opens its confirmation page modally.
 */
using OrderCentral.Xamarin.Common;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Order;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Tools;
using OrderCentral.Xamarin.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    internal class OrderListTabbedPageViewModel : ViewModelBase
    {
        private Services.Abstractions.IOrderService _orderService;
        private Order SelectedOrder { get; set; }
        private int _VisibleTabType;

        public OrderListTabbedPageViewModel(Services.Abstractions.IOrderService orderService)
        {
            _orderService = orderService;
        }

        public override void OnPageAppearing()
        {

            base.OnPageAppearing();

            // Removing the subscriptions first keeps a repeated appear from registering the same
            // handler twice.
            UnsubscribeMessages();

            // No list is built until a tab-type message arrives.
            _VisibleTabType = 0;
            //Toolbar create new order
            MessagingCenter.Subscribe<object>(this, "SingleTabPageOrderButtonTapped", async (sender) =>
            {
                #region order existence check
                bool proceed = true;
                // With one or more active orders, the user must confirm. Declining stops the
                // handler before any order is created.
                if (_orderService.GetAllActiveOrderHeaders().Count >= 1)
                {
                    proceed = await DialogService.ShowConfirmAsync(Localization.CreateNewOrderWhenExistsText, Localization.CreateNewOrderWhenExistsTitle, Localization.Yes, Localization.No);
                    if (!proceed)
                    {
                        return;
                    }
                }
                #endregion
                // The new order gets the current time as its delivery date and is passed to the
                // editor as navigation data.
                Order newOrder = _orderService.CreateOrder(DateTime.Now).Result;
                await NavigationService.NavigateToAsync<NewOrderPageViewModel>(newOrder, false);
                SelectedOrder = null;
            });

            //Set visible datatype
            MessagingCenter.Subscribe<object, int>(this, "SetGenericTabPageVMTypeSetDone", (sender, type) =>
            {
                // The last reported tab type is kept, and the list is rebuilt on each report.
                _VisibleTabType = type;
                SetupList();
            });

            MessagingCenter.Subscribe<object, OrderLabelInventoryTitleListItem>(this, "OrderLabelInventorySelected", async (sender, arg) =>
            {
                if (arg.Parent is Order)
                {
                    await NavigationService.NavigateToAsync<NewOrderPageViewModel>(arg.Parent as Order, false);
                }
            });
            MessagingCenter.Subscribe<SentOrdersTabbedPageViewModel, SentOrderListItem>(this, "SentOrderSelected", async (sender, arg) =>
            {
                await NavigationService.ModalAsync<OrderSendConfirmationPageViewModel>(arg.Parent);
            });
        }
        private void SetupList()
        {
            // Only tab type 2 produces a list; other values send nothing.
            if (_VisibleTabType == ConstantDefinitions.TabTypeOngoing)
            {
                IList<Order> activeOrders = _orderService.GetAllActiveOrders();
                ObservableCollection<OrderLabelInventoryTitleListItem> newItems = new ObservableCollection<OrderLabelInventoryTitleListItem>();
                System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
                foreach (Order order in activeOrders)
                {
                    // The title is the local delivery date formatted as yyyy-MM-dd. When the order
                    // has a template name, that name comes first, followed by a line break and
                    // then the date.
                    newItems.Add(
                        new OrderLabelInventoryTitleListItem
                        {
                            Title = !string.IsNullOrEmpty(order.TemplateName) ? order.TemplateName + "\n" + order.DeliveryDate.LocalDateTime.Date.ToString("yyyy-MM-dd", ci) : order.DeliveryDate.LocalDateTime.Date.ToString("yyyy-MM-dd", ci),
                            NumberOfRows = order.Rows.Count,
                            Parent = order
                        });
                }
                OrderLabelInventoryListTitleContainer container = new OrderLabelInventoryListTitleContainer { Items = newItems, TabType = _VisibleTabType };
                MessagingCenter.Send<object, OrderLabelInventoryListTitleContainer>(this, "OrderLabelTitleSet", container);
            }
        }

        private void UnsubscribeMessages()
        {
            MessagingCenter.Unsubscribe<object>(this, "SingleTabPageOrderButtonTapped");
            MessagingCenter.Unsubscribe<object, int>(this, "SetGenericTabPageVMTypeSetDone");
            MessagingCenter.Unsubscribe<object, OrderLabelInventoryTitleListItem>(this, "OrderLabelInventorySelected");
            MessagingCenter.Unsubscribe<SentOrdersTabbedPageViewModel, SentOrderListItem>(this, "SentOrderSelected");
        }
        public override void OnPageDisappearing()
        {

            base.OnPageDisappearing();
            // Prevents handlers from running while the page is hidden.
            UnsubscribeMessages();
        }

    }
}
