/*
 * Declares the ways a backend can hand out an artifact's connected children: for one relation
 * type, for a set of relation types with each child paired with its relation, or with no relation
 * data at all. Each way comes in a whole-list form and a paged form. The relation-aware forms also
 * report which relation types they understand.
 */
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.Core.BackendInterfaces
{
    /// <summary>
    /// This provider get all children from parent, but children come with 
    /// only one Relation that was specified.
    /// </summary>
    public interface ArtifactProviderByRelation
    {
        // this interface provides children elements

        /// <summary>
        /// Gets Artifact witch has relation incoming to parent Artifact.
        /// </summary>
        /// <param name="item">Parent artifact where relation starts.</param>
        /// <param name="relType">Relation that we want to know.</param>
        /// <returns>Artifact.</returns>
        Artifact[] GetConnected(Artifact item, RelationType relType);



        /// <summary>
        /// Gets all type of relations that can parent Artifact handled.
        /// </summary>
        /// <returns>Array off RelationType.</returns>
        RelationType[] GetRelationTypes();
    }

    /// <summary>
    /// Paged counterpart of ArtifactProviderByRelation, for artifacts whose children are fetched a
    /// page at a time instead of in one call.
    /// </summary>
    public interface ArtifactProviderByRelationPaged
    {
        // this interface provides children elements

        Artifact[] GetConnected(Artifact item, RelationType relType, int page);

        /// <summary>
        /// Counts children across all pages. With PageSize 20 and a count of 45, a caller needs
        /// three pages to see every child.
        /// </summary>
        int GetConnectedCount(Artifact item, RelationType relType);

        /// <summary>
        /// all types of relations that graph understands
        /// </summary>
        RelationType[] GetRelationTypes();

        int PageSize
        {
            get;
        }
    }

    /// <summary>
    /// This provider provide children with all relations
    /// that comes from parent element. Each element implement
    /// this method because we want to know all relations that
    /// parent element comes with. 
    /// </summary>
    public interface ArtifactProviderByRelations
    {
        /// <summary>
        /// Each result pairs a child with the relation that links it, unlike the plain Artifact
        /// arrays returned by the single-relation forms.
        /// </summary>
        ArtifactRelation[] GetConnected(Artifact item, RelationType[] relTypes);

        RelationType[] GetRelationTypes();
    }

    /// <summary>
    /// Provides children with the given relations page by page.
    /// </summary>
    public interface ArtifactProviderByRelationsPaged
    {
        // this interface provides children elements

        RelationType[] GetRelationTypes();

        int PageSize
        {
            get;
        }

        ArtifactRelation[] GetConnected(Artifact item, RelationType[] relTypes, int page);

        /// <summary>
        /// Counts children across all pages for the whole set of relation types, and is read
        /// together with PageSize.
        /// </summary>
        int GetConnectedCount(Artifact item, RelationType[] relTypes);
    }

    /// <summary>
    /// This providers gets all children from Artifact that was specified
    /// without relation information. 
    /// </summary>
    public interface ArtifactProviderNatural
    {

        Artifact[] GetConnected(Artifact item);
    }

    /// <summary>
    /// This provider serves to not overload single call for Artifact for collection of children.
    /// That mean's that this provider will give all children by paging (one 'page' will be defined
    /// specified number of children).
    /// </summary>
    public interface ArtifactProviderNaturalPaged
    {
        // this interface provides children elements

        Artifact[] GetConnected(Artifact item, int page);

        

        int PageSize
        {
            get;
        }

        /// <summary>
        /// Counts children across all pages; it is the counterpart of the counts in the
        /// relation-based paged forms.
        /// </summary>
        int GetConnectedCount(Artifact item);
    }
}
