/*
 * Centers the text of a Forms Entry on Android and replaces its padding with fixed pixel insets,
 * with a larger bottom inset.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace OrderCentral.Xamarin.Droid.CustomRenderers
{
    class CenteredEntryRenderer : EntryRenderer
    {
        public CenteredEntryRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // Actual entry text
                Control.Gravity = GravityFlags.Center;
                // Padding values are in pixels, so the visible inset changes with screen density.
                Control.SetPadding(1, 1, 1, 9);
            }
        }
    }
}
