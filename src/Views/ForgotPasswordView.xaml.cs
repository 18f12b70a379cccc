using System.Windows.Controls;

namespace Prinotix.Views
{
    public partial class ForgotPasswordView : UserControl
    {
        public ForgotPasswordView()
        {
            // InitializeComponent loads the XAML; named controls are null before it runs.
            InitializeComponent();
        }
    }
}
