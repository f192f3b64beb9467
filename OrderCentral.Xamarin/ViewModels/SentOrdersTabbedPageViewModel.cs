/*
 * The sent tab of orders: each order confirmation green when the server took it and red when it
 * reported an error. Tapping one sends "SentOrderSelected", which the tabbed page answers by
 * showing the confirmation; the button creates a new order as the other tab's button does.
 */
using OrderCentral.Xamarin.Services.Abstractions;
using System.Linq;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    internal class SentOrdersTabbedPageViewModel : SentTabbedPageViewModelBase<SentOrdersTabbedPageViewModel, SentOrderListItem>
    {
        public SentOrdersTabbedPageViewModel(IOrderService orderService)
            : base("SingleTabPageOrderButtonTapped", "SentOrderSelected", () => orderService.GetHistory().Select(c => new SentOrderListItem
            {
                Title = string.IsNullOrEmpty(c.TemplateName) ? c.ConfirmedOnUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm") : c.TemplateName + "\n" + c.ConfirmedOnUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm"),
                NumberOfRows = c.Rows?.Count ?? 0,
                StatusColor = c.Error ? Color.Red : Color.Green,
                Parent = c
            }))
        {
        }
    }
}
