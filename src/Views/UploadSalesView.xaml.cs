using System.Windows;
using System.Windows.Controls;

namespace Prinotix.Views
{
    /// <summary>
    /// Interaction logic for UploadSalesView.xaml
    /// </summary>
    public partial class UploadSalesView : UserControl
    {
        public UploadSalesView()
        {
            // Loads the markup; no named elements come from it.
            InitializeComponent();
        }
    }
}
