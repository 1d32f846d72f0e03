/*
 * Turns a bookmark folder, given a name and path, into a graph artifact that joins its parent's
 * graph and carries the path as an attribute.
 */
using Evderen.PExplorer.Core;
using System.IO;
using Evderen.PExplorer.Core.Graph;
using System.Xml.Serialization;

namespace Evderen.PExplorer.FirefoxFavoritesPlugin.FavoritesAPI  
{
    class Folder : BookmarkObject
    {
        public Folder(string name, string path)
            : base(name, path)
        {
        }

        public override Evderen.PExplorer.Core.Graph.Artifact ToArtifact(Evderen.PExplorer.Core.Graph.Artifact parent)
        {
            var artifact = new Core.Graph.Artifact("EVDEREN::P-Navigator::Favorites::Firefox::Folder", this.Name, this.Path);
            // Only the parent's graph is taken from parent, and a null parent throws here.
            artifact.Graph = parent.Graph;
            artifact[FirefoxFavoritesPlugin.pathAttribute] = new AttributeValue(FirefoxFavoritesPlugin.pathAttribute, this.Path);

            return artifact;
        }
    }
}
