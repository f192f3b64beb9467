/*
 * Holds the display name, image path and quantity of one row of an order template.
 */
using OrderCentral.Xamarin.Domain.Models.OrderTemplate;

namespace OrderCentral.Xamarin.ViewModels
{
    internal class OrderInTemplateSingleItemViewModel
    {
        public string Name { get; set; }
        public string ImagePath { get; set; }
        public int Quantity { get; set; }

        public OrderTemplateRow Parent { get; set; }
    }
}
