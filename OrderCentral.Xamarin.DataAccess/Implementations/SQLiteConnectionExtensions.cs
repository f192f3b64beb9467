/*
 * Batch insert-or-replace that the repositories call on their SQLite connection.
 */
using System.Collections;
using SQLite;

namespace OrderCentral.Xamarin.DataAccess.Implementations
{
    public static class SQLiteConnectionExtensions
    {
        public static int InsertOrReplaceAll(this SQLiteConnection connection, IEnumerable objects, bool runInTransaction = true)
        {
            return connection.InsertAll(objects, "OR REPLACE", runInTransaction);
        }
    }
}
