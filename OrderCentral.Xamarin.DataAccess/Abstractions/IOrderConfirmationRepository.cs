/*
 * String-keyed storage for order confirmations. It inserts, lists and clears each confirmation
 * together with its rows.
 */
using System.Collections.Generic;
using OrderCentral.Xamarin.Domain.Models.Order;

namespace OrderCentral.Xamarin.DataAccess.Abstractions
{
    public interface IOrderConfirmationRepository :
        IRepository<OrderConfirmation, string>
    {
        void InsertWithRows(OrderConfirmation orderConfirmation);
        IList<OrderConfirmation> AllWithRows();
        void DeleteAllWithRows();
    }
}
