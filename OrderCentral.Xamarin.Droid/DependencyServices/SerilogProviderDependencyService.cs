/*
 * Registers the Serilog-based logger provider as the ILoggerProvider implementation in the TinyIoC
 * container that shared code supplies.
 */
using OrderCentral.Xamarin.Common.Diagnostics;
using OrderCentral.Xamarin.Droid.Diagnostics;
using OrderCentral.Xamarin.Interfaces;
using TinyIoC;

namespace OrderCentral.Xamarin.Droid.DependencyServices
{
    class SerilogProviderDependencyService : ISerilogProviderDependencyService
    {
        public void ProvideLoggerType(TinyIoCContainer container)
        {
            container.Register<ILoggerProvider, SerilogLoggerProvider>();
        }
    }
}
