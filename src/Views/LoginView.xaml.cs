using System.Windows;
using System.Windows.Controls;

namespace Prinotix.Views
{
    public partial class LoginView : UserControl
    {
        public LoginView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A PasswordBox cannot be bound, so its text goes to the hidden box bound to Password.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            txtpassword.Text = (sender as PasswordBox).Password;
        }
    }
}
