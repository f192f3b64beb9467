/*
 * Extends the standard Entry with one settable boolean flag and no behavior.
 */
using Xamarin.Forms;

namespace OrderCentral.Xamarin.CustomViews
{
    public class NumericEntry : Entry
    {
        public bool IsDoubleTapWarnEnabled { get; set; }
    }
}
