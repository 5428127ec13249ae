/*
 * Shows invoices (tblFaktura) as a paged list of 18 rows, prints their stored PDF files and opens
 * or deletes single ones. FillList picks one of three queries from the search text and sets
 * lastpage. The page navigation and search handlers share the page and lastpage fields, so each
 * one changes page first and then calls FillList. Printing runs on one background STA thread kept
 * in staticData.PrintThread; a non-null value blocks another print until PrintFakturas clears it.
 * Invoice files are found under E&P\Faktura in the folder that GetDropBoxPath returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Repository;
using Spire.PdfViewer.Wpf;

namespace LanbeRel.Menu
{
    /// <summary>
    /// Interaction logic for FakturaList.xaml
    /// </summary>
    public partial class FakturaList : UserControl
    {
        /// <summary>
        /// page is the 1-based page shown; lastpage is set by each FillList call and bounds
        /// btnNext.
        /// </summary>
        private int page = 1, lastpage;

        public FakturaList()
        {
            InitializeComponent();
            // Starts on page 1 with no filter.
            FillList("");
        }

        /// <summary>
        /// Clears the list and reloads one page of 18; lastpage is the count divided by 18, rounded
        /// up, so a count of 37 gives 2 plus 1 for the remainder, which is 3 pages, while 36 gives
        /// 2 and 0 gives 0.
        /// </summary>
        private void FillList(string search)
        {
            lstViewFaktura.Items.Clear();

            FakturaFactory fac = new FakturaFactory();
            List<tblFaktura> allfak = new List<tblFaktura>();

            // Only the exact empty string lists all invoices; any other text, even spaces, goes to
            // the date or text search.
            if (search == "")
            {
                allfak = fac.GetAllFakturasWithPaging(page, 18);
                int count = fac.GetCount();
                lastpage = count / 18;
                if (count % 18 > 0)
                    lastpage += 1;
            }
            else
            {
                lstViewFaktura.Items.Clear();   
                DateTime dt;
                // Reads txtSearch.Text rather than search; every caller that passes a non-empty
                // value passes txtSearch.Text, so both hold the same text.
                if (DateTime.TryParse(txtSearch.Text, out dt))
                {
                    allfak = fac.SearchFakturaByDateWithPaging(page, 18, dt);
                    int count = fac.GetDateCount(dt);
                    lastpage = count / 18;
                    if (count % 18 > 0)
                        lastpage += 1;
                }
                else
                {
                    allfak = fac.SearchFakturaWithPaging(page, 18, search );
                    int count = fac.GetSearchCount(txtSearch.Text);
                    lastpage = count / 18;
                    if (count % 18 > 0)
                        lastpage += 1;
                }
            }

            // With no matches this reads "Side: 1/0", since page stays 1 while lastpage is 0.
            lblPage.Content = "Side: " + page + "/" + lastpage;

            foreach (tblFaktura fak in allfak)
            {

                // Each row is a FacturaList holding display strings; Id keeps fldId for opening
                // the file later.
                FacturaList fakList = new FacturaList();
                fakList.Id = fak.fldId;
                fakList.ListDate = fak.fldDate.ToShortDateString();
                fakList.ListFacturaNumber = "A " + fak.fldFakturaNr.ToString();
                fakList.ListPrice = fak.fldPrice + " kr.";
                // A null or empty phone shows "N/A".
                if (fak.fldPhone != null && fak.fldPhone != "")
                    fakList.ListTlf = fak.fldPhone;
                else
                    fakList.ListTlf = "N/A";

                // A customer id above 0 shows fldName as it is, even if empty; without one, an
                // empty name shows "N/A".
                if (fak.tblCustomerId > 0 || (fak.fldName != null && fak.fldName != ""))
                    fakList.ListName = fak.fldName;
                else
                    fakList.ListName = "N/A";

                // A fldPayment of 0 shows "Ikke Betalt" and any other value shows "Betalt".
                if (fak.fldPayment == 0)
                    fakList.DropDown = "Ikke Betalt";
                else
                    fakList.DropDown = "Betalt";
                fakList.ListRegNr = fak.fldRegistrationNumber;

                lstViewFaktura.Items.Add(fakList);


            }
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            // On page 1 nothing happens.
            if (page > 1)
            {
                page--;

                FillList(txtSearch.Text);
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Stops at lastpage; with lastpage 0 the button does nothing.
            if (page < lastpage)
            {
                page++;

                FillList(txtSearch.Text);
            }
        }

        private void border_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void border_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new MainMenu());
        }



        /// <summary>
        /// Prints the invoices between the two date boxes, with the time of day stripped from each
        /// date; if either box does not parse, nothing starts.
        /// </summary>
        private void btnPrintDToD_Click(object sender, RoutedEventArgs e)
        {
            if (staticData.PrintThread == null)
            {
                FakturaFactory fakturaFac = new FakturaFactory();
                DateTime dateFrom;
                DateTime dateTo;

                if (staticData.PrintThread == null && DateTime.TryParse(this.DateFrom.Text, out dateFrom) &&
                    DateTime.TryParse(DateToo.Text, out dateTo))
                {
                    Printpopup.IsOpen = true;
                    btnBack.IsEnabled = false;
                    // The date query runs inside the new thread, not on the UI thread.
                    // SetApartmentState must come before Start, because it cannot be changed once
                    // the thread runs.
                    staticData.PrintThread = new Thread(() => { PrintFakturas( fakturaFac.GetFakturasBetween2Dates(new DateTime(dateFrom.Year, dateFrom.Month, dateFrom.Day), new DateTime(dateTo.Year, dateTo.Month, dateTo.Day))); });
                    staticData.PrintThread.SetApartmentState(ApartmentState.STA);
                    staticData.PrintThread.Start();
                }
            }
        }

        /// <summary>
        /// Prints today's invoices, with the date rebuilt from year, month and day so the time is
        /// midnight.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            if (staticData.PrintThread == null)
            {
                FakturaFactory fakturaFac = new FakturaFactory();
                if (staticData.PrintThread == null)
                {
                    Printpopup.IsOpen = true;
                    btnBack.IsEnabled = false;
                    staticData.PrintThread = new Thread(() => { PrintFakturas(fakturaFac.SearchFakturaByDate(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day))); });
                    staticData.PrintThread.SetApartmentState(ApartmentState.STA);
                    staticData.PrintThread.Start();
                }
            }
        }

        /// <summary>
        /// Looks for host.db first in roaming AppData, then in local AppData.
        /// </summary>
        private string GetDropBoxPath()
        {
            string RoamingAppFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string LocalAppFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string dbPath = Path.Combine(RoamingAppFolder, "Dropbox\\host.db");
            if (File.Exists(dbPath) == false)
            {
                dbPath = Path.Combine(LocalAppFolder, "Dropbox\\host.db");
                if (File.Exists(dbPath) == false)
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                }
            }
            // The second line of host.db holds the folder path as Base64 of UTF-8 text. Returns
            // the Documents folder, as Faktura does, when host.db exists in neither AppData folder.
            byte[] data = Convert.FromBase64String(File.ReadAllLines(dbPath)[1]);
            return Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// Runs on the print thread, so every UI change goes through Dispatcher.Invoke. Invoices
        /// whose file is missing are skipped but still counted in the progress.
        /// </summary>
        private void PrintFakturas(List<tblFaktura> list)
        {
            PdfViewer viewer = new PdfViewer();
            ThreadSafePrintDialog dialog = new ThreadSafePrintDialog();

            int i = 0;
            // The label shows 1 before the first file; for an empty list it reads "1/0" and the
            // loop is skipped.
            printText.Dispatcher.Invoke(()=> { printText.Content = "Udskriver... 1/" + list.Count;});
            foreach (var faktura in list)
            {
                
                // GetDropBoxPath reads host.db again for every invoice.
                if (File.Exists(GetDropBoxPath() + "\\E&P\\Faktura\\" + faktura.fldFaktura))
                {
                    viewer.LoadFromFile(GetDropBoxPath() + "\\E&P\\Faktura\\" + faktura.fldFaktura);
                    viewer.PrintDialog = dialog;
                    dialog.PrintDocument(viewer.PrintDocument.DocumentPaginator, "Print Document");
                }

                i++;
                // Progress is i out of Count as a percentage, so 3 of 12 sets the bar to 25;
                // errors while updating are ignored so printing goes on.
                try
                {
                    printText.Dispatcher.Invoke(() => { printText.Content = "Udskriver... " + i + "/" + list.Count; });

                    printBar.Dispatcher.Invoke(() => { printBar.Value = (int)(((float)i / list.Count) * 100);});
                }
                catch (Exception)
                {
                    
                }

            }
            // Clearing the shared field lets the print buttons start a new job; then the popup
            // closes and Back is enabled again.
            staticData.PrintThread = null;
            Printpopup.Dispatcher.Invoke(() => { Printpopup.IsOpen = false; });
            btnBack.Dispatcher.Invoke(() => { btnBack.IsEnabled = true; });
            Thread.CurrentThread.Abort();
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        

        private void lstViewFaktura_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The row's Id reloads the record through Repo to get the stored file name.
            var selectedItem = ((ListView) sender).SelectedItem as FacturaList;
            if (selectedItem != null)
            {
                if (selectedItem.Id > 0)
                {
                    Repo<tblFaktura> fac = new Repo<tblFaktura>();
                    // fldFaktura is the file name inside E&P\Faktura under the shared folder.
                    // Starting a file path opens it with the system's default PDF program.
                    string FilePath = GetDropBoxPath() + "\\E&P\\Faktura\\" +fac.Get(selectedItem.Id).fldFaktura;
                    if (File.Exists(FilePath))
                    {
                        Process pdfProcess = new Process();
                        pdfProcess.StartInfo.FileName = FilePath;
                        pdfProcess.Start();
                    }
                    var list = sender as ListView;
                    // Clearing the selection means a later mouse-up that selects no row finds null
                    // and opens nothing.
                    list.SelectedIndex = -1;
                }
            }
        }

        private void lstViewFaktura_Click(object sender, RoutedEventArgs e)
        {

        }


        /// <summary>
        /// Row model bound by the list view; every field but Id is a ready-made display string.
        /// </summary>
        public class FacturaList
        {
            public string ListName { get; set; }
            public string ListTlf { get; set; }
            public string ListRegNr { get; set; }
            public string ListDate { get; set; }
            public string ListFacturaNumber { get; set; }
            public string ListPrice { get; set; }
            public string DropDown { get; set; }
            public int Id { get; set; }
        }

        /// <summary>
        /// Removes the invoice returned first by GetNewestFakturas(1): its PDF file is deleted
        /// first, then its record by fldId.
        /// </summary>
        private void btnDeleteNewest(object sender, RoutedEventArgs e)
        {
            var fac = new FakturaFactory();
            var list = fac.GetNewestFakturas(1);
            if (list.Count > 0)
            {
                File.Delete(GetDropBoxPath() + "\\E&P\\Faktura\\" + list.First().fldFaktura);
                fac.Delete(list.First().fldId);
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // A new search starts on its first page.
            page = 1;
            FillList(txtSearch.Text);
        }

        /// <summary>
        /// Enter runs the same search as the button, from page 1, then moves focus to the list.
        /// </summary>
        private void txtSearch_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                btnSearch_Click(this, new RoutedEventArgs());
                lstViewFaktura.Focus();
            }
        }
    }
}
