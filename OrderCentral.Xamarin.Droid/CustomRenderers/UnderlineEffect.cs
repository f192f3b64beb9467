/*
 * Underlines the text of the Android TextView behind a Forms element by toggling its underline
 * paint flag. The flag is set on attach, cleared on detach, and set again whenever the Label's
 * Text or FormattedText changes. The assembly attributes register it so shared code resolves it as
 * "OrderCentralXamarin.UnderlineEffect".
 */
using System;
using System.ComponentModel;
using Android.Graphics;
using Android.Widget;
using OrderCentral.Xamarin.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("OrderCentralXamarin")]
[assembly: ExportEffect(typeof(UnderlineEffect), "UnderlineEffect")]
namespace OrderCentral.Xamarin.Droid.CustomRenderers
{
    public class UnderlineEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            SetUnderline(true);
        }

        protected override void OnDetached()
        {
            SetUnderline(false);
        }

        protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);

            // Other property changes leave the flag as it is.
            if (args.PropertyName == Label.TextProperty.PropertyName ||
                args.PropertyName == Label.FormattedTextProperty.PropertyName)
            {
                SetUnderline(true);
            }
        }

        void SetUnderline(bool underlined)
        {
            try
            {
                // The cast throws for a control that is not a TextView; the catch logs the error
                // and leaves the control unchanged.
                TextView textView = (TextView)Control;
                // OR sets only the underline bit and AND with its complement clears only that bit,
                // so other paint flags are kept.
                if (underlined)
                    textView.PaintFlags |= Android.Graphics.PaintFlags.UnderlineText;
                else
                    textView.PaintFlags &= ~Android.Graphics.PaintFlags.UnderlineText;

            }
            catch (Exception ex)
            {
                Console.WriteLine("Cannot underline Label. Error: {0}", ex.Message);
            }
        }
    }
}
