using SQLite;
using System.Collections.Generic;

namespace Repository
{
    /// <summary>
    /// Reads and writes the rows of one table, found by their key fldId.
    /// </summary>
    public class Repo<T> where T : new()
    {
        /// <summary>
        /// Returns the row with this key, or null where there is none.
        /// </summary>
        public T Get(int id)
        {
            using (SQLiteConnection connection = Database.Open())
            {
                return connection.Find<T>(id);
            }
        }

        public List<T> GetAll()
        {
            using (SQLiteConnection connection = Database.Open())
            {
                return connection.Table<T>().ToList();
            }
        }

        /// <summary>
        /// Stores a new row and returns the fldId it was given.
        /// </summary>
        public int Insert(T item)
        {
            using (SQLiteConnection connection = Database.Open())
            {
                connection.Insert(item);
                return connection.ExecuteScalar<int>("select last_insert_rowid()");
            }
        }

        public void Update(T item)
        {
            using (SQLiteConnection connection = Database.Open())
            {
                connection.Update(item);
            }
        }

        public void Delete(int id)
        {
            using (SQLiteConnection connection = Database.Open())
            {
                connection.Delete<T>(id);
            }
        }
    }
}
