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
            // Loads an empty grid; no named elements come from the markup.
            InitializeComponent();
        }
    }
}
