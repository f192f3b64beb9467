/*
 * Opens the SQLite database named by the base class's Name in the app's personal folder, creating
 * it if absent, with serialized (full mutex) access, and then runs the base initialization.
 */
using System;
using System.IO;
using OrderCentral.Xamarin.DataAccess;
using SQLite;

namespace OrderCentral.Xamarin.Droid
{
    public class DroidSqLiteContext : SqLiteContext
    {
        public DroidSqLiteContext()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Name);

            // The final true makes sqlite-net store DateTime values as ticks.
            Connection = new SQLiteConnection(path, SQLiteOpenFlags.Create |
                                                    SQLiteOpenFlags.FullMutex |
                                                    SQLiteOpenFlags.ReadWrite, true);

            // Initialize is called only after Connection has been assigned.
            Initialize();
        }
    }
}
