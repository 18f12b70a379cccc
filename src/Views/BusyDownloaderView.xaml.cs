using System.Windows.Controls;

namespace Prinotix.Views
{
    public partial class BusyDownloaderView : UserControl
    {
        public BusyDownloaderView()
        {
            // InitializeComponent loads the XAML; named controls are null before it runs.
            InitializeComponent();
        }
    }
}
