/*
 * Checks the repository classes against a real SQLite file: each test gets a fresh database path
 * in the constructor, and the file is deleted in Dispose, so no test sees another's rows.
 * AddFaktura and Numbers keep the tests short by storing an invoice and reducing a result to its
 * invoice numbers, whose order each assertion checks. The tests cover login, invoice numbering,
 * update and lookup, paging, text and date search, deleting the newest invoice, and the link
 * between customers and cars.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Repository.Tests
{
    /// <summary>
    /// The data rules that the screens rest on, each test on its own temporary database file.
    /// </summary>
    public class RepositoryTests : IDisposable
    {
        private readonly FakturaFactory fakturaFactory = new FakturaFactory();

        public RepositoryTests()
        {
            // xUnit builds a new instance for every test, so each one gets its own GUID-named file
            // in the temp folder.
            Database.Path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        }

        public void Dispose()
        {
            File.Delete(Database.Path);
        }

        /// <summary>
        /// Stores an invoice with the fields that Faktura.CreateFaktura sets.
        /// </summary>
        private tblFaktura AddFaktura(int number, DateTime date, string name = "", string phone = "", string registration = "")
        {
            tblFaktura faktura = new tblFaktura();
            faktura.fldFakturaNr = number;
            faktura.fldDate = date;
            faktura.fldName = name;
            faktura.fldPhone = phone;
            faktura.fldRegistrationNumber = registration;
            faktura.fldPrice = "0";
            // The return value of Insert is kept as fldId so later Get, Update and Delete calls
            // find this row.
            faktura.fldId = fakturaFactory.Insert(faktura);
            return faktura;
        }

        private static IEnumerable<int> Numbers(List<tblFaktura> fakturas)
        {
            return fakturas.Select(f => f.fldFakturaNr);
        }

        [Fact]
        public void Login_IsTrueOnlyForTheUsersOwnPassword()
        {
            UserFactory userFactory = new UserFactory();
            userFactory.Insert(new tblUser { fldUserName = "jens", fldPassword = "hemmelig" });

            // Only the stored name with its own password succeeds; a wrong password or an unknown
            // user both fail.
            Assert.True(userFactory.Login("jens", "hemmelig"));
            Assert.False(userFactory.Login("jens", "forkert"));
            Assert.False(userFactory.Login("ole", "hemmelig"));
        }

        [Fact]
        public void NewFakturaId_IsOneOnAnEmptyTable_ThenTheHighestPlusOne_AndTheSavedRowGetsItsPrice()
        {
            // An empty table gives 1; after number 7 is stored the next is 8, and once 8 is stored
            // it is 9, because only the maximum counts.
            Assert.Equal(1, fakturaFactory.GetNewFakturaId());
            AddFaktura(7, DateTime.Now);
            tblFaktura faktura = AddFaktura(fakturaFactory.GetNewFakturaId(), DateTime.Now);
            Assert.Equal(8, faktura.fldFakturaNr);
            Assert.Equal(9, fakturaFactory.GetNewFakturaId());

            faktura.fldPrice = "312,50";
            fakturaFactory.Update(faktura);
            Assert.Equal("312,50", fakturaFactory.Get(faktura.fldId).fldPrice);
            // Get returns null for an id no row has.
            Assert.Null(fakturaFactory.Get(faktura.fldId + 1));
        }

        [Fact]
        public void Paging_ShowsTheHighestNumbersFirst_AndCountsEveryInvoice()
        {
            for (int i = 1; i <= 20; i++)
            {
                AddFaktura(i, DateTime.Now);
            }

            Assert.Equal(20, fakturaFactory.GetCount());
            // Twenty invoices at 18 per page: page 1 holds 20 down to 3, and page 2 the remaining
            // 2 and 1.
            Assert.Equal(Enumerable.Range(3, 18).Reverse(), Numbers(fakturaFactory.GetAllFakturasWithPaging(1, 18)));
            Assert.Equal(new[] { 2, 1 }, Numbers(fakturaFactory.GetAllFakturasWithPaging(2, 18)));
        }

        [Fact]
        public void TextSearch_MatchesNamePhoneRegistrationOrNumber_WithPagingAndCount()
        {
            AddFaktura(1, DateTime.Now, "Jens Hansen", "11111111", "XY00001");
            AddFaktura(2, DateTime.Now, "Ole", "22334455");
            AddFaktura(3, DateTime.Now, "Bent", "", "AB98765");
            AddFaktura(77, DateTime.Now, "Lise");

            Assert.Equal(new[] { 1 }, Numbers(fakturaFactory.SearchFakturaWithPaging(1, 18, "hansen")));
            Assert.Equal(new[] { 2 }, Numbers(fakturaFactory.SearchFakturaWithPaging(1, 18, "3344")));
            Assert.Equal(new[] { 3 }, Numbers(fakturaFactory.SearchFakturaWithPaging(1, 18, "AB98")));
            // Number 77 matches through fldFakturaNr, since no name, phone or registration
            // contains 77.
            Assert.Equal(new[] { 77 }, Numbers(fakturaFactory.SearchFakturaWithPaging(1, 18, "77")));
            // Every name contains e, so all four match; ordered 77, 3, 2, 1, page 2 of size 2 is 2
            // and 1.
            Assert.Equal(4, fakturaFactory.GetSearchCount("e"));
            Assert.Equal(new[] { 2, 1 }, Numbers(fakturaFactory.SearchFakturaWithPaging(2, 2, "e")));
            Assert.Equal(0, fakturaFactory.GetSearchCount("Niels"));
        }

        [Fact]
        public void DateSearch_TakesWholeDays_AndTheRangeIncludesBothEnds()
        {
            DateTime day = new DateTime(2026, 3, 10);
            // Invoice 1 is one minute before 10 March and 5 is exactly midnight after 12 March, so
            // both fall outside; 2 and 3 are the first and last minute of 10 March.
            AddFaktura(1, day.AddMinutes(-1));
            AddFaktura(2, day);
            AddFaktura(3, day.AddDays(1).AddMinutes(-1));
            AddFaktura(4, day.AddDays(2).AddHours(12));
            AddFaktura(5, day.AddDays(3));
            DateTime now = DateTime.Now;
            AddFaktura(6, now);

            // The 15:00 time is dropped, so the whole of 10 March is searched.
            Assert.Equal(new[] { 3, 2 }, Numbers(fakturaFactory.SearchFakturaByDateWithPaging(1, 18, day.AddHours(15))));
            Assert.Equal(2, fakturaFactory.GetDateCount(day));
            Assert.Equal(new[] { 6 }, Numbers(fakturaFactory.SearchFakturaByDate(now.Date)));
            Assert.Equal(new[] { 4, 3, 2 }, Numbers(fakturaFactory.GetFakturasBetween2Dates(day, day.AddDays(2))));
        }

        [Fact]
        public void DeleteNewest_RemovesOnlyTheHighestNumber()
        {
            AddFaktura(1, DateTime.Now);
            AddFaktura(2, DateTime.Now);
            AddFaktura(3, DateTime.Now);

            // GetNewestFakturas(1) returns the highest number, which is what gets deleted.
            tblFaktura newest = fakturaFactory.GetNewestFakturas(1).Single();
            Assert.Equal(3, newest.fldFakturaNr);
            fakturaFactory.Delete(newest.fldId);

            Assert.Null(fakturaFactory.Get(newest.fldId));
            // Asking for five with two left returns just those two.
            Assert.Equal(new[] { 2, 1 }, Numbers(fakturaFactory.GetNewestFakturas(5)));
        }

        [Fact]
        public void Customers_AreListed_AndEachHasOnlyItsOwnCars()
        {
            Repo<tblCustomer> repoCustomer = new Repo<tblCustomer>();
            int jens = repoCustomer.Insert(new tblCustomer { fldName = "Jens" });
            int ole = repoCustomer.Insert(new tblCustomer { fldName = "Ole" });
            CarFactory carFactory = new CarFactory();
            carFactory.Insert(new tblCar { tblCustomerId = jens, fldRegistration = "AB12345" });
            carFactory.Insert(new tblCar { tblCustomerId = ole, fldRegistration = "CD67890" });

            Assert.Equal(new[] { "Jens", "Ole" }, repoCustomer.GetAll().Select(c => c.fldName));
            Assert.Equal(new[] { "AB12345" }, carFactory.GetCarsByCustomerId(jens).Select(c => c.fldRegistration));
            // Only two customers exist, so ole + 1 is an id no customer was given and no car
            // matches.
            Assert.Empty(carFactory.GetCarsByCustomerId(ole + 1));
        }
    }
}
