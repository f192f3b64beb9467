/*
 * A message handler with a paired set-up and tear-down call.
 */
namespace OrderCentral.Xamarin.Interfaces
{
    public interface IMessageHandler
    {
        void DeInitialize();
        void Initialize();
    }
}
