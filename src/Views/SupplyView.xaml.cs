using System.Windows;
using System.Windows.Controls;

namespace Prinotix.Views
{
    /// <summary>
    /// Interaction logic for SupplyView.xaml
    /// </summary>
    public partial class SupplyView : UserControl
    {
        public SupplyView()
        {
            InitializeComponent();
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Copies listRecord's laid-out width into txtWidth after each resize of the grid.
            txtWidth.Text = listRecord.ActualWidth.ToString();
        }
    }
}
