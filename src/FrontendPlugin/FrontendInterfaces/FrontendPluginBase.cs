/*
 * Base of the frontend plugins: a plugin that shows artifacts in views. CreateView builds the view
 * of the subclass, hands it the graph and its plugin, and tells it that it is initialized.
 */
using System.Windows.Controls;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    public abstract class FrontendPluginBase : FrontendPlugin
    {
        protected FrontendPluginBase()
        {
        }

        public abstract string PluginName { get; }

        public abstract bool AppliesTo(Element item);

        public virtual Command[] GetAvailableCommands(Element item)
        {
            return new Command[0];
        }

        public virtual Control SettingsControl
        {
            get { return null; }
        }

        public FrontendCallback Callback { get; set; }

        public virtual ArtifactView CreateView(Artifact item, IProjectGraph Graph)
        {
            ArtifactViewBase view = this.InternalCreateView(item, Graph);
            view.Graph = Graph;
            view.MyPlugin = this;
            view.Initialized();
            return view;
        }

        protected virtual ArtifactViewBase InternalCreateView(Artifact item, IProjectGraph Graph)
        {
            return null;
        }
    }
}
