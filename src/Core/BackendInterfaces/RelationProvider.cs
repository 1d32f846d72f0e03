/*
 * Backend contract for relations. It creates a relation between two artifacts, lists relation
 * types in general or only those allowed between a given pair, and lists an artifact's relations.
 */
using System.Diagnostics.CodeAnalysis;

using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.Core.BackendInterfaces
{
    /// <summary>
    /// Provides information about relation that can create Artifact.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1715:IdentifiersShouldHaveCorrectPrefix", MessageId = "T:Scarab.BackendInterfaces.RelationProvider")]
    public interface RelationProvider
    {

        Relation CreateRelation(Artifact source, Artifact dest, RelationType type);

        /// <summary>
        /// Gets possible relation types for object.
        /// </summary>
        /// <returns>array of possible relation types</returns>
        RelationType[] GetRelationTypes();

        /// <summary>
        /// Narrower than the parameterless overload: it gives only the types usable from source to
        /// dest.
        /// </summary>
        RelationType[] GetRelationTypes(Artifact source, Artifact dest);

        Relation[] GetRelations(Artifact item);

        [System.Obsolete("Can't find subtree relationships in current version, till better times")]
        Relation[] GetSubtreeRelations(Artifact item);

    }
}
