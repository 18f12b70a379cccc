using System.Windows.Controls;

namespace Prinotix.Views
{
    public partial class CustomersView : UserControl
    {
        public CustomersView()
        {
            // InitializeComponent loads the XAML; named controls are null before it runs.
            InitializeComponent();
        }
    }
}
