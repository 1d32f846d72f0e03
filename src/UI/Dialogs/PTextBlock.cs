/*
 * Shows an artifact's name as blue text that IsChecked toggles to a highlighted white-on-blue
 * look.
 */
using System.Windows.Controls;
using System.Windows.Media;

using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.UI.Dialogs
{
    class PTextBlock : TextBlock
    {
        private bool _isChecked;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                if (_isChecked)
                    Mark();
                else
                    Unmark();
            }
        }

        /// <summary>
        /// A trailing space is added after the name, so labels placed side by side do not run
        /// together.
        /// </summary>
        public PTextBlock(Artifact tagArt)
        {
            this.Text = tagArt.Name + " ";
            this.Foreground = Brushes.Blue;
        }

        /// <summary>
        /// Mark and Unmark change only the colours; calling them directly leaves IsChecked at its
        /// stored value.
        /// </summary>
        public void Mark()
        {
            this.Foreground = Brushes.White;
            this.Background = Brushes.Blue;
        }

        public void Unmark()
        {
            this.Foreground = Brushes.Blue;
            this.Background = Brushes.Transparent;
        }
    }
}
