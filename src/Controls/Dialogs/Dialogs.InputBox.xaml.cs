/*
 * Shows a modal prompt that collects a text value and a search type. OK starts disabled, and the
 * text-changed handler enables it only while the box holds text, so OK cannot be pressed with an
 * empty value.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace Evderen.PExplorer.Controls.Dialogs
{
    public partial class InputBox : Window
    {
        public InputBox()
        {
            InitializeComponent();
            txbValue.Focus();
            // Stays disabled until the first text change, because the box starts empty.
            btnOK.IsEnabled = false;
        }

        /// <summary>
        /// Return the inputed value for TextBox
        /// </summary>
        public string Value
        {
            get { return txbValue.Text; }
        }

        /// <summary>
        /// Search type
        /// </summary>
        public string SearchType
        {
            get { return cmbSearchType.Text; }
            set { cmbSearchType.Text = value;  }
        }

        /// <summary>
        /// To Close OK
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void txbValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only an empty string counts as missing, so whitespace such as a single space still
            // enables OK.
            if (String.IsNullOrEmpty(this.Value))
            {
                btnOK.IsEnabled = false;
                return;
            }
            btnOK.IsEnabled = true;
        }

        /// <summary>
        /// To close Cancel
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
