/*
 * Collection of an artifact's connected children in which each index yields the child, its
 * relation and the relation type. It also holds the start artifact, the graph it belongs to,
 * whether fetching has been called and how many children were fetched.
 */
using System.Collections.Generic;

using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.Core.Util
{
    /// <summary>
    /// Provides enumerable of artifacts
    /// </summary>
    public interface ArtifactEnumerableProvider
    {
        IArtifactEnumerable GetConnected(Artifact item);
    }

    public interface IArtifactEnumerable: ICollection<Artifact>
    {
        Artifact this[int index]
        {
            get;
        }

        Artifact GetArtifact(int index);
        RelationType GetRelationType(int index);

        Relation GetRelation(int index);

        Artifact Start
        {
            get;
        }

        IProjectGraph Graph
        {
            get;
            set;
        }

        bool FetchCalled
        {
            get;
        }

        int FetchedCount
        {
            get;
        }
    }
}
