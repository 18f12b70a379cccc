using System.Windows.Controls;

namespace Prinotix.Views
{
    public partial class OnlineOrderView : UserControl
    {
        public OnlineOrderView()
        {
            // InitializeComponent loads the XAML; named controls are null before it runs.
            InitializeComponent();
        }
    }
}
