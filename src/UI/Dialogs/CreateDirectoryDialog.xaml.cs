/*
 * Dialog that asks for a new folder name and a parent picked from the given folders. It returns
 * DialogResult true only for a non-empty name that no child of that parent already uses, and
 * FolderName and SelectedFolder are then read by the caller. The combo box handlers pair AddOffset
 * on the selected folder when the list opens with RemoveOffset on the folder that becomes
 * selected, which is that same folder again when the list closes without a choice.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Evderen.PExplorer.UI.Dialogs
{
    public partial class CreateDirectoryDialog : Window
    {
        private PFolder openedFolder;

        public string FolderName
        {
            get
            {
                return tbFolderName.Text;
            }
        }

        internal PFolder SelectedFolder
        {
            get
            {
                return cmFolders.SelectedItem as PFolder;
            }
            set
            {
                // Selects by copying the SelectedIndex of the ComboBox that currently holds the
                // folder; a null folder, or one whose Parent is not a ComboBox, is ignored.
                if (value == null || !(value.Parent is ComboBox))
                {
                    return;
                }
                cmFolders.SelectedIndex = (value.Parent as ComboBox).SelectedIndex;
            }
        }

        public CreateDirectoryDialog(IEnumerable<PFolder> folders)
        {
            this.InitializeComponent();
            foreach (PFolder folder in folders)
            {
                cmFolders.Items.Add(folder);
            }

            // With at least one folder given, the first one is preselected, so SelectedFolder is
            // set before Create is pressed.
            if (cmFolders.Items.Count > 0)
            {
                cmFolders.SelectedIndex = 0;
            }
        }

        private bool CheckDuplication()
        {
            // True when no child of the selected parent has the entered name.
            return Collections.PLinq.FirstOrDefault(SelectedFolder.PFolderChildren, x => x.FolderName == FolderName) == null;
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            // Only the empty string is rejected; a name made of spaces passes this check.
            if (FolderName == "")
            {
                MessageBox.Show("Please enter folder name");
                return;
            }

            if (!CheckDuplication())
            {
                MessageBox.Show("Current folder name already exists");
                return;
            }

            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Combo_DropDownOpened(object sender, System.EventArgs e)
        {
            if (sender != null)
            {
                ComboBox cb = sender as ComboBox;
                if (cb.SelectedItem == null)
                {
                    return;
                }

                PFolder val = cb.SelectedItem as PFolder;
                val.AddOffset();
                // Clearing the selection lets choosing the same folder raise SelectionChanged;
                // the folder is selected again when the list closes without a choice.
                openedFolder = val;
                cb.SelectedItem = null;
            }
        }

        private void Combo_DropDownClosed(object sender, System.EventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb.SelectedItem == null)
            {
                cb.SelectedItem = openedFolder;
            }
        }

        private void Combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A newly selected folder gets RemoveOffset; an empty selection outside an open list
            // falls back to the first item.
            if (e.AddedItems.Count > 0 && e.AddedItems[0] != null)
            {
                var selected = e.AddedItems[0] as PFolder;
                selected.RemoveOffset();
            }
            else if (!(sender as ComboBox).IsDropDownOpen)
            {
                ComboBox cb = sender as ComboBox;
                cb.SelectedIndex = 0;
            }
        }
    }
}
