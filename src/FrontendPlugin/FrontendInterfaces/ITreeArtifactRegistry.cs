/*
 * Creates TreeArtifact nodes for an Artifact, either under a parent or as a root, deletes them,
 * and finds them by Artifact or lists the roots.
 */
using System.Collections.Generic;
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    public interface ITreeArtifactRegistry
    {
        TreeArtifact Create(Artifact data, TreeArtifact parent);

        TreeArtifact CreateRoot(Artifact data);

        void Delete(TreeArtifact item);

        ICollection<TreeArtifact> GetTreeArtifacts(Artifact data);

        ICollection<TreeArtifact> GetRoots();
    }
}
