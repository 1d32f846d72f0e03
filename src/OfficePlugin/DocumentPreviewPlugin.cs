using System.Threading;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

namespace Evderen.PExplorer.OfficePlugin {
    public class DocumentPreviewPlugin : DocumentViewPluginBase
    {
        private const string pluginName = "EVDEREN Document Preview frontend";

        /// <summary>
        /// As PreviewHandlerHost is quite slow to initialize, lets do it in background thread
        /// </summary>
        public DocumentPreviewPlugin() {
            PreloadPreviewTypes();
        }
        /// <summary>
        /// As PreviewHandlerHost is quite slow to initialize, lets do it in background thread
        /// </summary>
        private void PreloadPreviewTypes() {
            // lets load preview types with separate thread

            Thread thread = new Thread(PreloadPreviewTypesReal);
            thread.Name = "TempPreviewThread";
            thread.IsBackground = true;
            thread.Start();
        }
        /// <summary>
        /// As PreviewHandlerHost is quite slow to initialize, lets do it in background thread
        /// </summary>
        private void PreloadPreviewTypesReal() {
            try {
                C4F.DevKit.PreviewHandler.PreviewHandlerHost.PreviewHandlerHostControl.PreloadTypes();
            } catch (System.Exception ex) {
                PExplorer.Core.Util.Logging.Info(ex, "[DocumentPreview] - failed to preload types");
            }
        }

        public override string PluginName
        {
            get { return pluginName; }
        }

        protected override ArtifactViewBase InternalCreateView(Artifact item, IProjectGraph Graph) {
            return new DocumentPreviewArtifactView();
        }

        static string[] _documentExtensions =
            {
                ".rtf", ".dot", ".pdf", ".xlsx", ".doc", ".docx", ".xls",
                ".xlt", ".ppt", ".pptx", ".pps", ".ppsx"
            };

        protected override string[] DocumentExtensions { get { return _documentExtensions; } }

        static string[] _documentMimeTypes = {
                                                     "application/rtf",  //.rtf
                                                     "text/rtf",
                                                     "application/pdf", //.pdf
                                                     "application/vnd.ms-excel",//.xls
                                                     "application/msword",//.doc
                                                     "application/vnd.ms-powerpoint", //.ppt
                                                     "application/vnd.ms-word", //.doc
                                                     "application/vnd.openxmlformats-officedocument.wordprocessingml.document", //.docx
                                                     "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", //.xlsx
                                                     "application/vnd.openxmlformats-officedocument.presentationml.presentation", //.pptx
                                                     "application/vnd.openxmlformats-officedocument.presentationml.slideshow" //.ppsx
                                                 };
        protected override string[] DocumentMimeTypes
        {
            get { return _documentMimeTypes; }
        }

    }
}
