/*
 * Acts both as a core plugin that applies to no element and offers no commands, and as a relation
 * provider with a single relation type whose relations are stored on their source artifact.
 */
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;

namespace Evderen.PExplorer.Core.Impl
{
    public class PExplorerPlugin : RelationProvider, Plugin
    {
        public static readonly string PEX_PREFIX = "pex://";
        #region Implementation of Plugin
        string
            Plugin.PluginName
        {
            get { return "P-Explorer core"; }
        }

        bool
            Plugin.AppliesTo(Element item)
        {
            return false;
        }

        Command[]
            Plugin.GetAvailableCommands(Element item)
        {
            return ProjectGraph.EmptyCommands;
        }

        #endregion

        #region Implementation of RelationProvider

        /// <summary>
        /// The same one-element array is returned for every source and destination pair.
        /// </summary>
        private RelationType[] relationTypes = new[] { RelationType.ForName("pex::relation") };

        RelationType[]
            RelationProvider.GetRelationTypes()
        {
            return relationTypes;
        }

        public RelationType[] GetRelationTypes(Artifact source, Artifact dest)
        {
            return relationTypes;
        }

        public Relation CreateRelation(Artifact source, Artifact dest, RelationType type)
        {
            // The relation is added only to the source's list, so GetRelations on the source
            // returns it.
            Relation relation = new Relation(type.Name, source, dest);
            source.Relations.Add(relation);
            return relation;
        }

        public Relation[] GetRelations(Artifact item)
        {
            return item.Relations.ToArray();
        }

        public Relation[] GetSubtreeRelations(Artifact item)
        {
            return ProjectGraph.EmptyRelations;
        }
        #endregion
    }
}
