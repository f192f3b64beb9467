/*
 * One found item on the search page. ParentItem is the SearchRow that the product detail card edits
 * and that the search page hands to the order, inventory or label list it was opened from.
 */
using OrderCentral.Xamarin.Domain.Models.Base;

namespace OrderCentral.Xamarin.ViewModels
{
    public class SearchListItem : Interfaces.IItemListItem
    {
        public IBaseRow ParentItem { get; set; }
        public string ImagePath { get; set; }
        public string Name { get; set; }
        public string StrQuantity { get; set; }
        public string Price { get; set; }
    }
}
