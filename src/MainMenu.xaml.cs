/*
 * Lists every customer and lets the user pick one or open the invoice list, moving on through
 * Switcher.
 */
using Repository;
using System.Windows;
using System.Windows.Controls;

namespace LanbeRel.Menu
{
    /// <summary>
    /// Interaction logic for MainMenu.xaml
    /// </summary>
    public partial class MainMenu : UserControl
    {
        public MainMenu()
        {
            InitializeComponent();
            lstCustomers.ItemsSource = new Repo<tblCustomer>().GetAll();
        }

        private void btnChooseCustomer_Click(object sender, RoutedEventArgs e)
        {
            // The as cast gives null when nothing is selected, so the click then does nothing.
            tblCustomer customer = lstCustomers.SelectedItem as tblCustomer;
            if (customer != null)
            {
                // Set before new Info(), because the Info constructor reads this id.
                staticData.customerId = customer.fldId;
                Switcher.Switch(new Info());
            }
        }

        private void btnFakturaList_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new FakturaList());
        }
    }
}
