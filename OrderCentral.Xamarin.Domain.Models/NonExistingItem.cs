/*
 * Item subtype adding nothing; only its type tells instances apart.
 */
namespace OrderCentral.Xamarin.Domain.Models
{
    public class NonExistingItem : Item
    {
    }
}
