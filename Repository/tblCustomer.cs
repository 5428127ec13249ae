/*
 * Maps one customer row; fldId is filled by the database on insert, and cars refer to it through
 * tblCar.tblCustomerId.
 */
using SQLite;

namespace Repository
{
    /// <summary>
    /// A customer of the workshop.
    /// </summary>
    public class tblCustomer
    {
        [PrimaryKey, AutoIncrement]
        public int fldId { get; set; }
        public string fldName { get; set; }
        public string fldAddress { get; set; }
        public string fldPostalCity { get; set; }
        public string fldPhone { get; set; }
        public string fldEmail { get; set; }
    }
}
