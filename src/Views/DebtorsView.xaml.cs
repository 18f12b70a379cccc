using System.Windows.Controls;

namespace Prinotix.Views
{
    public partial class DebtorsView : UserControl
    {
        public DebtorsView()
        {
            // InitializeComponent loads the XAML; named controls are null before it runs.
            InitializeComponent();
        }
    }
}
