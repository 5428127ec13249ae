/*
 * Shows the details of the customer whose id MainMenu stored in staticData.customerId, reading the
 * row once when the control is built. The two buttons hand the window to Switcher, either to a new
 * Faktura screen or back to a freshly built MainMenu.
 */
using Repository;
using System.Windows;
using System.Windows.Controls;

namespace LanbeRel.Menu
{
    /// <summary>
    /// Interaction logic for Info.xaml: the details of the customer chosen in MainMenu.
    /// </summary>
    public partial class Info : UserControl
    {
        public Info()
        {
            InitializeComponent();

            tblCustomer customer = new Repo<tblCustomer>().Get(staticData.customerId);
            txtName.Text = customer.fldName;
            txtAddress.Text = customer.fldAddress;
            txtPostal.Text = customer.fldPostalCity;
            txtPhone.Text = customer.fldPhone;
            txtEmail.Text = customer.fldEmail;
        }

        private void btnNewFaktura_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new Faktura());
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new MainMenu());
        }
    }
}
