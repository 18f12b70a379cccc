/*
 * Keeps txtWidth showing the current rendered width of sp, refreshed whenever mainGrid changes
 * size.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinotix.Views
{
    /// <summary>
    /// Interaction logic for QuotationView.xaml
    /// </summary>
    public partial class QuotationView : UserControl
    {
        public QuotationView()
        {
            InitializeComponent();
        }

        private void mainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // ActualWidth is the laid-out width, written using the current culture's number
            // format.
            txtWidth.Text = sp.ActualWidth.ToString();
        }
    }
}
