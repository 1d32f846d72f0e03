/*
 * Serves the artifacts connected to a start artifact as an indexed, lazily filled collection. The
 * constructor picks one of three modes: a fixed list supplied up front, a natural provider that
 * returns the whole set in one call, or a paged provider that loads one page at a time and leaves
 * null slots for pages not yet loaded. Every read goes through Fetch, which loads what the index
 * needs and reports whether the index exists. GetArtifact then stamps the start as parent, and the
 * graph if one is set, on the artifact it returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.Core.Util {
  public class ArtifactEnumerable : IArtifactEnumerable {
    /// <summary>
    /// Lazy enumerator: each MoveNext asks Fetch for the next index and stops for good at the first
    /// index that does not exist.
    /// </summary>
    internal class Enumerator : IEnumerator<Artifact> {
      internal int Index {
        get { return index; }
      }

      private int index = -1;
      private bool finished;
      private ArtifactEnumerable owner;

      public Enumerator(ArtifactEnumerable owner) {
        this.owner = owner;
      }

      #region IEnumerator<Artifact> Members

      Artifact IEnumerator<Artifact>.Current {
        get { return owner.GetArtifact(Index); }
      }

      void IDisposable.Dispose() {
        owner = null;
      }

      #endregion

      #region IEnumerator Members

      bool IEnumerator.MoveNext() {
        if (finished) {
          return false;
        }
        index++;
        finished = !owner.Fetch(Index);
        return !finished;
      }

      void IEnumerator.Reset() {
        index = -1;
        finished = false;
      }

      object IEnumerator.Current {
        get { return owner.GetArtifact(Index); }
      }

      #endregion
    }

    public Artifact this[int index] {
      get { return GetArtifact(index); }
    }

    private readonly List<Artifact> artifacts = new List<Artifact>();
    private readonly List<RelationType> relTypes = new List<RelationType>();
    private readonly ArtifactProviderNatural providerNatural;
    private readonly ArtifactProviderNaturalPaged providerPaged;
    private readonly Artifact start;
    /// <summary>
    /// -1 means the size is not known yet; each provider sets it on its first load.
    /// </summary>
    private int total = -1;
    private bool fetchCalled;

    /// <summary>
    /// List mode copies the items, knows its size at once, counts as already fetched and tags every
    /// item with the Natural relation type.
    /// </summary>
    public ArtifactEnumerable(ICollection<Artifact> artifacts, Artifact start) {
      this.artifacts.AddRange(artifacts);
      total = artifacts.Count;
      foreach (Artifact art in artifacts) {
        relTypes.Add(RelationType.Natural);
      }
      this.start = start;
      fetchCalled = true;
    }

    public ArtifactEnumerable(ArtifactProviderNatural natural, Artifact start) {
      providerNatural = natural;
      this.start = start;
    }

    public ArtifactEnumerable(ArtifactProviderNaturalPaged providerPaged, Artifact start) {
      this.providerPaged = providerPaged;
      this.start = start;
    }

    public Artifact Start {
      get { return start; }
    }

    public IProjectGraph Graph { get; set; }

    public int FetchedCount {
      get { return artifacts.Count; }
    }

    public bool FetchCalled {
      get { return fetchCalled; }
    }

    public bool Modifiable {
      get { return providerNatural == null && providerPaged == null; }
    }

    public Artifact GetArtifact(int index) {
      if (!Fetch(index)) {
        throw new IndexOutOfRangeException("" + index);
      }
      Artifact artifact = artifacts[index];
      if (artifact != null) {
        if (Graph != null) {
          artifact.Graph = Graph;
        }
        artifact.Parent = start;
      }
      return artifact;
    }

    public RelationType GetRelationType(int index) {
      if (!Fetch(index)) {
        throw new IndexOutOfRangeException("" + index);
      }
      return relTypes[index];
    }

    public Relation GetRelation(int index) {
      if (!Fetch(index)) {
        throw new IndexOutOfRangeException("" + index);
      }
      throw new NotImplementedException("Come on, do you need it?");
    }

    /// <summary>
    /// Returns whether the index exists and loads it first if needed. A filled slot answers at
    /// once. A null slot, or an index past the loaded list, goes to the active provider, and in
    /// list mode such an index does not exist. Backend errors are logged with the start artifact
    /// and then rethrown.
    /// </summary>
    private bool Fetch(int index) {
      if (index < 0) {
        throw new IndexOutOfRangeException("Negative index in fetch: " + index);
      }
      if (artifacts.Count - 1 >= index && artifacts[index] != null) {
        return true;
      }
      try {
        if (providerNatural != null) {
          return FetchNatural(index);
        }
        if (providerPaged != null) {
          return FetchNaturalPaged(index);
        }
      }
      catch (BackendException e) {
        Logging.Error(e, "while retrieving " + start);
        throw;
      }
      return false;
    }

    private bool FetchNatural(int index) {
      fetchCalled = true;
      // The natural provider is asked only once. A null answer fixes the size at 0, and later
      // calls just compare the index with total.
      if (total < 0) {
        Artifact[] fetched = providerNatural.GetConnected(start);
        if (fetched == null) {
          total = 0;
          return false;
        }
        fetched = Unique(fetched);

        artifacts.AddRange(fetched);
        for (int i = 0; i < artifacts.Count; i++)
          relTypes.Add(RelationType.Natural);
        total = artifacts.Count;
      }
      return index < total;
    }

    /// <summary>
    /// Returns arr itself when it has no duplicates and otherwise a new array of the distinct
    /// elements, compared with the dictionary's default equality.
    /// </summary>
    public static T[] Unique<T>(T[] arr)
    {
      Dictionary<T, bool> dict = new Dictionary<T, bool>();
      foreach (T el in arr)
      {
        if (!dict.ContainsKey(el)) dict[el] = true;
      }
      if (arr.Length == dict.Count) return arr;
      T[] uniq = new T[dict.Count];
      dict.Keys.CopyTo(uniq, 0);
      return uniq;
    }

    private bool FetchNaturalPaged(int index) {
      if (index < artifacts.Count - 1 && artifacts[index] != null) {
        fetchCalled = true;
        return true;
      }
      if (providerPaged == null) {
        throw new InvalidOperationException();
      }
      // With PageSize 10 and index 23 this gives page 2, which covers indexes 20 to 29.
      int page = index/providerPaged.PageSize;
      int pageFirstIndex = page*providerPaged.PageSize;
      // A page counts as loaded when its first slot is filled, so an index inside it is answered
      // from the list without asking the provider.
      bool loadedAlready = pageFirstIndex < artifacts.Count && artifacts[pageFirstIndex] != null;
      if (loadedAlready) {
        return index < artifacts.Count;
      }
      Artifact[] fetched = providerPaged.GetConnected(start, page);
      if (fetched == null) {
        return false;
      }
      fetched = Unique(fetched);
      // The total is read again after each page load; a page that starts at or beyond it does not
      // exist.
      total = providerPaged.GetConnectedCount(start);
      if (pageFirstIndex >= total) {
        return false;
      }
      int pageLastIndex = (page + 1)*providerPaged.PageSize - 1;
      // Clips the last page to the total: with 25 items, page 2 ends at index 24.
      if (pageLastIndex >= total) {
        pageLastIndex = total - 1;
      }

      //Debug: Anzahl der insgesamt angeforderten ergebnisse stimmt nicht
      if (fetched.Length < (pageLastIndex - pageFirstIndex + 1)) {
        // A short page shrinks the size to what arrived, so 3 items on page 2 make total 23 and
        // the page end 22.
        total = pageFirstIndex + fetched.Length;
        pageLastIndex = total -1;
      }

      // Pads with null slots so the page can be written at its own indexes; earlier pages that
      // were never loaded stay null.
      while (artifacts.Count < pageLastIndex + 1) {
        artifacts.Add(null);
        relTypes.Add(null);
      }
      for (int i = 0; i < pageLastIndex - pageFirstIndex + 1; i++) {
        artifacts[pageFirstIndex + i] = fetched[i];
        relTypes[pageFirstIndex + i] = RelationType.Natural;
      }
      fetchCalled = true;
      return index < total;
    }

    #region ICollection<Artifact> Members

    void ICollection<Artifact>.Add(Artifact item) {
      if (!Modifiable) {
        throw new NotSupportedException();
      }
      artifacts.Add(item);
      total = artifacts.Count;
      relTypes.Add(RelationType.Natural);
    }

    void ICollection<Artifact>.Clear() {
      throw new NotSupportedException("ArtifactEnumerable is r/o now");
    }

    bool ICollection<Artifact>.Remove(Artifact item) {
      throw new NotSupportedException("ArtifactEnumerable is r/o now");
    }

    bool ICollection<Artifact>.Contains(Artifact item) {
      // Only natural mode supports Contains, and Fetch(0) loads its whole set before the search.
      if (providerNatural != null) {
        Fetch(0);
        return artifacts.Contains(item);
      }
      else {
        throw new NotImplementedException();
      }
    }

    void ICollection<Artifact>.CopyTo(Artifact[] array, int arrayIndex) {
      // The empty loop fetches every index up to Count, which fills paged slots, and stops at the
      // first index that is missing.
      for (int i = 0; i < ((ICollection<Artifact>) this).Count && Fetch(i); i++) {
      }
      if (Graph != null) {
        foreach (Artifact item in artifacts) {
          if (item != null) {
            item.Graph = Graph;
            item.Parent = start;
          }
        }
      }
      artifacts.CopyTo(array, arrayIndex);
    }

    int ICollection<Artifact>.Count {
      get {
        // An unknown size triggers a first fetch; for the paged provider this loads page 0 and
        // reads the total. If the size is still unknown after that, 0 is reported.
        if (total < 0) {
          Fetch(0);
        }
        if (total < 0) {
          return 0;
        }
        return total;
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
      return ((IEnumerable<Artifact>) this).GetEnumerator();
    }

    #endregion

    public override string ToString() {
      return string.Format("ArtifactEnumerable[{0}], {1}:{2}", start, providerNatural, providerPaged);
    }
  }
}
