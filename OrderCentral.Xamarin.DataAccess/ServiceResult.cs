/*
 * The outcome of a server call or a service operation: either its result or an error message.
 */
namespace OrderCentral.Xamarin.DataAccess
{
    public class ServiceResult<T>
    {
        public ServiceResult(T result)
        {
            Result = result;
        }

        public ServiceResult(string errorMessage)
        {
            ErrorMessage = errorMessage;
            HasError = true;
        }

        public T Result { get; }
        public string ErrorMessage { get; set; }
        public bool HasError { get; }
    }
}
