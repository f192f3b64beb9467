/*
 * Picks the row template for the barcode scanner page list: OrderListItemViewModel items get
 * OrderTemplate, and every other item, null included, gets LabelInventoryTemplate.
 */
using Xamarin.Forms;

using OrderCentral.Xamarin.ViewModels;

namespace OrderCentral.Xamarin.Tools
{
    class BarcodeScannerPageListItemTemplateSelector : global::Xamarin.Forms.DataTemplateSelector
    {
        public DataTemplate OrderTemplate { get; set; }
        public DataTemplate LabelInventoryTemplate { get; set; }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is OrderListItemViewModel)
                return OrderTemplate;
            else
                return LabelInventoryTemplate;
        }
    }
}
