/*
 * Provides the browser view's Refresh command. It is enabled only for page artifacts that are not
 * office documents, and it runs only when the item is the artifact the bound view shows.
 * CheckOfficeMimeType first reads a stored flag attribute and otherwise falls back to the file
 * extension.
 */
using System; 
using System.Windows; 
using System.Windows.Forms; 
using Evderen.PExplorer.Core; 
using Evderen.PExplorer.Core.Graph; 
using Evderen.PExplorer.Core.Plugins; 
using core = Evderen.PExplorer.Core; 

namespace Evderen.PExplorer.WebBrowserFrontendPlugin
{
    internal class RefreshBrowserCommand : PartialCommand
    {
        const string text = "Refresh";
        public override string Text
        {
            get { return text; }
        }

        public override bool IsEnabledFor(Core.Graph.Element item)
        {
            var a = item as Artifact;
            // no view before the first web view is activated (ExecuteOn uses it)
            if (a == null || MyView == null) return false;
            return a.Type.Name == "EVDEREN::P-Navigator::Page" && !CheckOfficeMimeType(a);
        }

        public override void ExecuteOn(Core.Graph.Element item)
        {
            // Both checks must pass; otherwise the call does nothing.
            if (MyView.MyPlugin.AppliesTo(item) && this.MyView.Artifact.Equals(item))
            {
                MyView.Refresh();
            }
        }

        /// <summary>
        /// Assigned from outside; it stays null until a view is bound, which is what IsEnabledFor
        /// tests.
        /// </summary>
        internal WebBrowserArtifactView MyView { get; set; }

        /// <summary>
        /// When the flag attribute is registered and set on the artifact, its value wins, even
        /// false, and the extensions are not checked.
        /// </summary>
        public static bool CheckOfficeMimeType(Artifact a)
        {
            if (a.Graph.AttributeRegistry.ContainsName("officeDocumentFlag"))
            {
                AttributeType at = a.Graph.AttributeRegistry.ForName("officeDocumentFlag");
                if (a[at].Value != null)
                {
                    return (bool)a[at].Value;
                }
            }

            // Matching is a case-sensitive suffix test on the whole Uri, so "a.docx" matches
            // ".docx" but "a.PDF" matches nothing.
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
            {
                return true;
            }


            return false;
        }
    }
}
