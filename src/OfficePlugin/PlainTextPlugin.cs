/*
 * Plugin that registers the plain-text preview for office, RTF and PDF documents. It supplies the
 * accepted file extensions and MIME types to its base class through overrides, and it builds a new
 * PlainTextArtifactView for every view that is requested.
 */
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

namespace Evderen.PExplorer.OfficePlugin
{   
    public class PlainTextPlugin : DocumentViewPluginBase 
    {
        /// <summary>
        /// Static arrays shared by every plugin instance. The overrides below return them directly,
        /// so anything written into them is seen by all instances.
        /// </summary>
        private static string[] _documentExtensions =
            new string[] {
            ".rtf", 
            ".dot", 
            ".pdf", 
            ".xlsx", ".doc", ".docx", ".xls", ".xlt", ".ppt", ".pptx", ".pps", ".ppsx" 
        };

        private static string[] _documentMimeTypes =
            new string[] {
            "application/rtf", 
            "text/rtf",
            "application/pdf",
            "application/vnd.ms-excel",
            "application/msword",
            "application/vnd.ms-powerpoint",
            "application/vnd.ms-word",
            "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            "application/vnd.openxmlformats-officedocument.presentationml.presentation",
            "application/vnd.openxmlformats-officedocument.presentationml.slideshow"
        };

        private const string pluginName = "EVDEREN PlainText frontend";
        
        public override string PluginName
        {
            get { return pluginName; }
        }

        protected override ArtifactViewBase InternalCreateView(Artifact item, IProjectGraph Graph)
        {
            // The item and graph arguments are not used here. The view gets its artifact and graph
            // through the base class afterwards.
            return new PlainTextArtifactView();
        }
                    
        protected override string[] DocumentExtensions
        {
            get { return _documentExtensions; }
        }

        protected override string[] DocumentMimeTypes
        {
            get { return _documentMimeTypes; }
        }

    }
}
