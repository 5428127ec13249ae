using SQLite;

namespace Repository
{
    public class UserFactory : Repo<tblUser>
    {
        /// <summary>
        /// True when a user with this name and this password exists.
        /// </summary>
        public bool Login(string userName, string password)
        {
            using (SQLiteConnection connection = Database.Open())
            {
                return connection.Table<tblUser>().Where(u => u.fldUserName == userName && u.fldPassword == password).Count() > 0;
            }
        }
    }
}
