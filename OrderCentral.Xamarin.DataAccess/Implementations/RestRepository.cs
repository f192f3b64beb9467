/*
 * IRestRepository over HttpClient with JSON bodies; a non-empty header is sent as a bearer token.
 * A reply that is not a success throws HttpRequestException with its status code and reason.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using OrderCentral.Xamarin.DataAccess.Abstractions;

namespace OrderCentral.Xamarin.DataAccess.Implementations
{
    public class RestRepository : IRestRepository
    {
        /// <summary>
        /// A single static HttpClient serves every instance and every call, so connections are
        /// reused instead of opened per request; the bearer token goes on each request message,
        /// never on the client's default headers, so calls with different tokens don't affect each
        /// other.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        public Task<TResult> GetAsync<TResult>(string uri, string header = "")
        {
            return SendAsync<TResult>(new HttpRequestMessage(HttpMethod.Get, uri), header);
        }

        /// <summary>
        /// The request object is serialized to JSON with Json.NET and sent as a UTF-8 body with the
        /// application/json content type.
        /// </summary>
        public Task<TResponse> PostAsync<TResponse, TRequest>(string uri, TRequest data, string header = "")
        {
            var request = new HttpRequestMessage(HttpMethod.Post, uri)
            {
                Content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json")
            };
            return SendAsync<TResponse>(request, header);
        }

        private static async Task<T> SendAsync<T>(HttpRequestMessage request, string header)
        {
            // When the header is null or empty, which is the default for both public methods, no
            // Authorization header is sent.
            if (!string.IsNullOrEmpty(header))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", header);
            }
            using (var response = await Client.SendAsync(request))
            {
                // Any status outside 2xx throws HttpRequestException here, before the body is
                // read, so an error reply's body is never deserialized.
                response.EnsureSuccessStatusCode();
                // The response is disposed when the using block ends, and that happens only after
                // the body has been read and turned into T.
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
        }
    }
}
