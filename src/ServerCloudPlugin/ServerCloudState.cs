/*
 * Holds a server cloud's display settings per artifact and remembers them in a static dictionary
 * keyed by the artifact's URI. GetStateFor returns the remembered state or a new default chosen by
 * the kind of artifact, then refreshes its title, loading text and artifact. SaveState stores a
 * state under its artifact's URI, replacing any earlier one. The two subclasses here differ only
 * in the defaults they pass to the base constructor.
 */
using System;
using System.Collections.Generic;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.TagCloudPlugin.CloudPluginBase.Utils;
using System.Windows;
using System.Resources;
using Evderen.PExplorer.TagCloudPlugin.Properties;
using Evderen.PExplorer.CloudPluginBase;
using Evderen.PExplorer.TagCloudPlugin;

namespace Evderen.PExplorer.ServerCloudPlugin
{
    class ServerCloudState
    {
        public Artifact artifact;
        public int tagCount, pagesCount;
        public string pagesText;
        public SortOrder.Mode sortMode;
        public string msgTitle, ldText;
        public Visibility pagesVisible;
        
        /// <summary>
        /// The dictionary is static and public, so every view shares the same set of states.
        /// </summary>
        public static Dictionary<string, ServerCloudState> savedStates = new Dictionary<string, ServerCloudState>();
        public ServerCloudState(int tagCount, int pagesCount, SortOrder.Mode sortMode, string msgTitle, string ldText, Visibility pagesVisible) : this(tagCount, pagesCount, sortMode, msgTitle, ldText, pagesVisible, "Servers Analyzed")
        { }
        public ServerCloudState(int tagCount, int pagesCount, SortOrder.Mode sortMode, string msgTitle, string ldText, Visibility pagesVisible, string pagesText)
        {
            this.tagCount = tagCount;
            this.pagesCount = pagesCount;
            this.sortMode = sortMode;
            this.msgTitle = msgTitle;
            this.ldText = ldText;
            this.pagesVisible = pagesVisible;
            this.pagesText = pagesText;
        }

        public static ServerCloudState GetStateFor(Artifact a)
        {
            ServerCloudState state = null;
            if (!savedStates.TryGetValue(a.Uri, out state))
            {
                // The first matching kind wins, so the order of the checks matters. A folder
                // outside any search gets the pages-root defaults before the cachable and page
                // checks are tried.
                if (ArtifactProcessor.IsDeliciousRoot(a))
                    state = new DeliciousRootServerState();
                else if (ArtifactProcessor.IsSearchRoot(a))
                    state = new SearchesRootServerState();
                else if (ArtifactProcessor.FindSearchFolder(a) == null)
                    state = new PagesRootServerState();
                else if (ArtifactProcessor.IsCachable(a))
                    state = new CachableServerState();
                else if (ArtifactProcessor.IsPage(a))
                    state = new PageServerState();
            }
            // This runs for saved states too, and because the dictionary holds the same object,
            // these fields change in the cache as well. A 75-character name is cropped by
            // CropStringByWords at 60 and gets an ellipsis.
            state.msgTitle = ArtifactProcessor.CropStringByWords(a.Name, 60) + (a.Name.Length > 60 ? "..." : "");
            state.ldText = "Building...";
            state.artifact = a;
            return state;
        }
        public static void SaveState(ServerCloudState state)
        {
            if (state == null || state.artifact == null)
                return;
            // Remove followed by Add replaces an existing entry; a null state, or one without an
            // artifact, is ignored.
            if (savedStates.ContainsKey(state.artifact.Uri))
                savedStates.Remove(state.artifact.Uri);
            savedStates.Add(state.artifact.Uri, state);
        }
    }

    class SearchesRootServerState : ServerCloudState
    {
        /// <summary>
        /// Searches-root defaults: the tag limit and sort mode come from settings, the count is 1,
        /// and the pages line is visible and labelled Searches Analyzed.
        /// </summary>
        public SearchesRootServerState()
            : base(SCSettings.Default.SCDefaultTagLimit, 1, SortOrder.StringToMode(SCSettings.Default.SCDefaultSortMode), "", "", Visibility.Visible, "Searches Analyzed")
        { }
    }

    class PagesRootServerState : ServerCloudState
    {
        /// <summary>
        /// These are the same defaults, but the pages line is collapsed and keeps the default
        /// Servers Analyzed label.
        /// </summary>
        public PagesRootServerState()
            : base(SCSettings.Default.SCDefaultTagLimit, 1, SortOrder.StringToMode(SCSettings.Default.SCDefaultSortMode), "", "", Visibility.Collapsed)
        { }
    }
}
