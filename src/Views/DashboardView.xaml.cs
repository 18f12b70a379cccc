using System.Windows.Controls;

namespace Prinotix.Views
{
    public partial class DashboardView : UserControl
    {
        public DashboardView()
        {
            // InitializeComponent loads the XAML; named controls are null before it runs.
            InitializeComponent();
        }
    }
}
