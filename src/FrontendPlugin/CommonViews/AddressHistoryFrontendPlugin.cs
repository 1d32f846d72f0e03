/*
 * The address bar: an invisible view in every tab that gives the "Address bar" toolbar, and the
 * owner of the global "Highlight" property that the address bar toggles.
 */
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
    public class AddressHistoryFrontendPlugin : FrontendPluginBase, IPropertyProvider
    {
        private const string pluginName = "EVDEREN AddressHistory Frontend";

        internal Property hlProperty;

        public AddressHistoryFrontendPlugin()
        {
            this.hlProperty = new HighlightProperty(this);
        }

        public override string PluginName
        {
            get { return pluginName; }
        }

        public override bool AppliesTo(Element item)
        {
            return true;
        }

        protected override ArtifactViewBase InternalCreateView(Artifact item, IProjectGraph Graph)
        {
            return new AddressHistoryArtifactView();
        }

        public Property[] GetProperties()
        {
            return new Property[] { this.hlProperty };
        }

        public bool PropertyValueChangeQueried(Property property, object newValue)
        {
            return property == this.hlProperty;
        }
    }
}
