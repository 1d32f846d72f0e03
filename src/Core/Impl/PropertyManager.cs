using System.Collections.Generic;
using System.Reflection;

namespace Evderen.PExplorer.Core.Impl
{
    using Evderen.PExplorer.Core.Util;
    using Evderen.PExplorer.Core.Plugins;

    public class PropertyManager
    {
        public void LoadProperties<T>(ICollection<T> interfaces)
        {
            foreach (T item in interfaces)
            {
                if (item is IPropertyProvider)
                {
                    var provider = item as IPropertyProvider;
                    var props = provider.GetProperties();
                    if (props != null && props.Length > 0)
                    {
                        foreach (var prop in props)
                        {
                            if (properties.ContainsKey(prop.Name))
                            {
                                Logging.Warning("Trying to add two properties with same name: " + prop.Name);
                            }
                            properties[prop.Name] = prop;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets property object that knows how to derive property value for a given file.
        /// </summary>
        /// <param name="name">Name of the property.</param>
        /// <returns>The property object. If there is no property object for a given name null is returned.</returns>
        public Property GetProperty(string name)
        {
            Property p = null;
            properties.TryGetValue(name, out p);
            return p;
        }

        /// <summary>
        /// Registers the property  object that knows how to derive property value for a given artifact.
        /// </summary>
        /// <param name="prop">Property object.</param>
        public void RegisterProperty(Property prop)
        {
            if (properties.ContainsKey(prop.Name))
            {
                Logging.Warning("Trying to add two properties with same name: " + prop.Name);
            }
            properties[prop.Name] = prop;
        }

        /// <summary>
        /// Unregisters a property.
        /// </summary>
        /// <param name="name">Name.</param>
        public void UnregisterProperty(string name)
        {
            properties.Remove(name);
        }

        public void ClearRegistry()
        {
            properties.Clear();
        }

        private Dictionary<string, Property> properties = new Dictionary<string, Property>();
    }
}
