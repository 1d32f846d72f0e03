/*
 * Static helpers that read attributes from PExplorer artifacts and turn them, one at a time or
 * over a collection, into mapping items for the tag and server clouds. They also provide type-name
 * probes, load checks and a word-aware string cropper. Attribute types are resolved lazily through
 * AttributeRegistry, which uses the graph of the view passed to Init when there is one and the
 * shared registry otherwise. Each type is cached in a static field after its first lookup. The
 * extractors build on ExtractAttribute, and most item builders stamp their result with
 * ExtractDate.
 */
using System;
using System.Collections.Generic;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.Collections;

namespace Evderen.PExplorer.CloudPluginBase
{
    /// <summary>
    /// Knows how to handle PExplorer artifacts. Extracts
    /// attributes from artifacts and makes further operations
    /// with the information needed.
    /// </summary>
    public static class ArtifactProcessor
    {
        #region -- Private fields --

        #region -- Knowledge about core objects

        /// <summary>
        /// Separators CropStringByWords may cut at; the last occurrence of any of them in the whole
        /// string becomes the cut point.
        /// </summary>
        private static char[] seps = new char[] { ' ', '_', '/', '\\', '\'', '.', ',' };
        /// <summary>
        /// Set only by Init; Graph reads it, so Graph must not be read before Init has run.
        /// </summary>
        private static CloudPluginBaseArtifactView view;
        // Tells without reading view whether Init ran; reading view loads the WPF view types.
        private static bool hasView;
        
        #endregion

        #region -- Cache for perfomance --  

        /// <summary>
        /// Filled lazily by the matching property below and never looked up again, so the registry
        /// in effect at the first read is the one that counts.
        /// </summary>
        private static AttributeType htmlAttributeType;
        private static AttributeType plainTextAttributeType;
        private static AttributeType dateUpdatedAttributeType;
        private static AttributeType descriptionAttributeType;
        private static AttributeType deliciousTagCountAttributeType;        
        #endregion
        
        #endregion

        /// <summary>
        /// Turns one artifact into a result; ExtractFromCollection calls it for each artifact
        /// walked and drops null results.
        /// </summary>
        public delegate T ExtractionDelegate<T>(Artifact a);

        /// <summary>
        /// Should run before any attribute type property is first read if the graph's registry is
        /// wanted, because those properties keep whatever they found first.
        /// </summary>
        public static void Init(CloudPluginBaseArtifactView View)
        {
            view = View;
            hasView = true;
        }

        #region -- Properties --        

        private static IProjectGraph Graph 
        {
            get { return view.Graph; }
        }

        /// <summary>
        /// The graph's registry; without a tag cloud view (server cloud alone, headless use) the
        /// shared registry that every graph uses.
        /// </summary>
        private static AttributeTypesRegistry AttributeRegistry
        {
            // The choice is made on every read, but each cached type property reads this only
            // once.
            get { return hasView ? GraphRegistry() : AttributeTypesRegistry.Instance; }
        }

        // Not inlined, so the view's types load only when a view is set.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static AttributeTypesRegistry GraphRegistry()
        {
            return Graph.AttributeRegistry;
        }

        #region -- Cached properties --

        /// <summary>
        /// Looks up "html" once and keeps it; later reads return the cached type even if Init has
        /// since changed which registry AttributeRegistry returns.
        /// </summary>
        public static AttributeType HtmlAttributeType
        {
            get
            {
                if (htmlAttributeType == null)
                {
                    htmlAttributeType = AttributeRegistry.ForName("html");
                }
                return htmlAttributeType;
            }
        }
        public static AttributeType PlainTextAttributeType
        {
            get
            {
                if (plainTextAttributeType == null)
                {
                    plainTextAttributeType = AttributeRegistry.ForName("PlainText");
                }
                return plainTextAttributeType;
            }
        }
               
        public static AttributeType DateUpdatedAttributeType
        {
            get
            {
                if (dateUpdatedAttributeType == null)
                {
                    dateUpdatedAttributeType = AttributeRegistry.ForName("DateUpdated");
                }
                return dateUpdatedAttributeType;
            }
        }
        public static AttributeType DescriptionAttributeType
        {
            get
            {
                if (descriptionAttributeType == null)
                {
                    descriptionAttributeType = AttributeRegistry.ForName("Description");
                }
                return descriptionAttributeType;
            }
        }
               
        /// <summary>
        /// Registered under the name "Count"; ExtractDeliciousRoot casts its value to int.
        /// </summary>
        public static AttributeType DeliciousTagCountAttributeType
        {
            get
            {
                if (deliciousTagCountAttributeType == null)
                {
                    deliciousTagCountAttributeType = AttributeRegistry.ForName("Count");
                }
                return deliciousTagCountAttributeType;
            }
        }
        #endregion
        #endregion
          
        #region -- High-level extraction functions --
        /// <summary>
        /// Extracts an attribute value from Artifact
        /// </summary>
        public static object ExtractAttribute(Artifact a, AttributeType t)
        {
            // A null artifact yields null rather than an error.
            if (a != null)
            {
                AttributeValue v = a[t];
                // The value counts only if its type has the same name as the one asked for and it
                // carries a value; otherwise null, so callers can treat null as "attribute
                // absent".
                if (v.Type != null && v.Type.Name == t.Name && v.Value != null)
                {
                    return v.Value;
                }
            }
            return null;
        }
        /// <summary>
        /// Extracts Title and Description attributes of the artifact and 
        /// encapsules it into TilteDescriptionMappingItem       
        /// </summary>
        public static TilteDescriptionMappingItem ExtractTitleAndDescription(Artifact a)
        {
            // The artifact must not be null, because its Name is read before any check. For
            // example, name "Foo" with description "bar" gives "Foo bar", and an empty description
            // leaves "Foo".
            String tit = a.Name;
            String descr = (String)ArtifactProcessor.ExtractAttribute(a, ArtifactProcessor.DescriptionAttributeType);
            if (!String.IsNullOrEmpty(descr))
            {
                tit += " " + descr;
            }            
            return new TilteDescriptionMappingItem(tit,ExtractDate(a));
        }
        /// <summary>
        /// Extracts Text attribute of the article
        /// </summary>
        /// <param name="a">Artifact</param>
        /// <returns>Text attribute of the artifact</returns>
        public static TextMappingItem ExtractText(Artifact a)
        {
            // A missing or empty plain text gives null, which ExtractFromCollection then skips.
            String str = (String)ArtifactProcessor.ExtractAttribute(a, ArtifactProcessor.PlainTextAttributeType);
            if (String.IsNullOrEmpty(str))
            {
                return null;
            }
            return new TextMappingItem(str, ExtractDate(a));
        }
        /// <summary>
        /// Extracts all DeliciousRoot children from the collection and 
        /// encapsules all attributes into DeliciousRootMappingItem 
        /// </summary>
        public static DeliciousRootMappingItem ExtractDeliciousRoot(IArtifactEnumerable col)
        {
            // Null or empty input gives null; a collection with no qualifying tags gives an item
            // with two empty lists.
            if (col == null || col.Count == 0)
            {
                return null;
            }
            List<String> tags = new List<string>(col.Count);
            List<int> counts = new List<int>(col.Count);
            // Walks the whole collection with foreach, without the FetchedCount limit the other
            // collection extractors use.
            foreach (Artifact a in col)
            {
                if (a != null && IsDeliciousTag(a))
                {
                    // Only Delicious tag artifacts that carry a count are kept. Tag and count are
                    // added together, so index i of one list matches index i of the other. The
                    // count must be a boxed int or the cast throws.
                    object count = ExtractAttribute(a, DeliciousTagCountAttributeType);
                    if (count != null)
                    {
                        tags.Add(a.Name);
                        counts.Add((int)count);
                    }
                }
            }
            return new DeliciousRootMappingItem(tags, counts);
        }
        /// <summary>
        /// Extracts server name from the artifac URI
        /// </summary>

        public static String ExtractServer(Artifact a)
        {
            Uri uri;
            try
            {
                // new Uri throws for a null, relative or malformed string; the catch logs it and
                // returns an empty string, which the collection overload treats as no server.
                uri = new Uri(a.Uri);
                return uri.Host;
            }
            catch (Exception ex)
            {
                String msg = string.Format("[TagCloud.ArtifactProcessor] - Artifact with wrong URI: {0}", a);
                Logging.Error(ex, msg);
                return "";
            }
        }
        /// <summary>
        /// Extracts all server uris from the collection.
        /// </summary>
        /// <returns>List of server URIs</returns>

        public static ServersTagMappingItem ExtractServer(IArtifactEnumerable col, int max)
        {
            if (col == null)
            {
                return null;
            }
            List<String> res = new List<string>();
            List<long> dates = new List<long>();
            List<int> freqs = new List<int>();

            IEnumerator<Artifact> en = col.GetEnumerator();
            
            // freq is a rank weight: the first artifact walked gets 10, the next 9, and from the
            // eleventh on 0, held there by Math.Max.
            int count = 0, freq = 10;

            // Stops at max, at FetchedCount or at the end of the enumerator, whichever comes
            // first.
            while (count < max && count < col.FetchedCount && en.MoveNext())
            {
                // A null artifact ends the walk; the artifacts after it are not looked at.
                if (en.Current == null) break;

                String str = ExtractServer(en.Current);
                if (!string.IsNullOrEmpty(str))
                {
                    res.Add(str);
                    dates.Add(ExtractDate(en.Current).Ticks);
                    freqs.Add(Math.Max(freq, 0));
                }
                // count and freq advance even when an artifact gives no server, so it still uses
                // up a slot and a weight. For example, if the second of three has a bad URI, the
                // result holds weights 10 and 8.
                count++;
                freq--;
            }

            // The three lists stay parallel: entry i of each belongs to the same artifact.
            return new ServersTagMappingItem(res, dates, freqs);
        }

        /// <summary>
        /// Extracts all artifacts from the collection and encapsules them into
        /// a collection of <c>Res</c> structures.
        /// </summary>

        public static List<Res> ExtractFromCollection<Res, dRes>(IArtifactEnumerable col, int max, ExtractionDelegate<dRes> extr)
            where dRes : Res
        {
            if (col == null)
            {
                return null;
            }
            // Capacity is the most items the loop below can add.
            var res = new List<Res>(Math.Min(max, col.FetchedCount));
            IEnumerator<Artifact> en = col.GetEnumerator();
            // Same three limits as the server walk: FetchedCount, max and the end of the
            // enumerator, with a null artifact also ending it.
            for (int i = 0; i < col.FetchedCount && i < max && en.MoveNext(); i++)
            {
                if (en.Current == null) break;

                dRes r = extr(en.Current);
                // Null results are dropped, so the list can be shorter than the number of
                // artifacts walked.
                if (!Object.ReferenceEquals(null, r))
                {
                    res.Add(r);
                }
            }
            return res;
        }

        #endregion

        #region -- Artifact properties --
        public static DateTime ExtractDate(Artifact a)
        {
            // A missing DateUpdated falls back to the current time, so undated artifacts look
            // newest. A present value must be a boxed DateTime or the cast throws.
            object date = ArtifactProcessor.ExtractAttribute(a, ArtifactProcessor.DateUpdatedAttributeType);
            if (date != null)
            {
                return (DateTime)date;
            }
            return DateTime.Now;
        }

        #endregion

        #region -- Functions for artifact kind probing --

        /// <summary>
        /// Checks if the artifact type is acceptable for caching.
        /// </summary>
        public static bool IsCachable(Artifact a)
        {
            // Exact, case-sensitive comparisons on the type name, so a.Type must not be null;
            // desktop search types are recognised through ArtifactTypes.IsDesktopSearch.
            return a.Type.Name == "EVDEREN::P-Navigator::Query" ||
                a.Type.Name == "EVDEREN::P-Navigator::IncomingLinkSearch" ||
                a.Type.Name == "EVDEREN::P-Navigator::OutgoingLinkSearch" ||
                a.Type.Name == "EVDEREN::P-Navigator::IncomingLink" ||
                a.Type.Name == "EVDEREN::P-Navigator::OutgoingLink" ||
                a.Type.Name == "EVDEREN::P-Navigator::SameDomain" ||
                a.Type.Name == "EVDEREN::P-Navigator::SameDomainSearch" ||
                                
                a.Type.Name == "EVDEREN::P-Navigator::PagesRoot" ||

                a.Type.Name == "EVDEREN::P-Navigator::Favorites::InternetExplorer::Root" ||
                a.Type.Name == "EVDEREN::P-Navigator::Favorites::InternetExplorer::Folder" ||
                a.Type.Name == "EVDEREN::P-Navigator::Favorites::Firefox::Root" ||
                a.Type.Name == "EVDEREN::P-Navigator::Favorites::Firefox::Folder" ||
                a.Type.Name == "EVDEREN::P-Navigator::Delicious::Tag" ||
                
                Evderen.PExplorer.Types.ArtifactTypes.IsDesktopSearch(a.Type.Name) ||
                a.Type.Name == "EVDEREN::P-Navigator::Desktop::OutboundLinks";
        }
        /// <summary>
        /// Checks if the page holder should be processed in the
        /// general case fashion (without server cloud)
        /// </summary>
        public static bool IsGeneralCasePageHolder(Artifact a)
        {
            // Same set as IsCachable except OutgoingLink, PagesRoot, Delicious::Tag and
            // Desktop::OutboundLinks.
            return a.Type.Name == "EVDEREN::P-Navigator::Query" ||
                a.Type.Name == "EVDEREN::P-Navigator::IncomingLinkSearch" ||
                a.Type.Name == "EVDEREN::P-Navigator::OutgoingLinkSearch" ||
                a.Type.Name == "EVDEREN::P-Navigator::IncomingLink" ||
                a.Type.Name == "EVDEREN::P-Navigator::SameDomain" ||
                a.Type.Name == "EVDEREN::P-Navigator::SameDomainSearch" ||                

                a.Type.Name == "EVDEREN::P-Navigator::Favorites::InternetExplorer::Root" ||
                a.Type.Name == "EVDEREN::P-Navigator::Favorites::InternetExplorer::Folder" ||
                a.Type.Name == "EVDEREN::P-Navigator::Favorites::Firefox::Root" ||
                a.Type.Name == "EVDEREN::P-Navigator::Favorites::Firefox::Folder" ||

                Evderen.PExplorer.Types.ArtifactTypes.IsDesktopSearch(a.Type.Name);
        }
        public static bool IsPage(Artifact a)
        {
            return a.Type.Name == "EVDEREN::P-Navigator::Page" ||
                a.Type.Name == "EVDEREN::P-Navigator::Desktop::File";
        }
        public static bool IsSearchFolder(Artifact a)
        {
            return a.Type.Name == "EVDEREN::P-Navigator::Query" ||
                a.Type.Name == "EVDEREN::P-Navigator::Desktop::Search";
        }
        public static bool IsOutboundLinks(Artifact a)
        {
            return a.Type.Name == "EVDEREN::P-Navigator::OutgoingLink" ||
                a.Type.Name == "EVDEREN::P-Navigator::Desktop::OutboundLinks";
        }
        public static bool IsSearchRoot(Artifact a)
        {
            return a.Type.Name == "EVDEREN::P-Navigator::Searches";
        }
        public static bool IsDeliciousRoot(Artifact a)
        {
            return a.Type.Name == "EVDEREN::P-Navigator::Delicious::Root";
        }
        public static bool IsDeliciousTag(Artifact a)
        {
            return a.Type.Name == "EVDEREN::P-Navigator::Delicious::Tag";
        }
        public static bool IsPagesRoot(Artifact a)
        {
            return a.Type.Name == "EVDEREN::P-Navigator::PagesRoot";
        }
        public static bool IsRoot(Artifact a)
        {
            // The top of the artifact tree is recognised by the type name "root"; FindSearchFolder
            // uses this to stop climbing.
            return a.Type.Name == "root";
        }
        /// <summary>
        /// Finds the first parent of the specified element that is actually 
        /// query/desktop search.
        /// </summary>
        /// <param name="a">Element to analyze</param>
        /// <returns>Search folder</returns>
        public static Artifact FindSearchFolder(Artifact a)
        {
            Artifact query = a;
            // Climbs parent by parent, starting from a itself, until a search folder is reached;
            // it stops early at a root-typed artifact or at one with no parent.
            while (!ArtifactProcessor.IsSearchFolder(query))
            {
                if (ArtifactProcessor.IsRoot(query) || query.Parent == null)
                {
                    break;
                }
                query = query.Parent;
            }
            // Only a root-typed stop gives null. If the climb ended at a parentless artifact of
            // another type, that artifact is returned even though it is not a search folder.
            if (!ArtifactProcessor.IsRoot(query))
            {
                return query;
            }
            return null;
        }
        /// <summary>
        /// Artifacts in search results {1..11}:
        /// (1-10) or (11) are already loaded, fetch (12) - (11,12)
        /// </summary>
        public static void FetchNextResultPage(Artifact a)
        {
            // Selects children through PLinq.Take with bounds one and two past FetchedCount and
            // queues them in the graph's cache as a user-kind update; a.Graph and its cache must
            // not be null.
            var coll = PLinq.Take<Artifact>(a.Children, a.Children.FetchedCount + 1, a.Children.FetchedCount + 2);
             a.Graph.MyCache.Enqueue(coll, Evderen.PExplorer.Core.BackendInterfaces.ElementUpdateKind.User, 0, false);
        }
        public static bool PageLoaded(Artifact a)
        {
            // Without a graph or cache only the attribute itself is checked; with a cache, the
            // plain text must also be held there.
            if (a.Graph != null && a.Graph.MyCache != null)
            {
                Evderen.PExplorer.Core.BackendInterfaces.CacheFacade cache = a.Graph.MyCache;
                if (!cache.IsInCache(a, ArtifactProcessor.PlainTextAttributeType))
                {
                    return false;
                }
            }

            return ArtifactProcessor.ExtractAttribute(a, ArtifactProcessor.PlainTextAttributeType) != null;
        }
        public static bool ServerPageLoaded(Artifact a)
        {
            if (a.Children != null)
            {
                // Only children already fetched are checked; a child named "Outbound links" whose
                // Children is not null marks the server page as loaded.
                for (int i = 0; i < a.Children.FetchedCount; i++)
                {
                    if (a.Children[i].Name == "Outbound links" && a.Children[i].Children != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public static int CountLoadedPages(IArtifactEnumerable collection, int offset, int max)
        {
            if (collection == null)
            {
                return 0;
            }
            // max is an end position, not a count. With FetchedCount 20, offset 5 and max 10, the
            // items at positions 5 to 9 are checked, five in all. An offset at or past max checks
            // none.
            int end = Math.Min(max, collection.FetchedCount);
            int start = Math.Min(offset, collection.FetchedCount);
            IEnumerator<Artifact> enumerator = collection.GetEnumerator();
            int loadedCount = 0;
            for (int i = 0; i < end; i++)
            {
                // The enumerator is advanced for positions before start as well, so those items
                // are walked but not tested.
                enumerator.MoveNext();
                if (i >= start && enumerator.Current != null && ArtifactProcessor.PageLoaded(enumerator.Current))
                {
                    loadedCount++;
                }
            }
            return loadedCount;
        }
        public static int CountLoadedServerPages(IArtifactEnumerable collection, int offset, int max)
        {
            if (collection == null)
            {
                return 0;
            }
            // Same window as CountLoadedPages, testing ServerPageLoaded instead of PageLoaded.
            int end = Math.Min(max, collection.FetchedCount);
            int start = Math.Min(offset, collection.FetchedCount);
            IEnumerator<Artifact> enumerator = collection.GetEnumerator();
            int loadedCount = 0;
            for (int i = 0; i < end; i++)
            {
                enumerator.MoveNext();
                if (i >= start && enumerator.Current != null && ArtifactProcessor.ServerPageLoaded(enumerator.Current))
                {
                    loadedCount++;
                }
            }
            return loadedCount;
        }
        #endregion

        #region -- Misc --

        /// <summary>
        /// s must not be null; strings within the limit come back unchanged.
        /// </summary>
        public static string CropStringByWords(String s, int limit)
        {
            if (s.Length <= limit)
            {
                return s;
            }
            int index = 0, t;
            // Finds the last position of any separator in the whole string, not only within the
            // limit.
            foreach (var c in seps)
            {
                t = s.LastIndexOf(c);
                if (t > index)
                {
                    index = t;
                }
            }
            // No separator after position 0, so the string is cut hard at limit characters.
            if (index == 0)
            {
                return s.Substring(0, limit);
            }
            // Cuts at the separator, which is left out of the result.
            if (index < limit)
            {
                return s.Substring(0, index);
            }
            // The separator still lies past the limit, so everything from it on is dropped and the
            // shorter string is tried again. For example, "alpha beta gamma" with limit 8 becomes
            // "alpha beta", then "alpha".
            return CropStringByWords(s.Substring(0, index), limit);
        }

        #endregion
    }        
}   
