/*
 * The navigation page that is the root page's Detail; NavigationService pushes pages onto it.
 */
using Xamarin.Forms;

namespace OrderCentral.Xamarin.Views
{
    public class CustomNavigationView : NavigationPage
    {
        public CustomNavigationView(Page root) : base(root)
        {
        }
    }
}
