/*
 * Collects the URL, description, notes and tags of a bookmark; the four properties read and write
 * the text boxes directly, and OK and Cancel only set DialogResult. PTextBlock items act as tag
 * toggles: clicking an unchecked one appends its text and a space to the tags box, clicking it
 * again removes that text. Mouse enter and leave highlight only unchecked items, so a checked item
 * keeps its marked colours.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Evderen.PExplorer.DeliciousPlugin.Dialogs
{
    public partial class PostBookmarkDialog : Window
    {
        private DeliciousPlugin _deliPlugin = null;

        public PostBookmarkDialog(DeliciousPlugin deliPlugin)
        {
            InitializeComponent();
            _deliPlugin = deliPlugin;
        }

        public string URL
        {
            get
            {
                return tbxURL.Text;
            }
            set
            {
                tbxURL.Text = value;
            }
        }

        public string Description
        {
            get
            {
                return tbxDescription.Text;
            }
            set
            {
                tbxDescription.Text = value;
            }
        }

        public string Notes
        {
            get
            {
                return tbxNotes.Text;
            }
            set
            {
                tbxNotes.Text = value;
            }
        }

        public string Tags
        {
            get
            {
                return tbxTags.Text;
            }
            set
            {
                tbxTags.Text = value;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // For a window shown with ShowDialog, setting DialogResult closes it and ShowDialog
            // returns this value.
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadTags();
        }

        

        private void LoadTags()
        {
            
        }

        /// <summary>
        /// Restores the normal colours only for unchecked items; checked ones stay marked after the
        /// pointer leaves.
        /// </summary>
        private void textB_MouseLeave(object sender, MouseEventArgs e)
        {
            var textBlock = sender as PTextBlock;
            if (textBlock != null)
            {
                if (!textBlock.IsChecked)
                {
                    textBlock.Unmark();
                }
            }
        }

        private void textB_MouseEnter(object sender, MouseEventArgs e)
        {
            var textBlock = sender as PTextBlock;
            if (textBlock != null)
            {
                if (!textBlock.IsChecked)
                {
                    textBlock.Mark();
                }
            }
        }

        private void textB_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var textBlock = sender as PTextBlock;
            if (textBlock != null)
            {
                if (!textBlock.IsChecked)
                {
                    // Example: with tags "web " clicking an item "news" gives "web news ", each
                    // tag ending in one space.
                    this.tbxTags.Text += textBlock.Text + " ";
                    textBlock.IsChecked = true;
                }
                else
                {
                    // Replace removes every occurrence of the text plus its trailing space; "web
                    // news " with "news" becomes "web ". A tag typed at the very end without a
                    // trailing space is not matched.
                    this.tbxTags.Text = this.tbxTags.Text.Replace(textBlock.Text + " ", "");
                    textBlock.IsChecked = false;
                }
            }
        }

        private void tbxTags_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }

    /// <summary>
    /// TextBlock whose IsChecked setter applies Mark or Unmark, so its colours always follow its
    /// checked state.
    /// </summary>
    class PTextBlock : TextBlock
    {
        private bool _isChecked = false;
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                if (_isChecked) this.Mark();
                else this.Unmark();
            }
        }

        /// <summary>
        /// Mark shows white on blue; Unmark is the reverse, blue on white.
        /// </summary>
        public void Mark()
        {
            this.Foreground = Brushes.White;
            this.Background = Brushes.Blue;
        }

        public void Unmark()
        {
            this.Foreground = Brushes.Blue;
            this.Background = Brushes.White;
        }
    }
}
