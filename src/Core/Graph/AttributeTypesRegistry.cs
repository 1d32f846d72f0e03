/*
 * Keeps one lazily created registry that maps each attribute type name to a single AttributeType.
 * Lookups of unknown names and additions of duplicate names throw BackendException. The
 * GetOrCreate overloads check the name first, and build and add a type only when it is absent.
 */
using System.Collections.Generic;
using Evderen.PExplorer.Core.BackendInterfaces;

namespace Evderen.PExplorer.Core.Graph
{
    public class AttributeTypesRegistry
    {
        /// <summary>
        /// Uses the default case-sensitive comparer, so "Size" and "size" are separate entries.
        /// </summary>
        private Dictionary<string, AttributeType> types = new Dictionary<string, AttributeType>();

        private static AttributeTypesRegistry instance = null;

        private AttributeTypesRegistry() { }

        public static AttributeTypesRegistry Instance
        {
            get
            {
                // Built on the first read of Instance; later reads return that same object.
                if (instance == null)
                    instance = new AttributeTypesRegistry();
                return instance;
            }
        }


        public AttributeType ForName(string name)
        {
            if (!this.types.ContainsKey(name))
                throw new BackendException("Attibute type not registered: " + name);
            return this.types[name];
        }

        /// <summary>
        /// Throws before storing, so a duplicate never replaces the first instance.
        /// </summary>
        public void Add(AttributeType type)
        {
            if (this.types.ContainsKey(type.Name))
                throw new BackendException("Multiple instances of attribute type: " + type.Name);
            this.types[type.Name] = type;
        }

        public bool ContainsName(string name)
        {
            return this.types.ContainsKey(name);
        }

        /// <summary>
        /// An existing entry is returned unchanged even if its data type differs from dataType.
        /// </summary>
        public AttributeType GetOrCreate(string name, string dataType)
        {
            if (this.ContainsName(name))
                return ForName(name);
            AttributeType type = new AttributeType(name, dataType);
            this.Add(type);
            return type;
        }

        public AttributeType GetOrCreate(string name, string dataType, bool canEdit, bool canRemove)
        {
            if (this.ContainsName(name))
                return ForName(name);
            AttributeType type = new AttributeType(name, dataType, canEdit, canRemove);
            this.Add(type);
            return type;
        }

        public AttributeType GetOrCreate(string name, string dataType, 
            bool canEdit, bool canRemove, bool isVisible)
        {
            if (this.ContainsName(name))
                return ForName(name);
            AttributeType type = new AttributeType(name, dataType, canEdit, canRemove, isVisible);
            this.Add(type);
            return type;
        }


    }
}
