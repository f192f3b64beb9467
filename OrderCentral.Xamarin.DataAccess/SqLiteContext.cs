/*
 * Base of the platform's SQLite context: the database name, its connection and the tables the
 * repositories use. The platform opens Connection and then calls Initialize.
 */
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.ClientSettings;
using OrderCentral.Xamarin.Domain.Models.DeliveryMessage;
using OrderCentral.Xamarin.Domain.Models.Inventory;
using OrderCentral.Xamarin.Domain.Models.Label;
using OrderCentral.Xamarin.Domain.Models.Message;
using OrderCentral.Xamarin.Domain.Models.Order;
using OrderCentral.Xamarin.Domain.Models.OrderTemplate;
using SQLite;

namespace OrderCentral.Xamarin.DataAccess
{
    /// <summary>
    /// Abstract: a derived platform context must set Connection before it calls Initialize.
    /// </summary>
    public abstract class SqLiteContext : ISqLiteContext
    {
        /// <summary>
        /// Only a file name; where the file goes is decided by whoever opens the connection.
        /// </summary>
        public string Name => "OrderCentral.db3";
        /// <summary>
        /// An explicit interface member that stays null until Connection is assigned, because of
        /// the null-conditional.
        /// </summary>
        string ISqLiteContext.Path => Connection?.DatabasePath;
        public SQLiteConnection Connection { get; protected set; }

        /// <summary>
        /// Must run after Connection is set, or the call on a null Connection throws
        /// NullReferenceException. sqlite-net's CreateTables creates missing tables and adds
        /// missing columns to existing ones, so it is safe to run on every start without losing
        /// rows.
        /// </summary>
        protected void Initialize()
        {
            Connection.CreateTables(CreateFlags.None, typeof(Item), typeof(ItemImage), typeof(Module),
                typeof(ClientSettingRow), typeof(Message), typeof(DeliveryMessage), typeof(Delivery),
                typeof(DeliveryLoadCarrier), typeof(Order), typeof(OrderRow), typeof(OrderConfirmation),
                typeof(OrderRowConfirmation), typeof(OrderTemplate), typeof(OrderTemplateRow));
            // A second call for the inventory and label tables; the two calls are independent, so
            // a new table can go in either list.
            Connection.CreateTables(CreateFlags.None, typeof(Inventory), typeof(InventoryRow),
                typeof(InventoryConfirmation), typeof(InventoryRowConfirmation), typeof(LabelOrder),
                typeof(LabelRow), typeof(LabelOrderConfirmation), typeof(LabelRowConfirmation));
        }
    }
}
