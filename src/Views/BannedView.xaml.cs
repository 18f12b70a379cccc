using System.Windows.Controls;

namespace Prinotix.Views
{
    public partial class BannedView : UserControl
    {
        public BannedView()
        {
            // InitializeComponent loads the XAML; named controls are null before it runs.
            InitializeComponent();
        }
    }
}
