using System.Windows;
using System.Windows.Controls;

namespace Prinotix.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
public SettingsView()
        {
            // Creates the eight named text boxes from the markup; they are null before this runs.
            InitializeComponent();
        }
    }
}
