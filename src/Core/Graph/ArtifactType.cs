/*
 * Keeps one shared ArtifactType per name in a static dictionary: Create adds a new name and throws
 * on a duplicate, while ForName returns the stored instance and creates it on first request.
 */
namespace Evderen.PExplorer.Core.Graph
{
    using System.Collections.Generic;


    /// <summary>
    /// Artifact type. Describes a single type of artifact 
    /// </summary>
    public class ArtifactType : ElementType
    {
        private static readonly IDictionary<string, ArtifactType> instances = new Dictionary<string, ArtifactType>();

        public static ArtifactType Create (string name)
        {
            if (instances.ContainsKey(name))
                throw new System.InvalidOperationException("ElementType already exists: " + name);
            ArtifactType value = new ArtifactType(name);
            instances[name] = value;
            return value;
        }

        public static ArtifactType ForName (string name)
        {
            // A missing name is created first, so repeated calls with the same name return the
            // same object.
            if (!instances.ContainsKey(name))
            	Create(name);
            return instances[name];
        }

        public override string ToString ()
        {
            return "ArtifactType:" + Name;
        }

        protected ArtifactType (string name)
            : base(name)
        {
        }        
    }
}
