using SQLite;

namespace Repository
{
    /// <summary>
    /// A user who may log in.
    /// </summary>
    public class tblUser
    {
        [PrimaryKey, AutoIncrement]
        public int fldId { get; set; }
        public string fldUserName { get; set; }
        public string fldPassword { get; set; }
    }
}
