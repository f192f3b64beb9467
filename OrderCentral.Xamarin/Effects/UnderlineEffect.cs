/*
 * Routes to the platform's underline effect (exported by the Android head as
 * "OrderCentralXamarin.UnderlineEffect").
 */
using Xamarin.Forms;

namespace OrderCentral.Xamarin.Effects
{
    public class UnderlineEffect : RoutingEffect
    {
        public UnderlineEffect() : base("OrderCentralXamarin.UnderlineEffect")
        {
        }
    }
}
