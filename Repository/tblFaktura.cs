using SQLite;
using System;

namespace Repository
{
    /// <summary>
    /// One saved invoice. fldPrice is the total with VAT as da-DK text, such as "312,50";
    /// fldPayment is 0 for unpaid and 1 for paid; fldFaktura is the PDF's path under the Faktura
    /// folder, such as 2026\12\A00042_15-12-2026 10_00_00.pdf.
    /// </summary>
    public class tblFaktura
    {
        [PrimaryKey, AutoIncrement]
        public int fldId { get; set; }
        public int tblCustomerId { get; set; }
        public int fldFakturaNr { get; set; }
        public DateTime fldDate { get; set; }
        public string fldName { get; set; }
        public string fldPhone { get; set; }
        public string fldRegistrationNumber { get; set; }
        public string fldCarBrand { get; set; }
        public string fldPrice { get; set; }
        public int fldPayment { get; set; }
        public string fldFaktura { get; set; }
    }
}
