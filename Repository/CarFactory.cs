/*
 * Returns the cars whose tblCustomerId equals the given customer id, using a connection opened and
 * closed within the call.
 */
using SQLite;
using System.Collections.Generic;

namespace Repository
{
    public class CarFactory : Repo<tblCar>
    {
        public List<tblCar> GetCarsByCustomerId(int customerId)
        {
            using (SQLiteConnection connection = Database.Open())
            {
                return connection.Table<tblCar>().Where(c => c.tblCustomerId == customerId).ToList();
            }
        }
    }
}
