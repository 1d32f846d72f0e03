/*
 * Keeps one shared RelationType per name: ForName returns the cached instance and creates and
 * registers it on the first request for that name.
 */
using System;
using System.Collections.Generic;

namespace Evderen.PExplorer.Core.Graph {
  public class RelationType : ElementType {
    private static readonly IDictionary<String, RelationType> instances = new Dictionary<String, RelationType>();

    /// <summary>
    /// Must stay below the instances field, because static initializers run in textual order and
    /// ForName needs the dictionary to exist already.
    /// </summary>
    public static readonly RelationType Natural = ForName("Natural");

    private RelationType(String name) : base(name) {}

    private static void Create(String name) {
      if (instances.ContainsKey(name)) {
        throw new InvalidOperationException("ElementType already exists: " + name);
      }
      RelationType relationType = new RelationType(name);
      instances[name] = relationType;
    }

    public static RelationType ForName(String name) {
      if (!instances.ContainsKey(name)) {
        Create(name);
      }
      return instances[name];
    }
  }
}
