/*
 * Decides which artifacts the document views apply to and supplies their Refresh and Save As
 * commands. AppliesTo admits only page and desktop-file artifacts and hands them to CheckArtifact.
 * CheckArtifact accepts an artifact when a graph-specific officeDocumentFlag is true, or when its
 * MIME type is in DocumentMimeTypes. If the MIME type is missing or unknown, it instead accepts
 * the artifact when the URI ends with one of DocumentExtensions. The two command objects are
 * created once per plugin and rebound to whichever view was activated last.
 */
using System;
using System.Linq;

using Evderen.PExplorer.Collections;
using Evderen.PExplorer.Core;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.FrontendPlugin;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

namespace Evderen.PExplorer.OfficePlugin {
    public abstract class DocumentViewPluginBase : FrontendPluginBase {
        #region abstract members

        protected abstract string[] DocumentMimeTypes { get; }
        protected abstract string[] DocumentExtensions { get; }

        #endregion

        // Stateless commands instance
        private readonly DocumentViewRefresh refreshCommand = new DocumentViewRefresh();
        private readonly DocumentViewSaveAs saveAsCommand = new DocumentViewSaveAs();

        public override bool AppliesTo(Element item) 
        {
            if (!(item is Artifact)) return false;

            Artifact a = item as Artifact;
            if (a.Type.Name != "EVDEREN::P-Navigator::Page" &&
                a.Type.Name != "EVDEREN::P-Navigator::Desktop::File")
            {
                return false;
            }

           return CheckArtifact(a);
        }

        public bool CheckArtifact(Artifact a)
        {

            if (a.Graph.AttributeRegistry.ContainsName("officeDocumentFlag")) {
                // Custom graph
                AttributeType attrOfficeDocFlag = a.Graph.AttributeRegistry.ForName("officeDocumentFlag");
                // A true flag accepts the artifact at once; a false or missing flag falls through
                // to the MIME type and extension checks.
                if (a[attrOfficeDocFlag].Value != null && (
                                                           (bool)
                                                           a[attrOfficeDocFlag]
                                                               .Value)) return true; // document flag is ok, don't worry about extension
            }

            string type = "";
            if (a.Graph.AttributeRegistry.ContainsName("MimeType")) {
                var attrType = a.Graph.AttributeRegistry.ForName("MimeType");
                var value = a[attrType];
                type = (string) value.Value;    
            }
            // Unknown is treated like no type at all, so here the extension is the only test.
            // Example: no MIME type and a URI ending in .docx gives true, but EndsWith is
            // case-sensitive, so .DOCX does not match.
            if (string.IsNullOrEmpty(type) || type == "unknown") {
                // look for wellknown doc types
                if (PLinq.Contains<string>(DocumentExtensions, x => a.Uri.EndsWith(x))) return true;
            }

            // Regular check
            if (string.IsNullOrEmpty(type) || type == "unknown") return false;
            if (PLinq.Contains(DocumentMimeTypes, type)) return true;

            return false;
        }

        public override Command[] GetAvailableCommands(Element item) {
            // Both commands are offered for every element, and the view they act on depends on the
            // last UpdateCommandBinding call.
            return new Command[]
                       {
                           refreshCommand,
                           saveAsCommand
                       };
        }

        /// <summary>
        /// HACKISH!!!
        /// saveAsCommand and refreshCommand are stateless(they are created in plugin's constructor)
        /// but we need plugin link in our view to process this commands
        /// </summary>
        /// <param name="view"></param>
        internal void UpdateCommandBinding(DocumentViewArtifactViewBase view) {
            // Overwrites the previous binding, so the commands follow the view that was activated
            // most recently.
            refreshCommand.MyView = view;
            saveAsCommand.MyView = view;
        }
    }
}
