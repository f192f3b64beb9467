/*
 * The cells of the send confirmation list: a group header with the group's title, and a product
 * row with its colour strip, two text rows and quantity. Both are built by the page's templates.
 */
using OrderCentral.Xamarin.Views;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.CustomViews
{
    public class StoreGroupHeaderView : ViewCell
    {
        public StoreGroupHeaderView()
        {
            var cell = (ViewCell)OrderSendConfirmationPage.lineItemDataTemplate.CreateContent();
            Height = cell.Height;
            View = cell.View;
        }
    }

    public class BaseProductView : ViewCell
    {
        public BaseProductView()
        {
            View = ((ViewCell)new OrderSendConfirmationPage.OrderLineTemplate().LoadDataTemplate()).View;
        }
    }
}
