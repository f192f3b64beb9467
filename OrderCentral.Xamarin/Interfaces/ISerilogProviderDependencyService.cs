/*
 * Lets platform code register its logger type in the TinyIoC container.
 */
using TinyIoC;

namespace OrderCentral.Xamarin.Interfaces
{
    public interface ISerilogProviderDependencyService
    {
        void ProvideLoggerType(TinyIoCContainer container);
    }
}
