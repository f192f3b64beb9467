/*
 * Turns an Entry into a centred numeric field on Android. The native EditText gets a decimal input
 * type, a restricted set of accepted characters and a flat light grey background. It also gets
 * select-all behaviour driven both by focus and by a MessagingCenter message. Losing focus is
 * broadcast through MessagingCenter.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace OrderCentral.Xamarin.Droid.CustomRenderers
{
    /// <summary>
    /// Centred decimal number entry that selects all of its text on focus or on a
    /// "NumericEntrySelectAll" message, and sends "NumericEntryLostFocus" when it loses the focus.
    /// </summary>
    class NumericEntryCustomRenderer : EntryRenderer
    {

        public NumericEntryCustomRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // Actual entry text
                Control.Gravity = GravityFlags.Center;
                Control.InputType = Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal | Android.Text.InputTypes.NumberFlagSigned; //Numeric capability
                Control.SetPadding(1, 1, 1, 1);

                // Remove background
                Control.Background = null;
                
                // Remove underline
                Control.SetBackgroundColor(new Android.Graphics.Color(245, 245, 245));
                // Number only input
                Control.KeyListener = Android.Text.Method.DigitsKeyListener.GetInstance("0123456789.");
                // The subscription is keyed to this renderer and accepts the message from any
                // sender. Control is checked again inside the handler because the handler runs
                // later, whenever the message is sent.
                MessagingCenter.Subscribe<object>(this, "NumericEntrySelectAll", (sender) => 
                {
                    if(Control != null)
                    {
                        Control.SelectAll();
                    }
                });

                Control.SetSelectAllOnFocus(true);

                Control.FocusChange += Control_FocusChange;
            }    
        }

        private void Control_FocusChange(object sender, FocusChangeEventArgs e)
        {
            // The lost-focus message is only sent for NumericEntry elements. Gaining focus needs
            // no handling here, since select-all-on-focus is done by the native control.
            var view = Element as CustomViews.NumericEntry;

            if(view == null)
            {
                return;
            }

            if (!e.HasFocus)
            {
                MessagingCenter.Send<object>(this, "NumericEntryLostFocus");
            }
        }
    }
}
