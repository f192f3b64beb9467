/*
 * Confirms one order line; OrderId must be a non-null string, and Id comes from SQLite.
 */
using OrderCentral.Xamarin.Domain.Models.Base;
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models.Order
{
    public class OrderRowConfirmation : BaseRowConfirmation, IBaseEntity<int>
    {
        [NotNull]
        public string OrderId { get; set; }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
    }
}
