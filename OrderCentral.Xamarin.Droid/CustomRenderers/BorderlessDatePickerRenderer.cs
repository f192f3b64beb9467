/*
 * Strips an Android date picker down to bare text when a native control exists. Its background,
 * margins and padding are cleared and a bundled font is applied.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using OrderCentral.Xamarin.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using BorderlessDatePicker = OrderCentral.Xamarin.CustomViews.BorderlessDatePicker;

namespace OrderCentral.Xamarin.Droid.CustomRenderers
{
    class BorderlessDatePickerRenderer : DatePickerRenderer
    {
        public BorderlessDatePickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<global::Xamarin.Forms.DatePicker> e)
        {
            base.OnElementChanged(e);

            // Control is null until the base renderer has created the native view, and every
            // change below is skipped in that case.
            if (Control != null)
            {
                // remove background and underline
                Control.Background = null;
                // remove outer spacing
                ViewGroup.MarginLayoutParams layoutParams = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
                // One margin-free params object is built from the control's current params and
                // given to both the renderer view and the native control.
                layoutParams.SetMargins(0, 0, 0, 0);
                this.LayoutParameters = layoutParams;
                Control.LayoutParameters = layoutParams;
                // remove inner spacing
                Control.SetPadding(0, 0, 0, 0);
                this.SetPadding(0, 0, 0, 0);

                // The font file must be in the app's Assets; it is loaded again on every element
                // change.
                Typeface font = Typeface.CreateFromAsset(Context.Assets, "Gill Sans MT.ttf");
                Control.Typeface = font;
            }
        }
    }
}
