using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.Core.BackendInterfaces
{
    /// <summary>
    /// Provide operations with artifact relations
    /// This interface can be added to Plugin
    /// </summary>
    public interface ArtifactConnector
    {

        /// <summary>
        /// Creates relation between artifact and another an input string. 
        /// </summary>
        /// <param name="item">artifact that have relation</param>
        /// <param name="to">artifact on witch relation is created</param>
        /// <param name="conectionType">type of relation</param>
        /// <returns>Returns relation</returns>
        Relation Link(Artifact item, Artifact to, RelationType conectionType);

        /// <summary>
        /// Deletes artifact relation. 
        /// </summary>
        /// <param name="item">artifact that have relation</param>
        /// <param name="from">artifact on witch relation has been created</param>
        /// <param name="rel">relation to be deleted</param>
        void Unlink(Artifact item, Artifact from, Relation rel);
    }
}
