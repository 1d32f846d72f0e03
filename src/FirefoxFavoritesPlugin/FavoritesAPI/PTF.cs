/*
 * Builds the artifact for a folder flagged as personal, replacing Folder's conversion rather than
 * calling it.
 */
using System;
using Evderen.PExplorer.Core;
using System.IO;
using Evderen.PExplorer.Core.Graph;
using System.Xml.Serialization;

namespace Evderen.PExplorer.FirefoxFavoritesPlugin.FavoritesAPI
{
    class PTF : Folder
    {
        public PTF(string name, string path)
            : base(name, path)
        {
        }

        public override Core.Graph.Artifact ToArtifact(Core.Graph.Artifact parent)
        {
            // The type name comes from the plugin's folder artifact type, not the literal string
            // Folder uses.
            var artifact = new Artifact(FirefoxFavoritesPlugin.ArtifactTypeFirefoxFolder.Name, this.Name, this.Path);
            artifact.Graph = parent.Graph;
            artifact[FirefoxFavoritesPlugin.pathAttribute] = new AttributeValue(FirefoxFavoritesPlugin.pathAttribute, this.Path);
            // This true flag is what sets the artifact apart from a plain Folder's.
            artifact[FirefoxFavoritesPlugin.isPersonalFolderAttribute] = new AttributeValue(FirefoxFavoritesPlugin.isPersonalFolderAttribute, true);
            return artifact;
        }
    }
}
