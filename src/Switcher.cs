using System.Windows.Controls;

namespace LanbeRel
{
    /// <summary>
    /// Lets every screen change the screen shown in the main window.
    /// </summary>
    public static class Switcher
    {
        public static MainWindow pageSwitcher;

        public static void Switch(UserControl newPage)
        {
            pageSwitcher.Navigate(newPage);
        }
    }
}
