/*
 * Code-behind for a sales screen that steers keyboard focus, filters numeric input and copies
 * values into helper text boxes. A keyboard listener is created on each load and disposed on
 * unload; Return moves focus to the barcode box and Escape moves it to the search box. Pressing
 * Return inside the barcode box moves its text into txtBar and clears the box, ready for the next
 * scan.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prinotix.Services;
using System.Windows.Threading;
using System.Text.RegularExpressions;

namespace Prinotix.Views
{
    /// <summary>
    /// Interaction logic for SalesView.xaml
    /// </summary>
    public partial class SalesView : UserControl
    {
        KeyboardListener KListener;
        public SalesView()
        {
           
            InitializeComponent();
        }

        
        void KListener_KeyDown(object sender, RawKeyEventArgs args)
        {

            if (args.Key == Key.Return)
            {
                if (!txtBarcode.IsFocused)
                    txtBarcode.Focus();
            }
            else if (args.Key == Key.Escape)
            {
                if (!txtsearch.IsFocused)
                    txtsearch.Focus();
            }
         
        }
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // The pattern matches any character other than a digit or a dot, so typed text
                // like "a" or "-" is rejected by marking it handled, while "1.5" passes; repeated
                // dots are not blocked.
                Regex regex = new Regex("[^0-9.]+");
                e.Handled = regex.IsMatch(e.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        private void mainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            txtWidth.Text = sp.ActualWidth.ToString();
            txtcwidth.Text = spb.ActualWidth.ToString();
        }

        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {// for return button
            if (e.Key != Key.Return)
                return;
            e.Handled = true;
            if (!this.txtBarcode.Focus())
                this.txtBarcode.Focus();
         
        }

        private void txtBarcode_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Return)
            {
                txtBar.Text = txtBarcode.Text;
                txtBarcode.Text = "";
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Writing the current tick count means this box's text changes on every edit to the
            // sender.
            txtCalculateTotal.Text = DateTime.Now.Ticks.ToString();
            TextBox tb = sender as TextBox;
            // An emptied box is reset to "0", which raises this handler once more, now with
            // non-empty text.
            if (string.IsNullOrEmpty(tb.Text))
                tb.Text = "0";
        }
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            txtlostfocus.Text = "lost focus";
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Disposed on unload; every load starts a new listener with the handler attached.
            KListener.Dispose();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            KListener = new KeyboardListener();
            KListener.KeyDown += new RawKeyEventHandler(KListener_KeyDown);
        }
    }
}
