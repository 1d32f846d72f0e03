/*
 * Shows a document artifact as plain text inside a PlainView control and reports progress both in
 * that control and in the common status bar. ProcessArtifact picks one of four states: network
 * error, still loading, extracted text, or a no-preview message with IFilter details. The control
 * is created lazily by ViewControl, and the other members write to that same instance, so the
 * control has to exist before the view processes an artifact. Clicked links are resolved against
 * the artifact's outgoing-link children in the tree, and a missing link is added to the graph.
 */
using System;
using Evderen.PExplorer.Collections;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

namespace Evderen.PExplorer.OfficePlugin
{
    /// <summary>
    /// View for plain text documents.
    /// </summary>
    public class PlainTextArtifactView : DocumentViewArtifactViewBase
    {
        #region fields

        /// <summary>
        /// Last message shown, replayed into the shared status bar whenever the control becomes
        /// visible again.
        /// </summary>
        private string _message = "Done";
        private PlainView _plainView;
        private Property _highlight;

        #endregion

        public override System.Windows.FrameworkElement ViewControl
        {
            get
            {
                // The control is built once per view, so the visibility handler is attached
                // exactly once.
                if (_plainView == null)
                {
                    _plainView = CreateControl();
                    _plainView.IsVisibleChanged += _plainView_IsVisibleChanged;
                }
                return _plainView;
            }
        }

        private PlainView CreateControl()
        {
            return new PlainView(this);
        }

        /// <summary>
        /// Attribute / property, which turns on highlighting some selected text.
        /// </summary>
        internal Property Highlight
        {
            get
            {
                // Fetched from the plugin callback the first time it is needed and cached;
                // PlainView subscribes to its ValueChanged while it is being constructed.
                if (_highlight == null)
                {
                    _highlight = MyPlugin.Callback.GetProperty("Highlight", PropertyScope.LocalUser);
                }
                return _highlight;
            }
        }



        void _plainView_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The status bar is shared, so another view may have overwritten it while this one was
            // hidden.
            if (_plainView.IsVisible)
            {
                OnStatusTextChanged(_message);
            }
        }

        /// <summary>
        /// Launches current document in default appication for current extension
        /// </summary>
        public void LaunchDocumentInDefaultApplicaiton()
        {
            // The file attribute holds the local file path; an empty path means nothing has been
            // loaded yet, and the method then does nothing.
            var fileAttribute = Artifact[FileAttributeType];
            var filename = (string)fileAttribute.Value;
            if (!string.IsNullOrEmpty(filename))
            {
                // The file is copied into the user's Personal folder under a name derived from the
                // artifact URI, so the shell picks the application from that name's extension.
                string originFileName = GetOriginFileName(Artifact.Uri);
                originFileName = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), originFileName);
                try
                {
                    if (System.IO.File.Exists(originFileName))
                        System.IO.File.Delete(originFileName);
                    System.IO.File.Copy(filename, originFileName, true);
                }
                catch (System.IO.IOException ex)
                {
                    // A copy failure is only logged, and the launch below is still attempted.
                    Core.Util.Logging.Error(ex, "PlainView plugin failed to copy file " + originFileName);
                }
                try
                {
                    // UseShellExecute makes Windows open the file with whatever program is
                    // registered for its extension.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(originFileName) { UseShellExecute = true });
                }
                catch (System.ComponentModel.Win32Exception ex)
                {
                    if (ex.NativeErrorCode == 1155) // applcation is not associated with the specified file extension.
                    {
                        System.Windows.MessageBox.Show(
                            "Cannot open file " + originFileName + ", no program is associated with this file.",
                            "Error opening file",
                            System.Windows.MessageBoxButton.OK,
                            System.Windows.MessageBoxImage.Hand);
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }
        }

        protected override void InitDisplay()
        {
            base.InitDisplay();
            myDisplay.DisplayName = "Plain Text View";
            myDisplay.AddIcon("normal", ConvertToByteArray(FrontendPlugin.Resources.text_view));
            myDisplay.AddIcon("highlight", ConvertToByteArray(FrontendPlugin.Resources.text_view_h));
            myDisplay.AddIcon("pressed", ConvertToByteArray(FrontendPlugin.Resources.text_view_t));
        }

        internal override void ProcessArtifact(Core.Graph.Artifact artifact)
        {
            var fileAttribute = artifact[FileAttributeType];
            var filename = (string)fileAttribute.Value;

            // Checks run in a fixed order: a web error wins over everything else, and a missing
            // file path means the download is still in progress.
            if (HasWebError(artifact))
            {
                SetGeneralErrorMessage(artifact, GetNetErrorValue(artifact));
                return;
            }

            if (string.IsNullOrEmpty(filename))
            {
                SetLoadingMessage(artifact);
                return;
            }
            
            // Non-empty plain text shows the document. Otherwise the IFilter information is
            // reported so the user can see why extraction produced nothing.
            var plaintextAttribute = artifact[plaintTextAttributeType];
            var plaintext = (string)plaintextAttribute.Value;
            if (!string.IsNullOrEmpty(plaintext))
            {
                // SetMessage hides the text box and disables the toolbar, and SetText then makes
                // both available again, so this order must stay.
                SetMessage("Done");
                _plainView.SetText(plaintext);
            }
            else
            {
                var documentStrategy = DocumentManager.DocumentStrategy.DocumentStrategyFromUri(artifact.Uri);
                var iFilterInfo = documentStrategy.GetIFilterInfo();
                SetMessage("Cannot preview document " + artifact.Uri + "\nIFilter information: " + iFilterInfo);
                // Runs after SetMessage, which disabled the toolbar, so that the user can still
                // open the file externally while search stays off.
                _plainView.EnableOnlyOpenButton();
            }
        }

        private void SetMessage(string message)
        {
            // Updates the status bar, the control's message and the cached message together, so
            // all three stay in step.
            OnStatusTextChanged(message); // displaying in common statusbar
            _plainView.SetMessage(message); // setting own message
            _message = message;
        }

        private void SetLoadingMessage(Core.Graph.Artifact a)
        {
            string message = "Loading page: " + a.Uri;
            SetMessage(message);
        }

        private void SetGeneralErrorMessage(Core.Graph.Artifact a, string errorMsg)
        {
            string message = "Cannot load page: " + a.Uri + "\nReason: " + errorMsg;
            SetMessage(message);
        }

        public void OpenLinkNewTab(string url, bool activateNewTab)
        {
            // A null child means there was no outgoing-link node, and the link is then silently
            // ignored.
            var child = GetOutgoingChild(url);
            if (child != null)
            {
                Core.Util.Logging.Info("[PlainView] - Create new tab for document: " + artifact.Uri);
                MyPlugin.Callback.NewTab(child, activateNewTab);
            }
        }

        public void NavigateLink(string url)
        {
            var child = GetOutgoingChild(url);
            if (child != null)
            {
                Core.Util.Logging.Info("[PlainView] - Navigate to page: " + artifact.Uri);
                OnArtifactChanged(child);
            }
        }

        public void OpenDefaultBrowser(string url)
        {
            var child = GetOutgoingChild(url);
            if (child != null)
            {
                Core.Util.Logging.Info("[PlainView] - Open link in default browser: " + artifact.Uri);
                MyPlugin.Callback.OpenInExternalBrowser(child.MyArtifact);
            }
        }

        /// <summary>
        /// Looks for the first child of type OutgoingLink, then for its child whose URI matches the
        /// URL exactly. For example, a click on an unknown URL under an existing OutgoingLink node
        /// creates a new Page child for it.
        /// </summary>
        private TreeArtifact GetOutgoingChild(string url)
        {
            var outgoing = TreeArtifact.Children.FirstOrDefault(x => x.MyArtifact.Type.Name == "EVDEREN::P-Navigator::OutgoingLink");

            if (outgoing == null)
            {
                Core.Util.Logging.Info("[PlainView] - No outgoing links for document : " + artifact.Uri);
                return null;
            }

            var child = outgoing.Children.FirstOrDefault(x => x.MyArtifact.Uri == url);
            if (child == null)
            {
                Core.Util.Logging.Info("[PlainView] - Outgoing link not found : " + url);
                child = AddLink(outgoing, url);
            }

            return child;
        }

        private TreeArtifact AddLink(TreeArtifact outgoing, string uri)
        {
            // The new page is attached to the graph below the outgoing-link artifact. The refresh
            // makes its new child known before a tree artifact is created for it.
            var link = new Core.Graph.Artifact("EVDEREN::P-Navigator::Page", uri, uri);
            Graph.AddNodeFromHead(link, outgoing.MyArtifact);
            Graph.Refresh(outgoing.MyArtifact, Core.BackendInterfaces.ElementUpdateKind.New | Core.BackendInterfaces.ElementUpdateKind.ChildrenOnly, 0, true); // refreshing outgoing element

            return MyPlugin.Callback.TreeArtifactRegistry.Create(link, outgoing);
        }
    }
}
