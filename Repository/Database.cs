using SQLite;
using System;

namespace Repository
{
    /// <summary>
    /// The one database file of the program. Every Repo opens it through Open, which makes the
    /// tables that are missing.
    /// </summary>
    public static class Database
    {
        /// <summary>
        /// The path of the database file, by default LanbeRel.db in the program's folder.
        /// </summary>
        public static string Path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LanbeRel.db");

        public static SQLiteConnection Open()
        {
            SQLiteConnection connection = new SQLiteConnection(Path);
            connection.CreateTables<tblCustomer, tblCar, tblFaktura, tblUser>();
            return connection;
        }
    }
}
