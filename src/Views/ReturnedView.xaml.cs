using System.Windows;
using System.Windows.Controls;

namespace Prinotix.Views
{
    /// <summary>
    /// Interaction logic for ReturnedView.xaml
    /// </summary>
    public partial class ReturnedView : UserControl
    {
        public ReturnedView()
        {
            // Creates txtNote from the markup; the field is null until this call.
            InitializeComponent();
        }
    }
}
