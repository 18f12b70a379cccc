using System.Windows;
using System.Windows.Controls;

namespace Prinotix.Views
{
    /// <summary>
    /// Interaction logic for ProductKeyView.xaml
    /// </summary>
    public partial class ProductKeyView : UserControl
    {
        /// <summary>
        /// Builds the view from its markup, which names no elements.
        /// </summary>
        public ProductKeyView()
        {
            InitializeComponent();
        }
    }
}
