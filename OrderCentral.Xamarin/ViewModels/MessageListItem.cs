/*
 * One display row of the message list: Status holds the bold or normal font, SubType an icon
 * glyph, and Date a preformatted day.
 */
using OrderCentral.Xamarin.Common.Diagnostics;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    class MessageListItem
    {
        public int MessageId { get; set; }
        public string Title { get; set; }
        public string SubType { get; set; }
        public FontAttributes Status { get; set; }
        public string Text { get; set; }
        public string Date { get; set; }
    }
}
