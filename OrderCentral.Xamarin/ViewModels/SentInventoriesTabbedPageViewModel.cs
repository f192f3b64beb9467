/*
 * The sent tab of inventories: each inventory confirmation green when the server took it and red
 * when it reported an error. Tapping one sends "SentInventorySelected", which the tabbed page
 * answers by showing the confirmation; the button creates a new inventory as the other tab's
 * button does.
 */
using OrderCentral.Xamarin.Services.Abstractions;
using System.Linq;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    internal class SentInventoriesTabbedPageViewModel : SentTabbedPageViewModelBase<SentInventoriesTabbedPageViewModel, SentInventoryListItem>
    {
        public SentInventoriesTabbedPageViewModel(IInventoryService inventoryService)
            : base("GenericTabbedPageButtonTapped", "SentInventorySelected", () => inventoryService.GetHistory().Select(c => new SentInventoryListItem
            {
                Title = string.IsNullOrEmpty(c.Name) ? c.Registered.ToLocalTime().ToString("yyyy-MM-dd HH:mm") : c.Name,
                NumberOfRows = c.Confirmations?.Count ?? 0,
                StatusColor = c.Error ? Color.Red : Color.Green,
                Parent = c
            }))
        {
        }
    }
}
