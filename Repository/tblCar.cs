/*
 * Maps one car row, tied to its owner by tblCustomerId holding that customer's fldId.
 */
using SQLite;

namespace Repository
{
    /// <summary>
    /// A customer's car.
    /// </summary>
    public class tblCar
    {
        [PrimaryKey, AutoIncrement]
        public int fldId { get; set; }
        public int tblCustomerId { get; set; }
        public string fldRegistration { get; set; }
        public string fldCarModel { get; set; }
    }
}
