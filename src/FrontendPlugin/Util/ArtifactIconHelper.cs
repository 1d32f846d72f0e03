/*
 * Picks an artifact's icon and the number of its children to show, using two attribute types
 * looked up by name from the graph's attribute registry. GetIcon fills both cached attribute types
 * on its first call. The cached types are static, so they come from the registry of whichever
 * artifact's graph is seen first. GetVisibleChildrenCount reads lastVisibleAttribute, which
 * GetIcon loads, so GetIcon must have run at least once before it.
 */
using System; 
using System.Linq; 

using System.Windows; 
using System.Windows.Controls; 
using System.Windows.Media; 
using System.Windows.Media.Animation; 
using System.Windows.Media.Effects; 

using Evderen.PExplorer.Core; 
using Evderen.PExplorer.Core.Graph; 
using Evderen.PExplorer.Core.Util; 
using Evderen.PExplorer.Controls.Util;
using Evderen.PExplorer.FrontendPlugin.CommonViews;

namespace Evderen.PExplorer.FrontendPlugin.Util
{
    public static class ArtifactIconHelper
    {
        /// <summary>
        /// Null until the first GetIcon call; after that it is never reloaded.
        /// </summary>
        static AttributeType displayIconAttribute;
        static internal AttributeType lastVisibleAttribute;
        
        public static ImageSource GetIcon(Artifact item)
        {
            if (displayIconAttribute == null)
            {
                LoadAttribute(item.Graph.AttributeRegistry);
            }    
            // A stored icon name is used only if ImageStorage knows it; a missing value or an
            // unknown name falls through to the image keyed by the artifact's type name.
            var e = item[displayIconAttribute].Value;
            if (e != null)
            {
                string s = e.ToString();
                if (ImageStorage.ContainsSource(s))
                {
                    return ImageStorage.GetSource(s);
                }
            }
            return ImageStorage.GetSource(item.Type.Name);
        }

        public static int GetVisibleChildrenCount(Artifact item)
        {
            IArtifactEnumerable children = item.Children;
            if (children == null) return 0;
            // With no LastVisible value, the default element count caps the result.
            int boundary = Pimpochka.DefaultElements;
            if (item[lastVisibleAttribute].Value != null)
            {
                // LastVisible holds a zero-based index, so adding 1 turns it into a count: a value
                // of 4 gives 5, and with 12 children fetched the method returns 5.
                boundary = (int)item[lastVisibleAttribute].Value + 1;
            }

            // The cap never exceeds what has actually been fetched, so 3 fetched children with a
            // boundary of 5 gives 3.
            return Math.Min(children.FetchedCount, boundary);
        }

        private static void LoadAttribute(AttributeTypesRegistry attributeTypesRegistry)
        {
            displayIconAttribute = attributeTypesRegistry.GetOrCreate("Display.Icon", "string");
            lastVisibleAttribute = attributeTypesRegistry.GetOrCreate("Display.LastVisible", "int");
        }
    }
}
