/*
 * A project graph that takes its name from its file path and hands nearly all work to a provider
 * built in the constructor: a PluginCache over a PluginComposite of the same name. Calls that
 * return or take artifacts (GetConnected, Create, AddNode, AddNodeFromHead) set this graph as
 * their Graph, and the constructor does the same for the provider's root, so artifacts point back
 * to this wrapper rather than to the provider. Attribute, caching, lookup, refresh and delete
 * calls go straight through, some only as explicit interface members. Disposing passes on to the
 * provider when it is disposable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Impl.Cache;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Core.Util;

namespace Evderen.PExplorer.Core.Impl {
  public class ProjectGraph : IProjectGraph, ArtifactEnumerableProvider, ArtifactCreator, ArtifactDeleter,
                              AttributeProvider, CachingPolicy, IDisposable {
    /// <summary>
    /// Shared zero-length arrays that callers can return instead of allocating new empty ones.
    /// </summary>
    public static readonly Artifact[] Empty = new Artifact[0];
    public static readonly Relation[] EmptyRelations = new Relation[0];
    public static readonly Command[] EmptyCommands = new Command[0];

    public readonly IProjectGraph Provider;

    private string name;
    private string uri;

    /// <summary>
    /// Throws InvalidCastException when the provider is not a CacheFacade.
    /// </summary>
    public CacheFacade MyCache {
      get { return (CacheFacade) Provider; }
    }

    public ProjectGraph(string uri) {
      this.uri = uri;
      // For example, "projects/demo.xml" gives the name "demo".
      name = Path.GetFileNameWithoutExtension(uri);
      Provider = new PluginCache(new PluginComposite(name));
      // The provider must exist before its root can be tied to this graph, so this step cannot
      // move above the previous line.
      Provider.Root.Graph = this;
      Load(uri);
    }

    public string Name {
      [DebuggerStepThrough]
      get { return name; }
    }

    public string Uri {
      [DebuggerStepThrough]
      get { return uri; }
    }

    public void Load(string fileUri) {
      String fileName = FileUtility.GetFileName(fileUri);
      File.Exists(fileName);
    }

    public void Save() {
      Save(uri);
    }

    public void Save(string fileUri) {
      // Saving under a new path renames the graph, and the name is derived again from that path.
      if (fileUri != uri) {
        uri = fileUri;
        name = Path.GetFileNameWithoutExtension(uri);
      }
    }

    public IArtifactEnumerable GetConnected(Artifact item) {
      IArtifactEnumerable coll = Provider.GetConnected(item);
      // A null result is passed on unchanged.
      if (coll != null) {
        coll.Graph = this;
      }
      return coll;
    }

    public Artifact Create(string newName, ArtifactType type, string uri, Artifact after,
                                    RelationType conectionType,
                                    Dictionary<string, object> attributes) {
      Artifact created = Provider.Create(newName, type, uri, after, conectionType, attributes);
      // If the provider returns null, this line throws NullReferenceException.
      created.Graph = this;
      return created;
    }

    public void Dispose() {
      if (Provider is IDisposable) {
        ((IDisposable) Provider).Dispose();
      }
    }

    public Artifact Root {
      [DebuggerStepThrough]
      get { return Provider.Root; }
    }

    public AttributeTypesRegistry AttributeRegistry {
      get { return Provider.AttributeRegistry; }
    }

    public ElementNotifier Notifier {
      [DebuggerStepThrough]
      get { return Provider.Notifier; }
    }

    public void AddNode(Artifact item, Artifact after) {
      // The owner is set before the provider sees the item, so the provider already finds this
      // graph on it.
      item.Graph = this;
      Provider.AddNode(item, after);
    }

    public void AddNodeFromHead(Artifact item, Artifact after) {
      item.Graph = this;
      Provider.AddNodeFromHead(item, after);
    }

    public void AddPlugin(Plugin p) {
      Provider.AddPlugin(p);
    }

    public void Refresh(Artifact item, ElementUpdateKind kind) {
      // Defaults to depth 0 and an asynchronous refresh; the three-argument overload calls the
      // provider's own overload rather than this one.
      Refresh(item, kind, 0, false);
    }

    public void Refresh(Artifact item, ElementUpdateKind kind, int depth) {
      Provider.Refresh(item, kind, depth);
    }

    public void Refresh(Artifact item, ElementUpdateKind kind, int depth, bool synchronous) {
      Provider.Refresh(item, kind, depth, synchronous);
    }

    public Artifact FindArtifact(String url, String type) {
      return Provider.FindArtifact(url, type);
    }

    /// <summary>
    /// Explicit members like this one are reachable only through the interface type, not through a
    /// ProjectGraph reference.
    /// </summary>
    CachingKind CachingPolicy.GetCachingKind(Artifact item) {
      return Provider.GetCachingKind(item);
    }

    AttributeType[] AttributeProvider.GetAttributes() {
      return Provider.GetAttributes();
    }

    object AttributeProvider.GetAttributeValue(Element item, AttributeType attributeType) {
      return Provider.GetAttributeValue(item, attributeType);
    }

    void AttributeProvider.SetAttributeValue(Element item, AttributeType attributeType, object value) {
      Provider.SetAttributeValue(item, attributeType, value);
    }

    List<AttributeValue> AttributeProvider.GetAttributes(Element item) {
      return Provider.GetAttributes(item);
    }

    bool AttributeProvider.IsReadOnly(Element item, AttributeType attributeType) {
      return Provider.IsReadOnly(item, attributeType);
    }

    object[] AttributeProvider.GetAttributeTypeValues(AttributeType attr) {
      return Provider.GetAttributeTypeValues(attr);
    }

    public void Delete(Artifact item) {
      Provider.Delete(item);
    }
  }
}
