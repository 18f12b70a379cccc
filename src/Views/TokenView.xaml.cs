using System.Windows;
using System.Windows.Controls;

namespace Prinotix.Views
{
    /// <summary>
    /// Interaction logic for TokenView.xaml
    /// </summary>
    public partial class TokenView : UserControl
    {
        public TokenView()
        {
            // Loads the markup, which declares no named elements.
            InitializeComponent();
        }
    }
}
