/*
 * Front-end plugin that offers the browser view for Page and desktop File artifacts unless they
 * look like office or PDF documents. AppliesTo trusts an explicit officeDocumentFlag attribute
 * first and otherwise falls back to CheckOfficeMimeType, which uses the MimeType attribute or the
 * Uri extension. Every created view shares the plugin's refresh and Save As command objects, which
 * WebBrowserArtifactView.Activate rebinds to itself. Construction also starts a background thread
 * that builds a throw-away browser instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;

using csExWB;

using Evderen.PExplorer.Collections;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Evderen.PExplorer.Core.Util;

namespace Evderen.PExplorer.WebBrowserFrontendPlugin
{
    public class WebBrowserFrontendPlugin : FrontendPluginBase
    {
        private const string pluginName = "EVDEREN WebBrowser Frontend";

        private RefreshBrowserCommand refreshCommand = new RefreshBrowserCommand();
        private SaveAsBrowserCommand saveAsCommand = new SaveAsBrowserCommand();

        /// <summary>
        /// Since WB is desperately single-threaded and slow, pre-load it on another thread
        /// </summary>
        public WebBrowserFrontendPlugin()
        {
            PreloadCsExWB();
        }

        /// <summary>
        /// Creates a throw-away browser instance so that its requirements get loaded.
        /// </summary>
        private void PreloadCsExWBReal()
        {
            new cEXWB();
        }

        /// <summary>
        /// Load all requirements.
        /// </summary>
        private void PreloadCsExWB()
        {
            // The thread uses a single-threaded apartment, as the COM browser control requires. It
            // is a background thread, so it never keeps the process alive.
            Thread loader = new Thread(PreloadCsExWBReal);
            loader.Name = "TempWBThread";
            loader.SetApartmentState(ApartmentState.STA);
            loader.IsBackground = true;
            loader.Start();
        }

        // Mandatory method
        public override string PluginName { get { return pluginName; } }
        public override bool AppliesTo(Element item)
        {
            if (item is Artifact)
            {
                Artifact artifact = item as Artifact;
                // Only Page and desktop File artifacts qualify; any other element returns false.
                if (artifact.Type.Name == "EVDEREN::P-Navigator::Page" || 
                    artifact.Type.Name == "EVDEREN::P-Navigator::Desktop::File")
                {
                    // this is the case where we know this status.
                    if (artifact.Graph.AttributeRegistry.ContainsName("officeDocumentFlag"))
                    {
                        // A set officeDocumentFlag decides directly, and true means no browser
                        // view. An unset flag or a missing type falls through to the MIME check.
                        AttributeType isDocument = artifact.Graph.AttributeRegistry.ForName("officeDocumentFlag");
                        if (artifact[isDocument].Value != null)
                            return !(bool)artifact[isDocument].Value;
                    }
                    return !CheckOfficeMimeType(artifact);
                }
            }
            return false;
        }

        protected override ArtifactViewBase InternalCreateView(Artifact item, IProjectGraph graph)
        {
            return new WebBrowserArtifactView(graph);
        }

        public override Command[] GetAvailableCommands(Element item)
        {
            return new Command[] { refreshCommand, saveAsCommand, };
        }

        /// <summary>
        /// Points both shared command objects at the given view; called from the view's Activate.
        /// </summary>
        internal void UpdateCommandBinding(WebBrowserArtifactView view)
        {
            refreshCommand.MyView = view;
            saveAsCommand.MyView = view;
        }

        /// <summary>
        /// Returns the attribute's value only when it is set, has a type, and that type's name
        /// matches t; otherwise null.
        /// </summary>
        public static object ExtractAttribute(Artifact a, AttributeType t)
        {
            AttributeValue av = a[t];
            if (av.Type != null && av.Type.Name == t.Name && av.Value != null)
                return av.Value;
            return null;
        }

        /// <summary>
        /// Decides by MIME type, using the Uri extension only when the MIME type is missing, empty
        /// or "unknown". Extension matching is case-sensitive: "a.docx" with no MIME type gives
        /// true, while "a.DOCX" gives false. A known MIME type must equal one of the listed types
        /// exactly.
        /// </summary>
        public static bool CheckOfficeMimeType(Artifact a)
        {
            string mime = null;
            if (a.Graph.AttributeRegistry.ContainsName("MimeType"))
            {
                AttributeType MimeType = a.Graph.AttributeRegistry.ForName("MimeType");
                mime = (string)ExtractAttribute(a, MimeType);
            }
            // Quick exceptions for IE7 (:
            // "unknown" appears as well, possibly rename it to app native document as well?
            if (string.IsNullOrEmpty(mime) || mime == "unknown")
            {
                if (a.Uri.EndsWith(".rtf") ||
                    a.Uri.EndsWith(".dot") ||
                    a.Uri.EndsWith(".pdf") ||
                    a.Uri.EndsWith(".xlsx") ||
                    a.Uri.EndsWith(".doc") ||
                    a.Uri.EndsWith(".docx") ||
                    a.Uri.EndsWith(".xls") ||
                    a.Uri.EndsWith(".xlt") ||
                    a.Uri.EndsWith(".ppt") ||
                    a.Uri.EndsWith(".pptx") ||
                    a.Uri.EndsWith(".pps") ||
                    a.Uri.EndsWith(".ppsx"))
                    return true;
            }

            // No mime type known, so not an office document
            if (string.IsNullOrEmpty(mime)) return false;

            // Not like in PageContentHandler. This should not get into file streams, this has to be light weight
            string[] simplified_types = new string[] {
                "application/rtf",
                "text/rtf",
                "application/pdf", // Not covered in PageContentHandler, should take this trigger in case docExt is empty
                "application/vnd.ms-excel",
                "application/vnd.ms-word", // IE7
                "application/msword",
                "application/vnd.ms-powerpoint",
                "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
                "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                "application/vnd.openxmlformats-officedocument.presentationml.presentation",
                "application/vnd.openxmlformats-officedocument.presentationml.slideshow"};
            // Exact string match. "unknown" reaches here only after the extension check failed,
            // matches nothing, and gives false.
            string simpleType = PLinq.FirstOrDefault(simplified_types, x => x == mime);
            if (simpleType != null) return true;
            return false;
        }
    }
}
