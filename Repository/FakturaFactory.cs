/*
 * Reads and numbers the invoices stored in tblFaktura, each public method opening its own
 * connection and closing it before it returns. The listing screens pair a paged method with its
 * count (GetAllFakturasWithPaging with GetCount, SearchFakturaWithPaging with GetSearchCount,
 * SearchFakturaByDateWithPaging with GetDateCount), and each pair filters the same way so the
 * count matches the pages. The date methods share Between and the paged ones share Page, so day
 * boundaries and ordering are the same everywhere.
 */
using SQLite;
using System;
using System.Collections.Generic;

namespace Repository
{
    /// <summary>
    /// The invoices. Every list is ordered by invoice number, highest first, and pages count
    /// from 1.
    /// </summary>
    public class FakturaFactory : Repo<tblFaktura>
    {
        /// <summary>
        /// The text search: the name, phone, registration number or invoice number contains ?1.
        /// </summary>
        private const string SearchWhere = " from tblFaktura where fldName like ?1 or fldPhone like ?1"
            + " or fldRegistrationNumber like ?1 or fldFakturaNr like ?1";

        /// <summary>
        /// The highest invoice number plus one, or 1 when there is no invoice.
        /// </summary>
        public int GetNewFakturaId()
        {
            using (SQLiteConnection connection = Database.Open())
            {
                // Numbers are not reserved: with 1, 2 and 3 stored, deleting 3 makes the next
                // number 3 again.
                return connection.ExecuteScalar<int>("select ifnull(max(fldFakturaNr), 0) + 1 from tblFaktura");
            }
        }

        public int GetCount()
        {
            using (SQLiteConnection connection = Database.Open())
            {
                return connection.Table<tblFaktura>().Count();
            }
        }

        public List<tblFaktura> GetAllFakturasWithPaging(int page, int pageSize)
        {
            using (SQLiteConnection connection = Database.Open())
            {
                return Page(connection.Table<tblFaktura>(), page, pageSize);
            }
        }

        public List<tblFaktura> SearchFakturaWithPaging(int page, int pageSize, string text)
        {
            using (SQLiteConnection connection = Database.Open())
            {
                // SearchWhere is shared with GetSearchCount so both match the same rows; the text
                // is wrapped in % so it may sit anywhere in a field, and page 2 of size 18 gives
                // offset 18.
                return connection.Query<tblFaktura>("select *" + SearchWhere + " order by fldFakturaNr desc limit ?2 offset ?3",
                    "%" + text + "%", pageSize, (page - 1) * pageSize);
            }
        }

        public int GetSearchCount(string text)
        {
            using (SQLiteConnection connection = Database.Open())
            {
                return connection.ExecuteScalar<int>("select count(*)" + SearchWhere, "%" + text + "%");
            }
        }

        /// <summary>
        /// Only the calendar day of the argument counts, since Between drops the time.
        /// </summary>
        public List<tblFaktura> SearchFakturaByDateWithPaging(int page, int pageSize, DateTime day)
        {
            using (SQLiteConnection connection = Database.Open())
            {
                return Page(Between(connection, day, day), page, pageSize);
            }
        }

        public int GetDateCount(DateTime day)
        {
            using (SQLiteConnection connection = Database.Open())
            {
                return Between(connection, day, day).Count();
            }
        }

        public List<tblFaktura> SearchFakturaByDate(DateTime day)
        {
            return GetFakturasBetween2Dates(day, day);
        }

        /// <summary>
        /// The invoices dated from the first day to the last, both days included, at any time of
        /// day.
        /// </summary>
        public List<tblFaktura> GetFakturasBetween2Dates(DateTime from, DateTime to)
        {
            using (SQLiteConnection connection = Database.Open())
            {
                return Between(connection, from, to).OrderByDescending(f => f.fldFakturaNr).ToList();
            }
        }

        /// <summary>
        /// This is page 1 in highest-first order, so count 1 yields the invoice with the highest
        /// number.
        /// </summary>
        public List<tblFaktura> GetNewestFakturas(int count)
        {
            using (SQLiteConnection connection = Database.Open())
            {
                return Page(connection.Table<tblFaktura>(), 1, count);
            }
        }

        /// <summary>
        /// Keeps a half-open range from midnight of the first day to midnight after the last: for
        /// 10 March 15:00 to 12 March, start is 10 March 00:00 and end 13 March 00:00, so an
        /// invoice at exactly 13 March 00:00 falls outside.
        /// </summary>
        private static TableQuery<tblFaktura> Between(SQLiteConnection connection, DateTime from, DateTime to)
        {
            DateTime start = from.Date;
            DateTime end = to.Date.AddDays(1);
            return connection.Table<tblFaktura>().Where(f => f.fldDate >= start && f.fldDate < end);
        }

        private static List<tblFaktura> Page(TableQuery<tblFaktura> query, int page, int pageSize)
        {
            // Page counts from 1, so page 2 of size 18 skips 18 and takes the next 18; a last page
            // may hold fewer.
            return query.OrderByDescending(f => f.fldFakturaNr).Skip((page - 1) * pageSize).Take(pageSize).ToList();
        }
    }
}
