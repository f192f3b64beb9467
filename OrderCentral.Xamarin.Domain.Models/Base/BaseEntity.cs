/*
 * Abstract base forcing subclasses to provide an Id of given type.
 */
namespace OrderCentral.Xamarin.Domain.Models.Base
{
    public abstract class BaseEntity<TPrimaryKey>
    {
        public abstract TPrimaryKey Id { get; set; }
    }
}
