/*
 * A form for building a customer invoice. The constructor fills in the customer, the car, the date
 * and the next invoice number, all taken from the shared staticData ids. The user adds product
 * lines to a grid, and the VAT-inclusive total is recomputed each time a line is added or removed.
 * On save, CreateFaktura stores an invoice row, renders the lines as XHTML into an encrypted A4
 * PDF in the temp folder, and copies it into a year/month folder under the Dropbox or Documents
 * path. It then opens a popup whose handler can print the temp file, email it or both, using the
 * file name kept in pdfPrint.
 */
using iTextSharp.text.pdf;
using iTextSharp.tool.xml;
using Repository;
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
namespace LanbeRel.Menu
{
    /// <summary>
    /// Interaction logic for Faktura.xaml
    /// </summary>
    public partial class Faktura : UserControl
    {
        /// <summary>
        /// Holds the temp file name of the last PDF made by CreateFaktura. btnChoose_Click and
        /// SendEmail use it to find the file under the temp path, so neither works before an
        /// invoice has been saved.
        /// </summary>
        private string pdfPrint = "";

        /// <summary>
        /// Reads staticData.customerId and staticData.carId, so both must be set before this view
        /// is built. Repo.Get is expected to find the customer, because its fields are read without
        /// a null check.
        /// </summary>
        public Faktura()
        {
            InitializeComponent();

            CarFactory carFactory = new CarFactory();
            FakturaFactory fakturaFactory = new FakturaFactory();

            // A carId of 0 or less means no car is chosen. The same test is used in btnOk_Click
            // and CreateFaktura.
            if (staticData.carId > 0)
            {
                txtCar.Text = carFactory.Get(staticData.carId).fldRegistration;
            }
            else
            {
                txtCar.Text = "";
            }

            tblCustomer customer = new Repo<tblCustomer>().Get(staticData.customerId);
            txtName.Text = customer.fldName;
            txtAddress.Text=customer.fldAddress;
            txtPostal.Text=customer.fldPostalCity;
            txtPhone.Text=customer.fldPhone;
            txtEmail.Text=customer.fldEmail;
            // CreateFaktura parses this text back with Convert.ToDateTime, so both sides depend on
            // the same current culture.
            txtDate.Text = DateTime.Now.ToShortDateString();
            // This number is only for display. CreateFaktura fetches a fresh id and prints that
            // one, padded to five digits.
            txtFakturaNr.Text = "A " + fakturaFactory.GetNewFakturaId();
            
            // Each radio button's Name carries the car id after "rb_", and btnOk_Click splits it
            // back out. For example, a car with fldId 17 becomes "rb_17".
            foreach (tblCar car in carFactory.GetCarsByCustomerId(staticData.customerId))
            {
                RadioButton rb = new RadioButton();
                rb.Name = "rb_" + car.fldId;
                rb.Content = car.fldRegistration;
                rb.GroupName = "cars";
                rb.Margin = new Thickness(0, 0, 10, 0);
                stackRadioButtons.Children.Add(rb);
            }

            // The "none" choice uses id 0, so choosing it in btnOk_Click sets carId to 0. It
            // starts checked, so the popup opens with no car marked.
            RadioButton rbNone = new RadioButton();
            rbNone.Name = "rb_0";
            rbNone.Content = "ingen valgt";
            rbNone.GroupName = "cars";
            rbNone.IsChecked = true;
            rbNone.Margin = new Thickness(0,0,10,0);
            stackRadioButtons.Children.Add(rbNone);

            // Tag "0" is unpaid and "1" is paid. CreateFaktura turns ComboPayment.SelectedValue
            // into fldPayment with Convert.ToInt32.
            ComboPayment.Items.Clear();
            ComboBoxItem paymentItem = new ComboBoxItem();
            paymentItem.Tag = "0";
            paymentItem.Content = "Ikke Betalt";
            ComboPayment.Items.Add(paymentItem);

            paymentItem = new ComboBoxItem();
            paymentItem.Tag = "1";
            paymentItem.Content = "Betalt";
            ComboPayment.Items.Add(paymentItem);

            ComboPayment.SelectedIndex = 0;


        }

        private void border_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {

        }

        private void border_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {

        }

        /// <summary>
        /// Adds a line only when all three boxes hold real text and not their placeholder words
        /// "Produkt", "Antal" or "Pris", and both numbers parse. If any check fails, nothing
        /// happens and no message is shown.
        /// </summary>
        private void btnProduktAdd_Click(object sender, RoutedEventArgs e)
        {
            float numbers;
            float price;

            // Dots are turned into commas before parsing with da-DK, where the comma is the
            // decimal mark and the dot groups thousands. So "1.5" becomes "1,5" and parses as 1.5
            // rather than 15.
            if (txtFProdukt.Text != "" && txtFProdukt.Text != "Produkt"
                && txtFCount.Text != "" && txtFCount.Text != "Antal"
                && txtFPrice.Text != "Pris" && txtFPrice.Text != ""
                && float.TryParse(txtFCount.Text.Replace('.', ','), System.Globalization.NumberStyles.Any, new CultureInfo("da-DK"), out numbers)
                && float.TryParse(txtFPrice.Text.Replace('.', ','), System.Globalization.NumberStyles.Any, new CultureInfo("da-DK"), out price))
            {
                FakturaData faktura = new FakturaData();

                faktura.Produkt = txtFProdukt.Text;
                // The count and price are stored as da-DK strings with two decimals, so 1.5
                // becomes "1,50". Every later total parses these strings back with the same
                // culture.
                faktura.Number = numbers.ToString("0.00", new CultureInfo("da-DK"));
                faktura.Price = price.ToString("0.00", new CultureInfo("da-DK"));

                dgFProdukter.Items.Add(faktura);
                txtFCount.Text = "";
                txtFPrice.Text = "";
                txtFProdukt.Text = "";

                CalculatePriceWithTax();
            }
        }

        /// <summary>
        /// Sums price times count over every grid line, with no special case for "arbejdsløn", and
        /// shows the sum with 25 % VAT added. An empty grid shows "0,00 kr.".
        /// </summary>
        private void CalculatePriceWithTax()
        {
            float totalPrice = 0;

            foreach(FakturaData produkt in dgFProdukter.Items)
            {
                totalPrice += Convert.ToSingle(produkt.Price.Replace('.', ','), new CultureInfo("da-DK")) * Convert.ToSingle(produkt.Number.Replace('.', ','), new CultureInfo("da-DK"));
            }

            // Example: two lines of 2 × 100,00 and 1 × 50,00 give 250 before VAT, and 250 × 1.25 =
            // 312.5, shown as "312,50 kr.".
            txtFFullPrice.Text = Math.Round(totalPrice*1.25, 2).ToString("0.00", new CultureInfo("da-DK")) + " kr.";
        }

        /// <summary>
        /// Clears the shared car id before leaving, so the next invoice does not start with this
        /// car.
        /// </summary>
        private void btnStepBack_Click(object sender, RoutedEventArgs e)
        {
            staticData.carId = 0;
            Switcher.Switch(new Info());
        }


        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // As in btnStepBack_Click, so the next customer's invoice does not start with this car.
            staticData.carId = 0;
            Switcher.Switch(new MainMenu());
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CarPopup.IsOpen = false;
        }

        /// <summary>
        /// Copies the checked radio button's id into staticData.carId, so CreateFaktura uses it.
        /// The shared GroupName keeps at most one button checked.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            CarPopup.IsOpen = false;
            foreach (RadioButton rb in stackRadioButtons.Children)
            {
                if (rb.IsChecked == true)
                {
                    staticData.carId = int.Parse(rb.Name.Split('_')[1]);
                    // "ingen valgt" (rb_0) has no car, so it clears the car as the constructor does.
                    if (staticData.carId > 0)
                    {
                        CarFactory carFactory = new CarFactory();
                        txtCar.Text = carFactory.Get(staticData.carId).fldRegistration;
                    }
                    else
                    {
                        txtCar.Text = "";
                    }
                }
            }
        }

        private void btnSelectCar_Click(object sender, RoutedEventArgs e)
        {
            CarPopup.IsOpen = true;
        }

        /// <summary>
        /// The invoice row is inserted first with price "0" to get its id. The HTML is then built
        /// and the PDF written and copied. Finally the row is updated with the total including VAT.
        /// The return value is always an empty string.
        /// </summary>
        public string CreateFaktura()
        {
            byte[] pwd = System.Text.Encoding.UTF8.GetBytes("");
            // These two byte arrays become the PDF's user and owner passwords in SetEncryption
            // below.
            byte[] masterPwd = System.Text.Encoding.UTF8.GetBytes("PDF_OWNER_PASSWORD");
            string fakturaNr = txtFakturaNr.Text;

            FakturaFactory fakturaFactory = new FakturaFactory();
            tblFaktura newFaktura = new tblFaktura();

            newFaktura.fldDate = Convert.ToDateTime(txtDate.Text);
            newFaktura.tblCustomerId = staticData.customerId;
            newFaktura.fldPayment = Convert.ToInt32(ComboPayment.SelectedValue);
            newFaktura.fldPrice = "0";
            newFaktura.fldName = txtName.Text;
            newFaktura.fldRegistrationNumber = "";
            newFaktura.fldPhone = "";
            newFaktura.fldFakturaNr = fakturaFactory.GetNewFakturaId();
            newFaktura.fldCarBrand = "";

            // The number used on the PDF and in the file name is the stored one, zero-padded. For
            // example, 42 becomes "A 00042".
            fakturaNr = "A " + string.Format("{0:00000}", newFaktura.fldFakturaNr);

            // DateTime.Now.ToString() can contain ':' and '/', which cannot appear in Windows file
            // names. Both are replaced with '_', giving a name like "A00042_<date>_<time>.pdf".
            string fakturaNavn = fakturaNr.Replace(" ", "") +"_" + DateTime.Now.ToString();
            fakturaNavn = fakturaNavn.Replace(':', '_').Replace("/", "_") + ".pdf";

            // This is a path relative to the invoice folder: year, two-digit month, then the file
            // name (month 3 becomes "03"). The directory chain made below uses the same layout.
            newFaktura.fldFaktura = DateTime.Now.Year + "\\" + string.Format("{0:00}",DateTime.Now.Month) + "\\" + fakturaNavn;


            // The id returned by Insert is kept on newFaktura, so the Update at the end changes
            // this same row rather than adding a new one.
            newFaktura.fldId = fakturaFactory.Insert(newFaktura);

            StringBuilder sbHTML = new StringBuilder();


            Repo<tblCustomer> repoCustomer = new Repo<tblCustomer>();
            Repo<tblCar> repoCar = new Repo<tblCar>();

            tblCustomer kunde = repoCustomer.Get(staticData.customerId);
            // With no car chosen, bil stays an empty tblCar. Its fields are only read inside the
            // carId > 0 branches.
            tblCar bil = new tblCar();
            if (staticData.carId > 0)
            {
                bil = repoCar.Get(staticData.carId);
                newFaktura.fldCarBrand = bil.fldCarModel;
                newFaktura.fldRegistrationNumber = bil.fldRegistration;
            }

            // XMLWorker parses this as XHTML, so every tag opened in this builder must also be
            // closed, and text from the customer, car and lines is encoded with HtmlEncode.
            sbHTML.Append("<table align=\"center\" width=\"100%\" cellspacing=\"0\" cellpadding=\"0\">");
            // The outer table has four columns: a 50-wide margin, a customer block, a shop and
            // invoice-number block, and a closing margin. Later rows span all four.
            sbHTML.Append("<tr>");
            sbHTML.Append("<td colspan=\"4\" height=\"30\">&nbsp;</td>");
            sbHTML.Append("</tr>");
            sbHTML.Append("<tr>");
            sbHTML.Append("<td width=\"50\"></td>");
            sbHTML.Append("<td width=\"360\" height=\"200\" valign=\"top\">");
            sbHTML.Append("<table cellspacing=\"0\" cellpadding=\"0\">");
            sbHTML.Append("<tr><td><font size=\"4\" face=\"Calibri\"> " + "Navn: " + WebUtility.HtmlEncode(kunde.fldName) + " </font></td></tr>");
            sbHTML.Append("<tr><td><font size=\"4\" face=\"Calibri\"> " + "Adresse: " + WebUtility.HtmlEncode(kunde.fldAddress) + " </font></td></tr>");
            sbHTML.Append("<tr><td><font size=\"4\" face=\"Calibri\"> " + "Post.nr By: " + WebUtility.HtmlEncode(kunde.fldPostalCity) + " </font></td></tr>");
            sbHTML.Append("<tr><td><font size=\"4\" face=\"Calibri\"> " + "Mail: " + WebUtility.HtmlEncode(kunde.fldEmail) + " </font></td></tr>");
            sbHTML.Append("<tr><td><font size=\"4\" face=\"Calibri\"> " + "Tlf: " + WebUtility.HtmlEncode(kunde.fldPhone) + " </font></td></tr>");
            sbHTML.Append("</table>");
            sbHTML.Append("</td>");
            sbHTML.Append("<td valign=\"top\">");
            sbHTML.Append("<table width=\"100%\" cellspacing=\"0\" cellpadding=\"0\">");
            sbHTML.Append("<tr><td align=\"right\"><font size=\"5\" color=\"#4B4B4B\" face=\"Calibri\"><b> Eksempel Værksted </b></font></td></tr>");
            sbHTML.Append("<tr><td align=\"right\"><font size=\"4\" face=\"Calibri\"> " + "1234 Eksempelby" + " </font></td></tr>");
            sbHTML.Append("<tr><td align=\"right\"><font size=\"4\" face=\"Calibri\"> " + "Eksempelvej 1" + " </font></td></tr>");
            sbHTML.Append("<tr><td align=\"right\"><font size=\"4\" face=\"Calibri\"> " + "12345678" + " </font></td></tr>");
            sbHTML.Append("<tr><td align=\"right\"><font size=\"4\" face=\"Calibri\"><u> " + "faktura@vaerksted.example" + " </u></font></td></tr>");
            sbHTML.Append("<tr><td align=\"right\"><font size=\"4\" face=\"Calibri\"> " + "www.vaerksted.example" + " </font></td></tr>");
            sbHTML.Append("<tr><td height=\"20\"></td></tr>");
            sbHTML.Append("</table>");
            sbHTML.Append("<table width=\"100%\" cellspacing=\"0\" cellpadding=\"0\">");
            sbHTML.Append("<tr>");
            sbHTML.Append("<td align=\"right\"><font size=\"4\" color=\"#4B4B4B\" face=\"Calibri\"> Faktura.nr:</font> <font size=\"4\" face=\"Calibri\"> " + fakturaNr + "</font></td>");
            sbHTML.Append("</tr>");
            sbHTML.Append("<tr>");
            // Switching the thread to da-DK makes the date below and every later ToString("0.00")
            // in this method use Danish formats, with comma decimals. The setting stays on this
            // thread after the method returns.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("da-DK");
            sbHTML.Append("<td align=\"right\"><font size=\"4\" color=\"#4B4B4B\" face=\"Calibri\"> Dato:</font> <font size=\"4\" face=\"Calibri\"> " + newFaktura.fldDate.ToShortDateString() + " </font></td>");
            sbHTML.Append("</tr>");
            sbHTML.Append("<tr>");
            sbHTML.Append("<td align=\"right\"><font size=\"4\" color=\"#4B4B4B\" face=\"Calibri\"> CVR.Nr:</font> <font size=\"4\" face=\"Calibri\">00000000</font></td>");
            sbHTML.Append("</tr>");
            sbHTML.Append("</table>");
            sbHTML.Append("</td>");
            sbHTML.Append("<td width=\"50\"></td>");
            sbHTML.Append("</tr>");
            sbHTML.Append("<tr>");
            sbHTML.Append("<td colspan=\"4\" valign=\"top\">");
            // The car table has five columns: margin, model, registration, payment term and
            // margin.
            sbHTML.Append("<table align=\"center\" width=\"595\" cellspacing=\"0\">");
            sbHTML.Append("<tr style=\"background-color:#C3C3C3;\">");
            sbHTML.Append("<td width=\"26\"></td>");
            sbHTML.Append("<td width=\"150\" align=\"center\" height=\"30\" valign=\"bottom\"><font size=\"5\" color=\"#4B4B4B\" face=\"Calibri\"><b> Bil </b></font></td>");
            sbHTML.Append("<td width=\"215\" align=\"center\" valign=\"bottom\"><font size=\"5\" color=\"#4B4B4B\" face=\"Calibri\"><b> Reg.Nr </b></font></td>");
            sbHTML.Append("<td width=\"150\" align=\"center\" valign=\"bottom\"><font size=\"5\" color=\"#4B4B4B\" face=\"Calibri\"><b> Betalingsdato </b></font></td>");
            sbHTML.Append("<td width=\"25\"></td>");
            sbHTML.Append("</tr>");
            sbHTML.Append("<tr style=\"background-color:#C3C3C3;\">");
            sbHTML.Append("<td width=\"26\"></td>");
            // Without a car, two blank cells are still written so the row keeps the header's
            // column count.
            if (staticData.carId > 0)
            {
                sbHTML.Append("<td align=\"center\"><font size=\"4\" face=\"Calibri\"> " + WebUtility.HtmlEncode(bil.fldCarModel) + " </font></td>");
                sbHTML.Append("<td align=\"center\"><font size=\"4\" face=\"Calibri\"> " + WebUtility.HtmlEncode(bil.fldRegistration) + " </font></td>");
            }
            else
            {
                sbHTML.Append("<td align=\"center\"><font size=\"4\" face=\"Calibri\">  </font></td>");
                sbHTML.Append("<td align=\"center\"><font size=\"4\" face=\"Calibri\">  </font></td>");
            }
            sbHTML.Append("<td align=\"center\"><font size=\"4\" face=\"Calibri\"> " + "8 Dage" + " </font></td>");
            sbHTML.Append("<td width=\"25\"></td>");
            sbHTML.Append("</tr>");
            sbHTML.Append("<tr>");
            sbHTML.Append("<td height=\"17\" colspan=\"5\"></td>");
            sbHTML.Append("</tr>");
            sbHTML.Append("</table>");
            // The product table has six columns: margin, description, count, unit price, line
            // total and margin.
            sbHTML.Append("<table align=\"center\" width=\"595\" cellspacing=\"0\" cellpadding=\"2\">");
            sbHTML.Append("<tr style=\"background-color:#C3C3C3;\">");
            sbHTML.Append("<td width=\"46\" height=\"50\"></td>");
            sbHTML.Append("<td><font size=\"5\" color=\"#4B4B4B\" face=\"Calibri\"><b> Beskrivelse </b></font></td>");
            sbHTML.Append("<td align=\"center\" width=\"30\"><font size=\"5\" color=\"#4B4B4B\" face=\"Calibri\"><b> Antal </b></font></td>");
            sbHTML.Append("<td align=\"right\" width=\"80\"><font size=\"5\" color=\"#4B4B4B\" face=\"Calibri\"><b> Stk.Pris </b></font></td>");
            sbHTML.Append("<td align=\"right\" width=\"100\"><font size=\"5\" color=\"#4B4B4B\" face=\"Calibri\"><b> Total </b></font></td>");
            sbHTML.Append("<td width=\"46\"></td>");
            sbHTML.Append("</tr>");
            float totalPrice = 0;
            int itemCount = 0;
            // This first pass writes every line except work wages ("arbejdsløn", matched after
            // ToLower and Trim). Those lines are kept for a second pass, so they always print
            // below the other products.
            foreach (FakturaData produkt in dgFProdukter.Items)
            {
                if (produkt.Produkt.ToLower().Trim() != "arbejdsløn")
                {
                    // Odd-numbered rows get the grey background, so the stripes alternate starting
                    // from an unshaded row.
                    if (itemCount % 2 > 0)
                    {
                        sbHTML.Append("<tr style=\"background-color:#C3C3C3;\">");
                    }
                    else
                    {
                        sbHTML.Append("<tr>");
                    }
                    sbHTML.Append("<td></td>");
                    sbHTML.Append("<td><font size=\"4\" face=\"Calibri\"> " + WebUtility.HtmlEncode(produkt.Produkt) + " </font></td>");
                    sbHTML.Append("<td align=\"center\"><font size=\"4\" face=\"Calibri\"> " + produkt.Number + " </font></td>");
                    sbHTML.Append("<td align=\"right\"><font size=\"4\" face=\"Calibri\"> " + produkt.Price + " kr.  </font></td>");
                    // The line total is parsed back from the stored strings, as in
                    // CalculatePriceWithTax, and formatted with the current culture, which is now
                    // da-DK.
                    sbHTML.Append("<td align=\"right\"><font size=\"4\" face=\"Calibri\">" + (Convert.ToSingle(produkt.Price.Replace('.', ','), new CultureInfo("da-DK")) * Convert.ToSingle(produkt.Number.Replace('.', ','), new CultureInfo("da-DK"))).ToString("0.00") + " kr.</font></td>");
                    sbHTML.Append("<td></td>");
                    sbHTML.Append("</tr>");
                    itemCount++;
                    totalPrice += Convert.ToSingle(produkt.Price.Replace('.', ','), new CultureInfo("da-DK")) * Convert.ToSingle(produkt.Number.Replace('.', ','),new CultureInfo("da-DK"));
                }
            }

            // Pads the table with blank rows until there are 10 rows, so short invoices keep a
            // fixed height. With 10 or more product lines the loop does not run.
            for (int i = itemCount; i < 10; i++)
            {
                // itemCount rises on each pass, so the padding rows keep alternating their
                // shading.
                if (itemCount % 2 > 0)
                {
                    sbHTML.Append("<tr style=\"background-color:#C3C3C3;\">");
                }
                else
                {
                    sbHTML.Append("<tr>");
                }
                sbHTML.Append("<td></td>");
                sbHTML.Append("<td><font size=\"4\" face=\"Calibri\"> &nbsp; </font></td>");
                sbHTML.Append("<td align=\"center\"><font size=\"4\" face=\"Calibri\"> &nbsp; </font></td>");
                sbHTML.Append("<td align=\"right\"><font size=\"4\" face=\"Calibri\"> &nbsp;  </font></td>");
                sbHTML.Append("<td align=\"right\"><font size=\"4\" face=\"Calibri\">&nbsp;</font></td>");
                sbHTML.Append("<td></td>");
                sbHTML.Append("</tr>");
                itemCount++;
            }

            // Second pass, for the work-wage lines only. After the padding itemCount is at least
            // 10.
            foreach (FakturaData produkt in dgFProdukter.Items)
            {
                if (produkt.Produkt.ToLower().Trim() == "arbejdsløn")
                {
                    
                    // When itemCount is even, a blank unshaded row is written first and then a
                    // grey row is opened, so a wage row always ends up grey. For example, with
                    // itemCount 10 you get a blank row and then a grey wage row.
                    if (itemCount % 2 > 0)
                    {
                        sbHTML.Append("<tr style=\"background-color:#C3C3C3;\">");
                    }
                    else
                    {
                        sbHTML.Append("<tr>");

                        sbHTML.Append("<td></td>");
                        sbHTML.Append("<td><font size=\"4\" face=\"Calibri\"> &nbsp; </font></td>");
                        sbHTML.Append("<td align=\"center\"><font size=\"4\" face=\"Calibri\"> &nbsp; </font></td>");
                        sbHTML.Append("<td align=\"right\"><font size=\"4\" face=\"Calibri\"> &nbsp;  </font></td>");
                        sbHTML.Append("<td align=\"right\"><font size=\"4\" face=\"Calibri\">&nbsp;</font></td>");
                        sbHTML.Append("<td></td>");
                        sbHTML.Append("</tr>");

                        sbHTML.Append("<tr style=\"background-color:#C3C3C3;\">");
                    }
                    sbHTML.Append("<td></td>");
                    // The label is always written as "Arbejdsløn", whatever case the user typed.
                    sbHTML.Append("<td><font size=\"4\" face=\"Calibri\"> Arbejdsløn </font></td>");
                    sbHTML.Append("<td align=\"center\"><font size=\"4\" face=\"Calibri\"> " + produkt.Number + " </font></td>");
                    sbHTML.Append("<td align=\"right\"><font size=\"4\" face=\"Calibri\"> " + produkt.Price + " kr. </font></td>");
                    sbHTML.Append("<td align=\"right\"><font size=\"4\" face=\"Calibri\">  " + (Convert.ToSingle(produkt.Price.Replace('.', ','), new CultureInfo("da-DK")) * Convert.ToSingle(produkt.Number.Replace('.', ','), new CultureInfo("da-DK"))).ToString("0.00") + " kr. </font></td>");
                    sbHTML.Append("<td></td>");
                    sbHTML.Append("</tr>");
                    itemCount++;
                    totalPrice += Convert.ToSingle(produkt.Price.Replace('.', ','), new CultureInfo("da-DK")) * Convert.ToSingle(produkt.Number.Replace('.', ','), new CultureInfo("da-DK"));
                }
            }


            sbHTML.Append("<tr>");
            sbHTML.Append("<td width=\"46\"></td>");
            sbHTML.Append("<td colspan=\"4\">");
            sbHTML.Append("<table width=\"100%\" align=\"right\" cellspacing=\"0\" cellpadding=\"2\">");
            sbHTML.Append("<tr>");
            sbHTML.Append("<td Colspan=\"4\" Height=\"5\"></td>");
            sbHTML.Append("</tr>");
            sbHTML.Append("<tr>");
            sbHTML.Append("<td>&nbsp;</td>");
            sbHTML.Append("<td width=\"40\"></td>");
            sbHTML.Append("<td width=\"58\"><font size=\"4\" face=\"Calibri\"> Subtotal </font></td>");
            // The subtotal is the sum of all lines, wages included, before VAT. For example, 200
            // gives "200,00 kr.".
            sbHTML.Append("<td width=\"96\" align=\"right\"><font size=\"4\" face=\"Calibri\"> " + totalPrice.ToString("0.00") + " kr.</font></td>");
            sbHTML.Append("</tr>");
            sbHTML.Append("<tr>");
            sbHTML.Append("<td></td>");
            sbHTML.Append("<td align=\"center\"><font size=\"4\" face=\"Calibri\"> moms </font></td>");
            sbHTML.Append("<td><font size=\"4\" face=\"Calibri\"> 25 %</font></td>");
            // VAT is a fixed 25 % of the subtotal, so 200 gives "50,00 kr.", and the total line
            // below shows 200 × 1.25 = "250,00 kr.".
            sbHTML.Append("<td align=\"right\"><font size=\"4\" face=\"Calibri\"> " + (totalPrice * 0.25).ToString("0.00") + " kr.</font></td>");
            sbHTML.Append("</tr>");
            sbHTML.Append("<tr>");
            sbHTML.Append("<td></td>");
            sbHTML.Append("<td></td>");
            sbHTML.Append("<td><font size=\"4\" face=\"Calibri\"> Total </font></td>");
            sbHTML.Append("<td align=\"right\" style=\"background-color:#C3C3C3;\"><font size=\"4\" face=\"Calibri\"> " + (totalPrice * 1.25).ToString("0.00") + " kr.</font></td>");
            sbHTML.Append("</tr>");
            sbHTML.Append("</table>");
            sbHTML.Append("</td>");
            sbHTML.Append("<td width=\"46\"></td>");
            sbHTML.Append("</tr>");
            sbHTML.Append("<tr>");
            sbHTML.Append("<td Height=\"40\" align=\"center\" colspan=\"6\"><font size=\"4\" face=\"Calibri\"> " + "Indbetaling kan ske til Arbejdernes Landsbank Reg.nr 0000.Konto.nr. 0000000000" + " </font></td>");
            sbHTML.Append("</tr>");
            sbHTML.Append("<tr>");
            sbHTML.Append("<td align=\"center\" colspan=\"6\"><font size=\"5\" color=\"#4B4B4B\" face=\"Calibri\"><b> Tak og på Gensyn </b></font></td>");
            sbHTML.Append("</tr>");
            sbHTML.Append("</table>");
            sbHTML.Append("</td>");
            sbHTML.Append("</tr>");
            sbHTML.Append("</table>");

            //document to pdf
            iTextSharp.text.Document doc = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4);
            
            // Builds the folders GetDropBoxPath()\E&P\Faktura\<year>\<MM> one level at a time.
            // This is the same year and month layout stored in fldFaktura.
            if (!Directory.Exists(GetDropBoxPath() + "\\E&P"))
            {
                Directory.CreateDirectory(GetDropBoxPath() + "\\E&P");
            }
            if (!Directory.Exists(GetDropBoxPath() + "\\E&P\\Faktura"))
            {
                Directory.CreateDirectory(GetDropBoxPath() + "\\E&P\\Faktura");
            }
            if (!Directory.Exists(GetDropBoxPath() + "\\E&P\\Faktura\\" + DateTime.Now.Year.ToString()))
            {
                Directory.CreateDirectory(GetDropBoxPath() + "\\E&P\\Faktura\\" + DateTime.Now.Year.ToString());
            }
            if (!Directory.Exists(GetDropBoxPath() + "\\E&P\\Faktura\\" + DateTime.Now.Year + "\\" + string.Format("{0:00}", DateTime.Now.Month)))
            {
                Directory.CreateDirectory(GetDropBoxPath() + "\\E&P\\Faktura\\" + DateTime.Now.Year +"\\"+ string.Format("{0:00}", DateTime.Now.Month));
            }



            // This is the final place of the PDF: the invoice folder joined with the relative path
            // from fldFaktura.
            string dropdokument = GetDropBoxPath() + "\\E&P\\Faktura\\" + newFaktura.fldFaktura;

            // The PDF is first written to the temp folder. Print and email later read it from
            // there through pdfPrint.
            FileStream fs = new FileStream(System.IO.Path.GetTempPath() + fakturaNavn, FileMode.Create);
            PdfWriter pdfWriter = PdfWriter.GetInstance(doc, fs);
            // Sets up encryption before doc.Open, with 128-bit standard encryption and only
            // printing allowed.
            pdfWriter.SetEncryption(pwd, masterPwd, PdfWriter.ALLOW_PRINTING, PdfWriter.STANDARD_ENCRYPTION_128);
            doc.Open();
            // The logo is added before the HTML is parsed, so it sits above the invoice content.
            // It must exist at Grafik\logo.png under the program's base folder.
            iTextSharp.text.Image logo = iTextSharp.text.Image.GetInstance(AppDomain.CurrentDomain.BaseDirectory + "\\Grafik\\logo.png");
            logo.Alignment = iTextSharp.text.Image.TEXTWRAP;
            logo.Alignment = iTextSharp.text.Element.ALIGN_CENTER;
            doc.Add(logo);

            XMLWorkerHelper helper = XMLWorkerHelper.GetInstance();
            TextReader reader = new StringReader(sbHTML.ToString());
            // Parses the built HTML into the same document and writer. doc.Close then finishes the
            // PDF file so it can be copied.
            helper.ParseXHtml(pdfWriter, doc, reader);
            doc.Close();

            // File.Copy without the overwrite flag throws if a file with that name already exists.
            // The seconds in fakturaNavn make two saves a second apart get different names.
            File.Copy(System.IO.Path.GetTempPath() + "/" + fakturaNavn, dropdokument);

            // The total with VAT is stored as text through decimal. Because the thread culture is
            // now da-DK, 250 is stored as "250,00".
            newFaktura.fldPrice = ((decimal)(totalPrice * 1.25)).ToString("0.00");
            newFaktura.tblCustomerId = staticData.customerId;
            newFaktura.fldPayment = Convert.ToInt32(ComboPayment.SelectedValue);

            fakturaFactory.Update(newFaktura);

            // Remembers the file name for btnChoose_Click and SendEmail. The popup is filled with
            // the customer's email so the invoice can be mailed at once.
            pdfPrint = fakturaNavn;

            PopupChoose.IsOpen = true;
            txtChooseMail.Text = kunde.fldEmail;
            return "";
        }

        /// <summary>
        /// Returns the root folder for saved invoices. It is called once per check in
        /// CreateFaktura, so the settings file is read again on every call.
        /// </summary>
        private string GetDropBoxPath()
        {
            string roamingAppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // host.db is looked for under roaming AppData first, then local AppData. The method
            // returns the Documents folder when neither exists.
            string dropboxDataFile = System.IO.Path.Combine(roamingAppData, @"Dropbox\host.db");

            if (!File.Exists(dropboxDataFile))
            {
                dropboxDataFile = System.IO.Path.Combine(localAppData, @"Dropbox\host.db");
            }

            if (!File.Exists(dropboxDataFile))
                return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            // The second line of host.db is read as Base64 text and decoded as UTF-8 to get the
            // folder path. A file with fewer than two lines makes the index throw.
            string[] allLinesOfDropboxSettingFile = File.ReadAllLines(dropboxDataFile);

            byte[] dropboxPathByteArray = Convert.FromBase64String(allLinesOfDropboxSettingFile[1]);
            return System.Text.Encoding.UTF8.GetString(dropboxPathByteArray);
        }

        /// <summary>
        /// Saves only when the grid has at least one line. The car id is cleared afterwards so the
        /// next invoice starts with no car.
        /// </summary>
        private void btnGem_Click(object sender, RoutedEventArgs e)
        {
            if (dgFProdukter.HasItems)
            {
                CreateFaktura();
                staticData.carId = 0;
            }
        }

        /// <summary>
        /// Each row's delete button has that row's FakturaData as its DataContext. Selecting it
        /// gives the index to remove, and the total is then recomputed.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            dgFProdukter.SelectedItem = (sender as Button).DataContext;
            dgFProdukter.Items.RemoveAt(dgFProdukter.SelectedIndex);
            CalculatePriceWithTax();
        }

        /// <summary>
        /// Closes the print and mail popup without printing or mailing. The PDF and the database
        /// row are already saved.
        /// </summary>
        private void btnChooseCancel_Click(object sender, RoutedEventArgs e)
        {
            PopupChoose.IsOpen = false;
            Switcher.Switch(new Info());
        }

        /// <summary>
        /// Printing and emailing are independent: either, both or neither may happen. The popup
        /// closes and the view switches to Info in every case.
        /// </summary>
        private void btnChoose_Click(object sender, RoutedEventArgs e)
        {
            if (cbChoose.IsChecked == true)
            {
                Spire.PdfViewer.Wpf.PdfViewer viewer = new Spire.PdfViewer.Wpf.PdfViewer();
                // Loads the temp file written by CreateFaktura, named by pdfPrint. Printing starts
                // only if the user confirms the print dialog.
                viewer.LoadFromFile(System.IO.Path.GetTempPath().Replace('\\', '/') + pdfPrint);

                System.Windows.Controls.PrintDialog dialog = new System.Windows.Controls.PrintDialog();
                if (dialog.ShowDialog() == true)
                {
                    viewer.PrintDialog = dialog;
                    dialog.PrintDocument(viewer.PrintDocument.DocumentPaginator, "Print Document");
                }
            }

            if(txtChooseMail.Text != "")
            {
                try
                {
                    // Building a MailAddress checks the text first. An empty address throws
                    // ArgumentException and a badly formed one throws FormatException, and both
                    // are caught below, so SendEmail is reached only with a parsed address.
                    MailAddress m = new MailAddress(txtChooseMail.Text);

                    SendEmail(txtChooseMail.Text);
                }
                catch (ArgumentException)
                {
                    lblChooseError.Content = "Ikke gyldig email";
                }
                catch (FormatException)
                {
                    lblChooseError.Content = "Ikke gyldig email";
                }
                catch (SmtpException)
                {
                    // The popup closes below, so a failed send is told in a message box.
                    MessageBox.Show("Mailen kunne ikke sendes.");
                }
            }
            
            PopupChoose.IsOpen = false;
            Switcher.Switch(new Info());
        }

        /// <summary>
        /// Sends the saved PDF as an attachment over SMTP on port 587 with SSL. Exceptions from
        /// Send reach the caller's SmtpException handler, because the finally block only releases
        /// resources.
        /// </summary>
        private void SendEmail(string email)
        {
                MailAddress fromAdresse = new MailAddress("faktura@vaerksted.example", "Eksempel Værksted");
                MailAddress toAdresse = new MailAddress(email);

                string emne = "Faktura";
                string body = "Din faktura fra Eksempel Værksted er vedhæftet denne mail. <br/><br/> Mvh Eksempel Værksted";

                SmtpClient client = new SmtpClient();
                client.Host = "smtp.gmail.com";
                client.Port = 587;
                client.EnableSsl = true;
                client.DeliveryMethod = SmtpDeliveryMethod.Network;
                client.UseDefaultCredentials = false;
                // The password is kept in the program's settings (SmtpPassword in LanbeRel.exe.config).
                client.Credentials = new NetworkCredential("faktura@vaerksted.example", ConfigurationManager.AppSettings["SmtpPassword"]);

                MailMessage message = new MailMessage(fromAdresse, toAdresse);

                // Opens the same temp PDF that was printed, through pdfPrint. The attachment is
                // named with that file name.
                FileStream reader = new FileStream(System.IO.Path.GetTempPath().Replace('\\', '/') + pdfPrint, FileMode.Open);

                message.Attachments.Add(new System.Net.Mail.Attachment(reader, pdfPrint));
                message.Subject = emne;
                message.Body = body;
                message.IsBodyHtml = true;
                message.BodyEncoding = Encoding.GetEncoding("utf-8");
                try
                {
                    client.Send(message);
                }
                finally
                {
                    // The stream has to stay open until Send has read the attachment, so it is
                    // closed only here, with the message and the client, also when Send throws.
                    reader.Close();
                    message.Dispose();
                    client.Dispose();
                }
                // Reached only after a successful send. It clears the error label and the address
                // box.
                lblChooseError.Content = "";
                txtChooseMail.Text = "";
        }
    }
}
