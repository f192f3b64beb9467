/*
 * Declares a login by customer id and shared key that returns its bool outcome wrapped in a
 * ServiceResult.
 */
using System.Threading.Tasks;
using OrderCentral.Xamarin.DataAccess;

namespace OrderCentral.Xamarin.Services.Abstractions
{
    public interface ILoginService
    {
        Task<ServiceResult<bool>> Login(string customerId, string sharedKey);
    }
}
