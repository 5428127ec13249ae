using System.Windows;
using System.Windows.Controls;
using LanbeRel.Menu;

namespace LanbeRel
{
    /// <summary>
    /// The one window of the program. It shows one screen at a time, starting with Login.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Switcher.pageSwitcher = this;
            Switcher.Switch(new Login());
        }

        /// <summary>
        /// Puts the screen in the window in place of the one shown before.
        /// </summary>
        public void Navigate(UserControl nextPage)
        {
            this.Content = nextPage;
        }
    }
}
