using System.Windows.Controls;

namespace Prinotix.Views
{
    public partial class ExpiredView : UserControl
    {
        public ExpiredView()
        {
            // InitializeComponent loads the XAML; named controls are null before it runs.
            InitializeComponent();
        }
    }
}
