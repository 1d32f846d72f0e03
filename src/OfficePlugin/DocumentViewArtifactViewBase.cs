/*
 * Shared base for artifact views that preview downloaded documents. Both updates and selection
 * changes lead into the abstract ProcessArtifact. Helpers let it read the graph attributes that
 * describe the download: the local file path, the HTTP status and the WebException status.
 * Attribute types are looked up by name in the graph's registry on first use and cached per view.
 * SaveAs and Refresh act on the current artifact only while the view control is visible. Each time
 * this view is activated, the plugin's shared command objects are pointed at it, and that is how
 * those commands reach the view.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;
using Evderen.PExplorer.Core;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.FrontendPlugin;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using MessageBox = System.Windows.MessageBox;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

namespace Evderen.PExplorer.OfficePlugin {
    #region Document Preview related

    /// <summary>
    /// Base artifact view for DocumentView, implements Update method
    /// </summary>
    public abstract class DocumentViewArtifactViewBase : ArtifactViewBase {
        #region abstract methods

        internal abstract void ProcessArtifact(Artifact artifact);

        #endregion

        public override void Update(Artifact item, ElementUpdateArgs args) {
            // Only updates for the artifact this view currently shows are processed; updates for
            // other artifacts are ignored.
            if (item.Equals(artifact)) {
                ProcessArtifact(item);
            }
        }

        protected override void ArtifactSelected(Artifact newSelected, Artifact oldSelected) {
            ProcessArtifact(newSelected);
            base.ArtifactSelected(newSelected, oldSelected);
        }

        private AttributeType _plaintTextAttributeType;

        /// <summary>
        /// Lazy lookup: the registry is consulted only the first time, and the cached type is
        /// returned after that. The three properties below follow the same pattern.
        /// </summary>
        protected AttributeType plaintTextAttributeType {
            get {
                if (_plaintTextAttributeType == null) {
                    _plaintTextAttributeType = Graph.AttributeRegistry.ForName("PlainText");
                }
                return _plaintTextAttributeType;
            }
        }

        private Evderen.PExplorer.Core.Graph.AttributeType _fileAttributeType;

        protected AttributeType FileAttributeType
        {
            get {
                if (_fileAttributeType == null) {
                    _fileAttributeType = Graph.AttributeRegistry.ForName("File");
                }
                return _fileAttributeType;
            }
        }

        private Evderen.PExplorer.Core.Graph.AttributeType _requestStatusAttributeType;

        protected AttributeType RequestStatusAttributeType {
            get {
                if (_requestStatusAttributeType == null) {
                    _requestStatusAttributeType = Graph.AttributeRegistry.ForName("RequestStatus");
                }
                return _requestStatusAttributeType;
            }
        }

        private AttributeType _webExceptionStatusAttributeType;

        protected AttributeType WebExceptionStatusAttributeType {
            get {
                if (_webExceptionStatusAttributeType == null) {
                    _webExceptionStatusAttributeType = Graph.AttributeRegistry.ForName("WebExceptionStatus");
                }
                return _webExceptionStatusAttributeType;
            }
        }

        
        /// <summary>
        /// Check if request response was not OK
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        protected bool HasWebError(Artifact a) {
            // Both statuses are evaluated, and a missing value counts as success, so an artifact
            // with neither attribute set has no error.
            bool webExErr = ExtractWebExceptionStatus(a) != WebExceptionStatus.Success;
            bool htmlResponseErr = ExtractHttpResponseStatus(a) != HttpStatusCode.OK; 
            return webExErr || htmlResponseErr;
        }

        protected WebExceptionStatus ExtractWebExceptionStatus(Artifact a) {
            AttributeValue status = a[WebExceptionStatusAttributeType];

            object objStatus = status.Value;
            WebExceptionStatus res = WebExceptionStatus.Success;
            if (objStatus == null) return res;

            // The stored value is converted to text and parsed into the enum, so either a member
            // name or its number works; any other text makes Enum.Parse throw.
            return (WebExceptionStatus) Enum.Parse(res.GetType(), objStatus.ToString());
        }

        protected HttpStatusCode ExtractHttpResponseStatus(Artifact a) {
            AttributeValue status = a[RequestStatusAttributeType];

            object objStatus = status.Value;
            HttpStatusCode res = HttpStatusCode.OK;
            if (objStatus == null) return res;

            // Same conversion for HttpStatusCode: a stored 404 or "NotFound" both give
            // HttpStatusCode.NotFound.
            return (HttpStatusCode) Enum.Parse(res.GetType(), objStatus.ToString());
        }

        protected string GetNetErrorValue(Artifact a) {
            var requestStatus = ExtractHttpResponseStatus(a);
            // When both statuses report a failure the HTTP status is reported; when neither does,
            // the result is an empty string.
            if (requestStatus != HttpStatusCode.OK) return GetHttpResponseStatusString(requestStatus);

            WebExceptionStatus exceptionStatus = ExtractWebExceptionStatus(a);
            if (exceptionStatus != WebExceptionStatus.Success) return GetWebExceptionStatusString(exceptionStatus);

            return "";
        }

        protected string GetHttpResponseStatusString(HttpStatusCode statusCode) {
            return statusCode.ToString();
        }

        protected string GetWebExceptionStatusString(WebExceptionStatus statusCode) {
            return statusCode.ToString();
        }

        #region SaveAs & Refresh impementation

        internal void SaveAs() {
            // SaveAs and Refresh are reached through the plugin's shared commands, and both return
            // early when this view's control is not visible.
            if (!ViewControl.IsVisible) return;

            // Check if the file is downloaded
            AttributeValue av = Artifact[FileAttributeType];
            string tmpFile = (string) av.Value;

            if (string.IsNullOrEmpty(tmpFile)) {
                // nothing to save
                return;
            }

            // Save current file as 
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // The suggested name comes from the last segment of the artifact's URI, not from the
            // local file.
            string originName = GetOriginFileName(Artifact.Uri);
            saveFileDialog.FileName = Path.GetFileName(originName);

            // Get previous file extension for default filter and extension
            int dotIndex = originName.LastIndexOf('.');
            string ext = dotIndex >= 0 ? originName.Substring(dotIndex) : "";
            if (!string.IsNullOrEmpty(ext)) {
                // Example: the origin name report.pdf gives the filter ".pdf|*.pdf", while a name
                // without a dot gets no filter.
                saveFileDialog.Filter = ext + "|*" + ext;
                saveFileDialog.AddExtension = true;
            }

            // Show save
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                // Actually copy tmpFile to saveFileDialog.FileName
                try {
                    if (File.Exists(saveFileDialog.FileName)) {
                        // An existing target is deleted first because File.Copy without overwrite
                        // fails when the destination exists; a locked or protected target stops
                        // the save with a message.
                        File.Delete(saveFileDialog.FileName);
                    }
                }
                catch (IOException) {
                    MessageBox.Show("Cannot overwrite file " + saveFileDialog.FileName + ", file is locked", "Error saving file", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                catch (UnauthorizedAccessException) {
                    MessageBox.Show("Cannot overwrite file " + saveFileDialog.FileName + ", access denied", "Error saving file", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                try {
                    // Copies the downloaded file and leaves it in place for the preview.
                    File.Copy(tmpFile, saveFileDialog.FileName);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
                    MessageBox.Show("Cannot save file " + saveFileDialog.FileName + ": " + e.Message, "Error saving file", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        internal void Refresh() {
            if (!ViewControl.IsVisible) return;

            // Clearing the File attribute returns the artifact to the state with no local file,
            // which DocumentPreviewArtifactView shows as loading.
            AttributeValue av = new AttributeValue(FileAttributeType, null);
            Artifact[FileAttributeType] = av;

            // Update graph
            Graph.MyCache.Enqueue(Artifact, ElementUpdateKind.Object, 0, true);

            // Update this view
            Update(Artifact, new ElementUpdateArgs(Artifact, ElementUpdateKind.Object));
        }

        protected string GetOriginFileName(string uri) {
            int i = uri.LastIndexOf('/');
            // Example: a/b/report.pdf gives report.pdf, and a URI with no slash is used whole. A
            // name starting with a dot, such as .pdf, becomes document.pdf, and a URI ending in a
            // slash gives an empty name.
            i = i == -1 ? 0 : i + 1;
            string res = uri.Substring(i);
            if (res.IndexOf('.') == 0) {
                res = "document" + res;
            }
            return res;
        }

        #endregion


        /// <summary>
        /// This is hackish
        /// </summary>
        /// <param name="sender"></param>
        public override void Activate(object sender) {
            (MyPlugin as DocumentViewPluginBase).UpdateCommandBinding(this);
            // Rebinding before the base call makes Refresh and Save As act on the view that was
            // just activated.
            base.Activate(sender);
        }
    }
    #endregion
}
