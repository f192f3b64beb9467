/*
 * The outcome of a repository write: the entity and the action taken, or an error message.
 */
using OrderCentral.Xamarin.DataAccess.Abstractions;

namespace OrderCentral.Xamarin.DataAccess
{
    public class RepositoryResult<T>
    {
        public RepositoryResult(T result, UpsertAction action)
        {
            Result = result;
            Action = action;
        }

        public RepositoryResult(string errorMessage)
        {
            ErrorMessage = errorMessage;
            Action = UpsertAction.Error;
        }

        public T Result { get; }
        public UpsertAction Action { get; }
        public string ErrorMessage { get; }
        public bool HasError => Action == UpsertAction.Error;
    }
}
