/*
 * Drives the label-order tabbed page through MessagingCenter. While the page is visible it listens
 * for three messages. The tab button creates a label order dated now and opens it. A tab-type
 * message records which tab is shown and sends back its list as "OrderLabelTitleSet". A selection
 * message opens the chosen order. All three subscriptions are removed when the page disappears, so
 * messages sent while it is hidden are not handled here.
 */
using OrderCentral.Xamarin.Domain.Models.Label;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Tools;
using OrderCentral.Xamarin.ViewModels.Base;

using System;
using System.Collections.ObjectModel;

using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    class LabelingRootTabbedPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The tab type most recently reported by the page; only 2 (active orders) and 1 (sent
        /// orders) produce a list.
        /// </summary>
        int _VisibleTabType;
        ILabelService _labelService;

        /// <summary>
        /// Cleared after the create-and-open navigation; nothing else in this class reads it.
        /// </summary>
        public LabelOrder SelectedOrder { get; set; }

        public LabelingRootTabbedPageViewModel(ILabelService labelService)
        {
            _labelService = labelService;
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            #region Tab related
            // CreateLabelOrder runs synchronously (its Result is the new order, not a task), then
            // navigation starts.
            MessagingCenter.Subscribe<Object>(this, "GenericTabbedPageButtonTapped", async (arg) =>
            {
                await NavigationService.NavigateToAsync<NewLabelPageViewModel>(_labelService.CreateLabelOrder(DateTime.Now).Result, false);

                SelectedOrder = null;
            });

            // Each report rebuilds the list for that tab, so switching tabs always sends fresh
            // data.
            MessagingCenter.Subscribe<Object, int>(this, "SetGenericTabPageVMTypeSetDone", (sender, type) =>
            {
                _VisibleTabType = type;

                SetupList();
            });

            // Only items whose Parent is a LabelOrder open the editor; other items are ignored.
            MessagingCenter.Subscribe<Object, OrderLabelInventoryTitleListItem>(this, "OrderLabelInventorySelected", async (sender, arg) =>
            {
                if (arg.Parent is LabelOrder)
                {
                    await NavigationService.NavigateToAsync<NewLabelPageViewModel>(arg.Parent as LabelOrder, false);
                }
            });
            #endregion
        }

        private void SetupList()
        {
            // Any tab type other than 1 or 2 sends no list at all.
            switch (_VisibleTabType)
            {
                case ConstantDefinitions.TabTypeOngoing:
                    {
                        var labelings = _labelService.GetAllActiveLabelOrders();
                        ObservableCollection<OrderLabelInventoryTitleListItem> items = new ObservableCollection<OrderLabelInventoryTitleListItem>();

                        var ci = System.Globalization.CultureInfo.CurrentCulture;

                        foreach (var labelOrder in labelings)
                        {
                            // The title is the delivery date in local time, formatted as
                            // "yyyy-MM-dd" in the current culture.
                            items.Add(new OrderLabelInventoryTitleListItem()
                            {
                                Title = labelOrder.DeliveryDate.LocalDateTime.Date.ToString("yyyy-MM-dd", ci),
                                NumberOfRows = labelOrder.Rows.Count,
                                Parent = labelOrder
                            });
                        }

                        // TabType travels with the items so the receiver can tell which tab the
                        // list belongs to.
                        var container = new OrderLabelInventoryListTitleContainer() { Items = items, TabType = _VisibleTabType };

                        MessagingCenter.Send<Object, OrderLabelInventoryListTitleContainer>(this, "OrderLabelTitleSet", container);

                        break;
                    }
                case ConstantDefinitions.TabTypeSent:
                    {
                        var sentOrders = _labelService.GetAllSent();

                        ObservableCollection<OrderLabelInventoryTitleListItem> items = new ObservableCollection<OrderLabelInventoryTitleListItem>();

                        var ci = System.Globalization.CultureInfo.CurrentCulture;

                        foreach (var labelOrder in sentOrders)
                        {
                            items.Add(new OrderLabelInventoryTitleListItem()
                            {
                                Title = labelOrder.DeliveryDate.LocalDateTime.Date.ToString("yyyy-MM-dd", ci),
                                NumberOfRows = labelOrder.Rows != null ? labelOrder.Rows.Count : 0,
                                Parent = labelOrder
                            });
                        }

                        var container = new OrderLabelInventoryListTitleContainer() { Items = items, TabType = _VisibleTabType };

                        MessagingCenter.Send<Object, OrderLabelInventoryListTitleContainer>(this, "OrderLabelTitleSet", container);

                        break;
                    }
            }
        }

        /// <summary>
        /// The Unsubscribe calls use the same type arguments as the Subscribe calls;
        /// MessagingCenter matches on them, so different ones would leave the handlers registered.
        /// </summary>
        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();
            MessagingCenter.Unsubscribe<Object>(this, "GenericTabbedPageButtonTapped");
            MessagingCenter.Unsubscribe<Object, int>(this, "SetGenericTabPageVMTypeSetDone");
            MessagingCenter.Unsubscribe<Object, OrderLabelInventoryTitleListItem>(this, "OrderLabelInventorySelected");
        }
    }
}
