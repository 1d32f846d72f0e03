/*
 * Presents several IArtifactEnumerable sources as one sequence laid end to end. A global index is
 * mapped to a source and an offset within it, and artifact, relation type and relation lookups are
 * forwarded to that source. Counts are summed over the sources, enumeration walks them in list
 * order, and Start comes from the first source. Additions go to a trailing modifiable
 * ArtifactEnumerable, which is appended when the last source cannot take them. Setting Graph
 * pushes the graph down to every source held at that moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Util;

namespace Evderen.PExplorer.Core.Impl {
  public class ArtifactEnumerableComposite : IArtifactEnumerable {
    /// <summary>
    /// Walks the sources in turn with each source's own enumerator, moving on to the next source
    /// when the current one runs out.
    /// </summary>
    private class Enumerator : IEnumerator<Artifact> {
      private readonly ArtifactEnumerableComposite owner;
      private IEnumerator<Artifact> curEnumerator;
      /// <summary>
      /// -1 together with a null curEnumerator means not started, so the first MoveNext goes
      /// straight to opening the first source.
      /// </summary>
      private int wrapperIndex = -1;

      public Enumerator(ArtifactEnumerableComposite owner) {
        this.owner = owner;
      }

      #region IEnumerator<Artifact> Members

      Artifact IEnumerator<Artifact>.Current {
        get { return curEnumerator.Current; }
      }

      void IDisposable.Dispose() {
        ((IEnumerator) this).Reset();
      }

      #endregion

      #region IEnumerator Members

      bool IEnumerator.MoveNext() {
        // Once the index has passed the last source the enumerator stays finished, and further
        // calls return false without touching any source.
        if (wrapperIndex >= owner.wrappers.Count) {
          return false;
        }
        if (curEnumerator != null && curEnumerator.MoveNext()) {
          return true;
        }
        // Skips sources that yield nothing: for sources of sizes 0, 0 and 2, the first MoveNext
        // opens all three and stops on the first item of the third.
        do {
          wrapperIndex++;
          if (wrapperIndex >= owner.wrappers.Count) {
            return false;
          }
          curEnumerator = owner.wrappers[wrapperIndex].GetEnumerator();
        }
        while (!curEnumerator.MoveNext());
        return true;
      }

      void IEnumerator.Reset() {
        wrapperIndex = -1;
        curEnumerator = null;
      }

      Object IEnumerator.Current {
        get { return curEnumerator.Current; }
      }

      #endregion
    }

    private readonly List<IArtifactEnumerable> wrappers;
    private IProjectGraph graph;
    /// <summary>
    /// Target for Add, chosen on the first Add and reused for every later one.
    /// </summary>
    private ArtifactEnumerable lastCollection;

    public ArtifactEnumerableComposite() {
      wrappers = new List<IArtifactEnumerable>();
    }

    public ArtifactEnumerableComposite(List<IArtifactEnumerable> wrappers) {
      this.wrappers = wrappers;
    }

    public void AddProviderWrapper(IArtifactEnumerable p) {
      wrappers.Add(p);
    }

    Artifact IArtifactEnumerable.this[int index] {
      get { return ((IArtifactEnumerable) this).GetArtifact(index); }
    }

    Artifact IArtifactEnumerable.GetArtifact(int index) {
      int providerIndex;
      int inProviderIndex;
      if (!IndexToProviderIndex(index, out providerIndex, out inProviderIndex)) {
        throw new IndexOutOfRangeException();
      }
      return wrappers[providerIndex].GetArtifact(inProviderIndex);
    }

    public Artifact Start {
      get {
        if (wrappers.Count == 0) {
          throw new IndexOutOfRangeException();
        }
        return wrappers[0].Start;
      }
    }

    /// <summary>
    /// Subtracts source counts until the remainder falls inside one source. With counts 3 and 5,
    /// index 4 gives source 1, offset 1; index 9 runs past both sources and returns false, which
    /// the callers turn into IndexOutOfRangeException.
    /// </summary>
    private bool IndexToProviderIndex(int index, out int providerIndex, out int inProviderIndex) {
      inProviderIndex = index;
      providerIndex = 0;
      while (inProviderIndex >= wrappers[providerIndex].Count) {
        inProviderIndex -= wrappers[providerIndex].Count;
        providerIndex++;
        if (providerIndex >= wrappers.Count) {
          return false;
        }
      }
      return true;
    }

    RelationType IArtifactEnumerable.GetRelationType(int index) {
      int providerIndex;
      int inProviderIndex;
      if (!IndexToProviderIndex(index, out providerIndex, out inProviderIndex)) {
        throw new IndexOutOfRangeException();
      }
      return wrappers[providerIndex].GetRelationType(inProviderIndex);
    }

    Relation IArtifactEnumerable.GetRelation(int index) {
      int providerIndex;
      int inProviderIndex;
      if (!IndexToProviderIndex(index, out providerIndex, out inProviderIndex)) {
        throw new IndexOutOfRangeException();
      }
      return wrappers[providerIndex].GetRelation(inProviderIndex);
    }

    public IProjectGraph Graph {
      get { return graph; }
      set {
        graph = value;
        // Sources added later through AddProviderWrapper are not given this graph.
        foreach (IArtifactEnumerable wrapper in wrappers) {
          wrapper.Graph = value;
        }
      }
    }

    /// <summary>
    /// Counts only the loaded prefix: it adds the fetched counts of the leading sources and stops
    /// at the first source that is not fetched or only partly fetched. With counts 3 and 5 and
    /// fetched counts 3 and 2, the result is 5 and a third source is not looked at.
    /// </summary>
    public int FetchedCount {
      get {
        int count = 0;
        foreach (IArtifactEnumerable wrapper in wrappers) {
          if (!wrapper.FetchCalled) {
            break;
          }
          count += wrapper.FetchedCount;
          if (wrapper.FetchedCount < wrapper.Count) {
            break;
          }
        }
        return count;
      }
    }

    /// <summary>
    /// True as soon as any one source has been fetched.
    /// </summary>
    public bool FetchCalled {
      get {
        foreach (IArtifactEnumerable wrapper in wrappers) {
          if (wrapper.FetchCalled) {
            return true;
          }
        }
        return false;
      }
    }

    #region ICollection<Artifact> Members

    /// <summary>
    /// The first Add reuses the last source if it is a modifiable ArtifactEnumerable; otherwise it
    /// appends a new empty list-backed one whose start is this composite's Start. All later items
    /// go to that same target.
    /// </summary>
    void ICollection<Artifact>.Add(Artifact item) {
      if (lastCollection == null) {
        lastCollection = wrappers[wrappers.Count - 1] as ArtifactEnumerable;
        if (lastCollection == null || !lastCollection.Modifiable) {
          lastCollection = new ArtifactEnumerable(new List<Artifact>(), Start);
          wrappers.Add(lastCollection);
        }
      }
      ((ICollection<Artifact>) lastCollection).Add(item);
    }

    void ICollection<Artifact>.Clear() {
      throw new NotSupportedException("ArtifactEnumerable is r/o now");
    }

    bool ICollection<Artifact>.Contains(Artifact item) {
      foreach (IArtifactEnumerable wrapper in wrappers) {
        if (wrapper.Contains(item)) {
          return true;
        }
      }
      return false;
    }

    void ICollection<Artifact>.CopyTo(Artifact[] array, int arrayIndex) {
      // Writes from arrayIndex until the array ends or Count items have been copied, whichever
      // comes first, each item through GetArtifact.
      for (int i = arrayIndex; i < array.Length; i++) {
        if (i - arrayIndex >= ((ICollection<Artifact>) this).Count) {
          return;
        }
        array[i] = ((IArtifactEnumerable) this).GetArtifact(i - arrayIndex);
      }
    }


    bool ICollection<Artifact>.Remove(Artifact item) {
      throw new NotSupportedException("ArtifactEnumerable is r/o now");
    }

    /// <summary>
    /// Summing each source's Count can make lazy sources fetch in order to learn their size.
    /// </summary>
    int ICollection<Artifact>.Count {
      get {
        int count = 0;
        foreach (IArtifactEnumerable wrapper in wrappers) {
          count += wrapper.Count;
        }
        return count;
      }
    }

    bool ICollection<Artifact>.IsReadOnly {
      get { return true; }
    }

    #endregion

    #region IEnumerable<Artifact> Members

    IEnumerator<Artifact> IEnumerable<Artifact>.GetEnumerator() {
      return new Enumerator(this);
    }

    #endregion

    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator() {
      return ((IEnumerable<Artifact>)this).GetEnumerator();
    }

    #endregion
  }
}
