/*
 * Requires implementers to expose an Id marked as SQLite primary key.
 */
using SQLite;

namespace OrderCentral.Xamarin.Domain.Models.Base
{
    public interface IBaseEntity<TPrimaryKey>
    {
        [PrimaryKey]
        TPrimaryKey Id { get; set; }
    }
}
