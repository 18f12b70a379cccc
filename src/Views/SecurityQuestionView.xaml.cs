using System.Windows;
using System.Windows.Controls;

namespace Prinotix.Views
{
    /// <summary>
    /// Interaction logic for SecurityQuestionView.xaml
    /// </summary>
    public partial class SecurityQuestionView : UserControl
    {
        public SecurityQuestionView()
        {
            // Loads the markup; this view names no elements.
            InitializeComponent();
        }
    }
}
