/*
 * Keeps order confirmations and their row confirmations in SQLite, building on the generic
 * repository for string-keyed confirmations. Each operation that touches both tables runs under
 * the shared DbLock, so other repository calls on that lock cannot interleave with it.
 */
using System.Collections.Generic;
using System.Linq;
using OrderCentral.Xamarin.DataAccess.Abstractions;
using OrderCentral.Xamarin.Domain.Models.Order;

namespace OrderCentral.Xamarin.DataAccess.Implementations
{
    public class OrderConfirmationRepository :
        Repository<OrderConfirmation, string>,
        IOrderConfirmationRepository
    {
        public OrderConfirmationRepository(ISqLiteContext context)
            : base(context) { }

        public void InsertWithRows(OrderConfirmation orderConfirmation)
        {
            lock (DbLock)
            {
                // Rows are inserted as given, and their OrderId is not set here. Callers must fill
                // it in, or AllWithRows will not find the rows. Header and rows are written in one
                // transaction.
                Connection.RunInTransaction(() =>
                {
                    Connection.Insert(orderConfirmation);
                    Connection.InsertAll(orderConfirmation.Rows);
                });
            }
        }

        public IList<OrderConfirmation> AllWithRows()
        {
            lock (DbLock)
            {
                List<OrderConfirmation> orders = Connection.Table<OrderConfirmation>().ToList();
                // Runs one row query per header, so N confirmations cost N+1 queries. Rows are
                // matched where OrderId equals the header's Id.
                foreach (OrderConfirmation order in orders)
                    order.Rows =
                        Connection.Table<OrderRowConfirmation>()
                                  .Where(o => o.OrderId == order.Id)
                                  .ToList();
                return orders;
            }
        }

        public void DeleteAllWithRows()
        {
            lock (DbLock)
            {
                // Headers are cleared first, then rows; the two tables are emptied by separate
                // calls.
                Connection.DeleteAll<OrderConfirmation>();
                Connection.DeleteAll<OrderRowConfirmation>();
            }
        }
    }
}
