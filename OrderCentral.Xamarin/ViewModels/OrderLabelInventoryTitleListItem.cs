/*
 * Holds a list entry for an order: its display title, its row count and the order it belongs to.
 */
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Domain.Models.Order;

namespace OrderCentral.Xamarin.ViewModels
{
    internal class OrderLabelInventoryTitleListItem
    {
        public string Title { get; set; }
        public int NumberOfRows { get; set; }
        public IBaseOrder Parent { get; set; }

    }
}
