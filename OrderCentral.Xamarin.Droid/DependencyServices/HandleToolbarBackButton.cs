/*
 * Lets shared code ask the Android main activity to set up its toolbar as the action bar, passing
 * the force flag through; other activities are ignored.
 */
using OrderCentral.Xamarin.Tools;
using Xamarin.Essentials;

namespace OrderCentral.Xamarin.Droid.DependencyServices
{
    class HandleToolbarBackButton : IHandleToolbarBackButton
    {
        public HandleToolbarBackButton()
        {
        }

        public void InitializeToolbar(bool force)
        {
            if (Platform.CurrentActivity is MainActivity activity)
            {
                activity.SetToolbarActionBar(force);
            }
        }
    }
}
