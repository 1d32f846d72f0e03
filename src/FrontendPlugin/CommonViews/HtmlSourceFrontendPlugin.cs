/*
 * Offers the HTML source view only for artifacts whose type name is exactly
 * "EVDEREN::P-Navigator::Page"; any other artifact type and any element that is not an artifact
 * are rejected, and each accepted artifact gets a new view.
 */
using System;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
  public class HtmlSourceFrontendPlugin : FrontendPluginBase
  {
    private const string pluginName = "EVDEREN HtmlSource Frontend";

    public override string PluginName
    {
      get { return pluginName; }
    }

    public override bool AppliesTo(Evderen.PExplorer.Core.Graph.Element item)
    {
      if (item is Artifact)
      {
        Artifact artifact = item as Artifact;
        // Exact, case-sensitive string comparison on the type name.
        return artifact.Type.Name == "EVDEREN::P-Navigator::Page";
      }

      return false;
    }

    protected override ArtifactViewBase InternalCreateView(Artifact item, IProjectGraph Graph)
    {
      return new HtmlSourceArtifactView();
    }
  }
}
