using System.Windows;
using Prinotix.ViewModels;

namespace Prinotix
{
    /// <summary>
    /// The shell: the menu, the upload and notice controls, and the page NavigationViewModel
    /// shows.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = new NavigationViewModel();
        }
    }
}
