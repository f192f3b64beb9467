/*
 * A display entry for the scanner list that points back to its row through ParentItem; its
 * quantity and price are already formatted as strings.
 */
using OrderCentral.Xamarin.Domain.Models.Base;

namespace OrderCentral.Xamarin.Interfaces
{
    public interface IItemListItem
    {
        IBaseRow ParentItem { get; set; }
        string ImagePath { get; set; }
        string Name { get; set; }
        string StrQuantity { get; set; }
        string Price { get; set; }
    }
}
