/*
 * Lets a page set up its toolbar, with a force flag passed through.
 */
using Xamarin.Forms;

namespace OrderCentral.Xamarin.Tools
{
    public interface IHandleToolbarBackButton
    {

        void InitializeToolbar(bool force);
    }
}
