/*
 * Provides the database name, its file path and the SQLite connection that repositories share.
 */
using SQLite;

namespace OrderCentral.Xamarin.DataAccess
{
    public interface ISqLiteContext
    {
        string Name { get; }
        string Path { get; }

        SQLiteConnection Connection { get; }
    }
}
