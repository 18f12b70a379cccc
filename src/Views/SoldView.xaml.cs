/*
 * Shows the rendered width of listRecord in txtWidth, updated each time the grid wired to
 * Grid_SizeChanged changes size.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinotix.Views
{
    /// <summary>
    /// Interaction logic for SoldView.xaml
    /// </summary>
    public partial class SoldView : UserControl
    {
        public SoldView()
        {
            InitializeComponent();
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            txtWidth.Text = listRecord.ActualWidth.ToString();
        }
    }
}
