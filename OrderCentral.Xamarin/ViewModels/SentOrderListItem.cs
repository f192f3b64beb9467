/*
 * One sent order in the sent tab: its title, its row count, the colour of its status and the
 * confirmation it shows when tapped.
 */
using OrderCentral.Xamarin.Domain.Models.Order;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    internal class SentOrderListItem
    {
        public string Title { get; set; }
        public int NumberOfRows { get; set; }
        public Color StatusColor { get; set; }
        public OrderConfirmation Parent { get; set; }
    }
}
