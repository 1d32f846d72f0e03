/*
 * Hosts a shell preview handler inside a WPF control and switches between it and a text block.
 * ShowDocument maps each source path to the path actually previewed, which is either the file
 * itself or a randomly named copy in a temp folder. It remembers that mapping per instance, so a
 * file is copied at most once per control. The temp folder name is derived from the current date
 * and is shared by all instances, and a static flag lets only the first instance in the process
 * delete an existing folder.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using C4F.DevKit.PreviewHandler.PreviewHandlerHost;
using System.IO;
using System.Windows.Forms.Integration;
using Evderen.PExplorer.Core.Util;

namespace Evderen.PExplorer.OfficePlugin
{
    /// <summary>
    /// Interaction logic for DocumentPrevewControl.xaml
    /// </summary>
    partial class DocumentPreviewControl : UserControl
    {
        #region TempFolder management methods

        private string TempFolder { // well, more like static
            get { return _tempFolder; }
        }

        /// <summary>
        /// The trailing separator lets ShowDocument append a file name by plain string
        /// concatenation.
        /// </summary>
        void InitTempFolder() {
            // Common naming (for multiple instances)
            _tempFolder = Path.Combine(Path.GetTempPath(), "P-Navigator" + DateTime.Now.ToString("yyyy-MM-dd")) + Path.DirectorySeparatorChar;

            // Clear if it exists, once: later instances share the copies in it
            if (!_tempFolderCleared && Directory.Exists(TempFolder)) {
                ClearTempFolder();
            }
            // Set even when no folder existed, so a folder created by this instance is not deleted
            // by the next instance.
            _tempFolderCleared = true;

            // Create / recreate and remove files
            if (!Directory.Exists(TempFolder)) {
                Directory.CreateDirectory(TempFolder);
            }
        }

        void ClearTempFolder() {
            if (Directory.Exists(TempFolder)) {
                try {
                    // Recursive delete. If it fails, for example because a file is still open, the
                    // error is logged and the existing folder is kept and reused.
                    Directory.Delete(TempFolder, true);
                }
                catch(Exception e) {
                    Core.Util.Logging.Error(e, "Document preview control failed to clear temp folder");
                }
            }
        }
        #endregion

        private PreviewHandlerHostControl _previewHost = new PreviewHandlerHostControl();
        private System.Collections.Generic.Dictionary<string, string> _docCahce =
            new Dictionary<string, string>();

        private string _tempFolder = "";
        private static bool _tempFolderCleared;

        public DocumentPreviewControl() {
            InitializeComponent();

            windowsFormsHost.Child = _previewHost;

            InitTempFolder();

        }

        public void ShowDocument(string file, bool copy) {
            // Do not use web cache, to continue use virtual folder
            // like #IE4_ORIGPAGE_Url_0x0399f988, rnd names
            if (!_docCahce.ContainsKey(file))
            {
                string tmpFile;

                if (copy)
                {
                    // A random base name avoids clashes in the shared folder, and keeping the
                    // source extension keeps the document type.
                    tmpFile = TempFolder + Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + Path.GetExtension(file);

                    try
                    {
                        File.Copy(file, tmpFile);
                    }
                    catch (IOException e)
                    {
                        // When copying fails the original path is used instead, and that mapping
                        // is cached, so the copy is not tried again for this file.
                        tmpFile = file;
                        Core.Util.Logging.Error(e, "Document preview control failed to copy file " + file);
                    }
                }
                else
                {
                    tmpFile = file;
                }

                _docCahce.Add(file, tmpFile);
            }

            // Every call, whether cached or not, sets the preview path and then hides the message.
            _previewHost.FilePath = _docCahce[file];

            SwitchModeToMessage(false);
        }

        public void ShowMessage(string message) {
            tbInfo.Text = message;
            SwitchModeToMessage(true);
        }

        private void SwitchModeToMessage(bool showMessage) {
            if (showMessage) {
                windowsFormsHost.Visibility = Visibility.Collapsed;
                tbInfo.Visibility = Visibility.Visible;
            } else {
                windowsFormsHost.Visibility = Visibility.Visible;
                tbInfo.Visibility = Visibility.Collapsed;
            }
        }
    }
}
