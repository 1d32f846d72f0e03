/*
 * Shows the local copy of a page or desktop-file artifact in a DocumentPreviewControl, or shows a
 * text message in its place. ProcessArtifact, which the base class calls on selection and on
 * update, picks one of three states. It shows an error message when the download reported a
 * network or HTTP failure, a loading message while the File attribute is still empty, and
 * otherwise the document itself. Every message goes both to the status text and to the control.
 */
using System;
using System.Windows;

using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.FrontendPlugin;
namespace Evderen.PExplorer.OfficePlugin {
    class DocumentPreviewArtifactView : DocumentViewArtifactViewBase {

        #region DocumentPreviewArtifactView

        public override FrameworkElement ViewControl {get { return documentPreview; }}

        protected override void InitDisplay() {
            base.InitDisplay();
            myDisplay.DisplayName = "Document Preview";
            // Icons for the normal, highlight and pressed button states, converted from the shared
            // frontend resources.
            myDisplay.AddIcon("normal", ConvertToByteArray(Evderen.PExplorer.FrontendPlugin.Resources.native_view));
            myDisplay.AddIcon("highlight", ConvertToByteArray(Evderen.PExplorer.FrontendPlugin.Resources.native_view_h));
            myDisplay.AddIcon("pressed", ConvertToByteArray(Evderen.PExplorer.FrontendPlugin.Resources.native_view_t));
        }

        internal override void ProcessArtifact(Artifact artifact) {
            AttributeValue av = artifact[FileAttributeType];
            string file = (string) av.Value;

            // Errors are checked before the file path, so a failed download shows its reason even
            // when a file value is present.
            if (HasWebError(artifact)) {
                SetGeneralErrorMessage(artifact, GetNetErrorValue(artifact));
                return;
            }

            // Get local file and check exists
            if (string.IsNullOrEmpty(file)) {
                // If file is still being downloaded, display loading message
                SetLoadingMessage(artifact);
                return;
            }

            SetMessage("Done");
            // Pages and PDF files are shown from a copy in the control's temp folder, while other
            // desktop files are opened in place.
            bool copy = (artifact.Type.Name == "EVDEREN::P-Navigator::Page" || file.EndsWith(".pdf")); 
            documentPreview.ShowDocument(file, copy);
        }

        #endregion

        #region DocumentPreviewControl Display Messages Methods

        private string _statusMessage = "";

        private void SetMessage(string message) {
            OnStatusTextChanged(message);
            documentPreview.ShowMessage(message);
            _statusMessage = message;
        }

        private void SetLoadingMessage(Artifact a) {
            string msg = "Loading page: " + a.Uri;
            SetMessage(msg);
        }

        private void SetGeneralErrorMessage(Artifact a, string errorMsg)
        {
            string msg = "Cannot load page: " + a.Uri + "\nReason: " + errorMsg;
            SetMessage(msg);
        }

        #endregion

        DocumentPreviewControl documentPreview = new DocumentPreviewControl();

    }
}
