/*
 * Pairs a tab type number with the title list items shown under that tab.
 */
using System.Collections.ObjectModel;
using OrderCentral.Xamarin.ViewModels;

namespace OrderCentral.Xamarin.Tools
{
    class OrderLabelInventoryListTitleContainer
    {
        public int TabType { get; set; }
        public ObservableCollection<OrderLabelInventoryTitleListItem> Items { get; set; }
    }
}
