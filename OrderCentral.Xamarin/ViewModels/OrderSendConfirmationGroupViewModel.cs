/*
 * Holds one titled group of confirmation rows for a grouped list; the constructor copies the given
 * items into the collection.
 */
using System.Collections.ObjectModel;

namespace OrderCentral.Xamarin.ViewModels
{
    internal class OrderSendConfirmationGroupViewModel : ObservableCollection<OrderSendConfirmationListItemViewModel>
    {
        public string Title { get; set; }
        public string ShortName { get; set; }
        public OrderSendConfirmationGroupViewModel(string title, string shortName, ObservableCollection<OrderSendConfirmationListItemViewModel> items) : base(items)
        {
            Title = title;
            ShortName = shortName;
        }
    }
    /// <summary>
    /// Holds the display values of one confirmation row: an icon color and preformatted text
    /// fields.
    /// </summary>
    internal class OrderSendConfirmationListItemViewModel
    {
        public global::Xamarin.Forms.Color IconColor { get; set; }
        public string FirstRow { get; set; }
        public string SecondRow { get; set; }
        public string Quantity { get; set; }
        public string Price { get; set; }
    }
}
