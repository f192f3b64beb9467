/*
 * Makes each progress bar drawn through this renderer three times as tall by scaling the native
 * view vertically.
 */
using Android.Content;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.Droid.CustomRenderers
{
    class ProgressBarCustomRenderer : ProgressBarRenderer
    {
        public ProgressBarCustomRenderer(Context context) : base(context)
        {}


        protected override void OnElementChanged(ElementChangedEventArgs<ProgressBar> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // Scaling changes only how the bar is drawn, not its measured layout height.
                Control.ScaleY = 3f;
            }

        }
    }
}
