/*
 * Pairs a tab type number with the message list items shown under that tab.
 */
using System.Collections.ObjectModel;
using OrderCentral.Xamarin.ViewModels;

namespace OrderCentral.Xamarin.Tools
{
    class MessageListTitleContainer
    {
        public int TabType { get; set; }
        public ObservableCollection<MessageListItem> Items { get; set; }
    }
}
