/*
 * A WPF login screen. Clicking login or pressing Enter passes the typed user name and password to
 * a UserFactory check, and on success the view switches to the main menu. The exit button shuts
 * the application down.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Repository;
using System.Windows.Media.Animation;

namespace LanbeRel.Menu
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : UserControl, ISwitchable
    {
        public Login()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Empty, so any state passed in when switching to this view is ignored.
        /// </summary>
        public void UtilizeState(object state)
        {
        }

        private void border_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void border_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // If the check returns false, the screen stays as it is.
            if(new UserFactory().Login(txtUserName.Text,txtPassword.Password))
            {
                Switcher.Switch(new MainMenu());
            }

        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void Login_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Pressing Enter runs the same check as clicking login.
                btnLogin_Click(this,new RoutedEventArgs());
            }
        }
    }
}
