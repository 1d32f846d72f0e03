using System.Collections.Generic;
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.Core.BackendInterfaces
{
    /// <summary>
    /// This action creates new Artifact connected to item.
    /// New Artifact will be created only on one Artifact (download doesn't have auto upload,
    /// if he wants so he must create it manually.)
    /// </summary>
    public interface ArtifactCreator
    {
        /// <summary>
        /// It create new Artifact and relations between item and it.
        /// </summary>
        /// <param name="newName">named of newly created Artifact</param>
        /// <param name="type">type of newly created Artifact</param>
        /// <param name="uri">URI from witch Artifact is created</param>
        /// <param name="after">Artifact next to witch you want new artifact to be</param>
        /// <param name="conectionType">Relation from witch new artifact is created</param>
        /// <param name="attributes">attributes</param>
        Artifact Create(string newName, ArtifactType type, string uri, Artifact after, RelationType conectionType,
                        System.Collections.Generic.Dictionary<string, object> attributes);
    }
}
