/*
 * Blocks non-digit input in a text box and, whenever mainGrid resizes, shows the rendered width of
 * sp in txtWidth.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Prinotix.Views
{
    /// <summary>
    /// Interaction logic for ServicesView.xaml
    /// </summary>
    public partial class ServicesView : UserControl
    {
        public ServicesView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Checks each text-input event: "7" contains only digits and goes through, while "a" or
        /// "7a" contains another character and is blocked.
        /// </summary>
        void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            try
            {
                Regex regex = new Regex("[^0-9]+");
                // Setting Handled to true stops the text from reaching the box.
                e.Handled = regex.IsMatch(e.Text);
            }
            catch (Exception)
            {
            }

        }

        private void mainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            txtWidth.Text = sp.ActualWidth.ToString();
        }
    }
}
