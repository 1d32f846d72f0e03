/*
 * Flag enums that describe a refresh request: which parts of an element are updated, and how its
 * nodes are changed.
 */
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.Core.BackendInterfaces
{
    /// <summary>
    /// Flags combine with bitwise OR, so Self | Connections (value 5) refreshes the element and its
    /// connections but not its attributes. The type is backed by a short.
    /// </summary>
    [System.Flags]
    public enum ElementUpdateKind : short
    {
        None = 0,

        /// <summary>
        /// Element itself should be updated with new attributes etc. 
        /// (attributes excluded)
        /// </summary>
        Self = 1,

        /// <summary>
        /// Artifact' attributes should be updated. (self excluded)
        /// </summary>
        Attributes = 2,

        /// <summary>
        /// Artifact' connections should be updated including Artifact' child connections,
        /// their connections and so on. (self excluded)
        /// </summary>
        Connections = 4,

        /// <summary>
        /// All has the value 7 and covers every part at once.
        /// </summary>
        All = Self | Attributes | Connections,

        Children = Connections, Connectivity = Connections, Recursive = Connections, GraphStructureChange = Connections,
        RemoteChildren = Connections, UpdateParent = Connections, ChildrenOnly = Connections, New = Self,
        Neighborhood = All, Other = All, User = All,
        Properties = Attributes, AttributeChanged = Attributes, Content = Attributes, Object = Self | Attributes
    }

    /// <summary>
    /// Update way that should be played upon refresh. 
    /// For now, Elements one can work only with deletions, additon ones 
    /// and update one (Fetched), but not with the all thre of them at once, that's why
    /// All being sum of the values doesn't serves any sense for now.
    /// We can't have sum of Added and Fetched
    /// </summary>
    [System.Flags]
    public enum ElementUpdateWay: short
    {
        /// <summary>
        /// Nodes are only added, already existing nodes do not change
        /// </summary>
        Added = 1,

        /// <summary>
        /// Nodes and leaves are deleted. 
        /// The node itself, however, is not deleted.
        /// </summary>
        Deleted = 4,

        /// <summary>
        /// Nodes content should be updated
        /// </summary>
        Updated = 2,

        /// <summary>
        /// Nodes are fetched anew
        /// </summary>
        Fetched = 8,

        /// <summary>
        /// Members are declared out of value order, but the bits are Added 1, Updated 2, Deleted 4
        /// and Fetched 8, so All is 15.
        /// </summary>
        All = Added | Deleted | Updated | Fetched,

        Complete = Fetched, DatabaseResult = Fetched, ArtifactAdded = Added, ByGraph = Deleted,
        ByBackend = Updated, CacheUpdate = Updated, Changed = Updated, Notify = Updated, UpdateHeard = Updated,
    }
}
