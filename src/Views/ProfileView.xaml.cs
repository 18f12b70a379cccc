/*
 * Copies what the user types into each of three password boxes (old, new and repeated password)
 * into its own text box, with one PasswordChanged handler per box, so each text box always holds
 * its box's current password.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinotix.Views
{
    /// <summary>
    /// Interaction logic for ProfileView.xaml
    /// </summary>
    public partial class ProfileView : UserControl
    {
        public ProfileView()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Reads the box that raised the event, so this handler must be attached to a
            // PasswordBox.
            txtoldpassword.Text = (sender as PasswordBox).Password;
        }

        private void PasswordBox_PasswordChanged_1(object sender, RoutedEventArgs e)
        {
            txtnewpassword.Text = (sender as PasswordBox).Password;
        }

        private void PasswordBox_PasswordChanged_2(object sender, RoutedEventArgs e)
        {
            txtrepeatpassword.Text = (sender as PasswordBox).Password;
        }
    }
}
