/*
 * Keeps the scrollbar of each ListView drawn by this renderer always visible, instead of letting
 * it fade when scrolling stops.
 */
using Android.Content;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace OrderCentral.Xamarin.Droid.CustomRenderers
{
    public class ListViewCustomRenderer : ListViewRenderer
    {
        public ListViewCustomRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<global::Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.ScrollbarFadingEnabled = false;
            }

        }
    }
}
