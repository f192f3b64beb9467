/*
 * Generic HTTP GET and POST that return typed results. The optional header string defaults to
 * empty.
 */
using System.Threading.Tasks;

namespace OrderCentral.Xamarin.DataAccess.Abstractions
{
    public interface IRestRepository
    {
        Task<TResult> GetAsync<TResult>(string uri, string header = "");
        Task<TResponse> PostAsync<TResponse, TRequest>(string uri, TRequest data, string header = "");
    }
}
