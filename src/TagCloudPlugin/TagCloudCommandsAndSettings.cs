/*
 * Commands, options and per-artifact control state for the tag cloud. Two partial commands,
 * Refresh and Save As, act on the TagCloudArtifactView set in MyView, while three search commands
 * turn a clicked word and the name of the enclosing search folder into a new query passed to the
 * frontend callback. TagCloudSettings exposes the cloud's options, some saved at once through
 * TCSettings.Default and some held only in memory, together with the tag colours and a lazily
 * built command table keyed by command text. DateManipulator tests tick values against windows
 * counted back from now. TagCloudControlState and its subclasses give each kind of artifact its
 * slider and sort setup, kept between visits in a static dictionary keyed by artifact Uri.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;



using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Core.Impl;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.CloudPluginBase;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.ServerCloudPlugin;

using BackendInterfaces = Evderen.PExplorer.Core.BackendInterfaces;
using FrontendInterfaces = Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Utils = Evderen.PExplorer.TagCloudPlugin.CloudPluginBase.Utils;

namespace Evderen.PExplorer.TagCloudPlugin
{
    /// <summary>
    /// MyView must be set before use; until then the command is disabled, and ExecuteOn would throw
    /// NullReferenceException.
    /// </summary>
    public class TagCloudRerfreshCommand : PartialCommand
    {
        private const string text = "Refresh";
        public override string Text
        {
            get { return text; }
        }

        /// <summary>
        /// Disabled while the view is hidden, otherwise enabled for any artifact, even one the
        /// plugin does not apply to; ExecuteOn filters that case.
        /// </summary>
        public override bool IsEnabledFor(Element item)
        {
            if (MyView == null || !MyView.ViewControl.IsVisible)
                return false;

            return item is Artifact;
        }

        /// <summary>
        /// Runs only for the artifact the view is showing, so a command sent for another selection
        /// does nothing.
        /// </summary>
        public override void ExecuteOn(Element item)
        {
            if (MyView.MyPlugin.AppliesTo(item) && MyView.Artifact.Equals(item))
                MyView.Refresh();
        }

        internal TagCloudArtifactView MyView { get; set; }
    }

    public class TagCloudSaveAsCommand : PartialCommand
    {
        private const string text = "Save As...";
        public override string Text
        {
            get { return text; }
        }

        /// <summary>
        /// Unlike Refresh, enabling is decided by whether the plugin applies to the item, not
        /// merely by its being an artifact.
        /// </summary>
        public override bool IsEnabledFor(Element item)
        {
            if (MyView == null || !MyView.ViewControl.IsVisible)
                return false;
            return MyView.MyPlugin.AppliesTo(item);
        }

        public override void ExecuteOn(Element item)
        {
            if (MyView.MyPlugin.AppliesTo(item) && MyView.Artifact.Equals(item))
                MyView.SaveAs();
        }

        internal TagCloudArtifactView MyView { get; set; }
    }

    /// <summary>
    /// Search must be set to the clicked word before ExecuteOn, since it is lowercased there and a
    /// null value throws NullReferenceException.
    /// </summary>
    public class CmdNewSearchExact : TagCloudSearchCommand
    {
        private const string text = "New search by this word";
        private readonly IProjectGraph Graph;
        private string searchQuery;
        private readonly BackendInterfaces.CacheFacade cacheFacade;
        private FrontendInterfaces.FrontendCallback callback;

        public string Search
        {
            get { return searchQuery; }
            set { searchQuery = value; }
        }

        public CmdNewSearchExact(IProjectGraph graph, FrontendInterfaces.FrontendCallback callback)
        {
            Graph = graph;
            // The graph must be a ProjectGraph; any other graph makes the as-cast null and the
            // Provider read throws NullReferenceException.
            cacheFacade = (Graph as ProjectGraph).Provider as BackendInterfaces.CacheFacade;
            this.callback = callback;
        }

        #region TagCloudSearchCommand Members

        public string Text
        {
            get { return text; }
        }

        public bool IsEnabledFor(Evderen.PExplorer.Core.Graph.Element item)
        {
            // Enabled only for single pages and cachable result holders; a null item fails the is
            // test and gives false.
            return (item is Artifact) && (ArtifactProcessor.IsPage(item as Artifact) || ArtifactProcessor.IsCachable(item as Artifact));
        }

        public void ExecuteOn(Evderen.PExplorer.Core.Graph.Element item)
        {
            Artifact folder = ArtifactProcessor.FindSearchFolder(item as Artifact);
            // The folder name is lowercased and padded with a space on each side, so "Cats Dogs"
            // becomes " cats dogs "; with no search folder the base query is empty.
            string searchFolder = folder != null ? " " + folder.Name.ToLower() + " " : "";

            RunSearchArgs rs = new RunSearchArgs(QueryHelper.NewExactSearch(searchFolder, searchQuery.ToLower()));
            // The new search takes the folder's own type name so it runs as the same kind of
            // search, falling back to the general query type when there is no folder.
            rs.SearchType = folder != null ? folder.Type.Name : "EVDEREN::P-Navigator::Query";

            callback.RunSearch(rs);
        }
        #endregion
    }

    public class CmdNewSearchAdd : TagCloudSearchCommand
    {
        private const string text = "New extended search";
        private readonly IProjectGraph Graph;
        private string searchQuery;
        private readonly BackendInterfaces.CacheFacade cacheFacade;
        private FrontendInterfaces.FrontendCallback callback;

        public string Search
        {
            get { return searchQuery; }
            set { searchQuery = value; }
        }

        public CmdNewSearchAdd(IProjectGraph graph, FrontendInterfaces.FrontendCallback callback)
        {
            Graph = graph;
            cacheFacade = (Graph as ProjectGraph).Provider as BackendInterfaces.CacheFacade;
            this.callback = callback;
        }

        #region TagCloudSearchCommand Members

        public string Text
        {
            get { return text; }
        }

        public bool IsEnabledFor(Evderen.PExplorer.Core.Graph.Element item)
        {
            return (item is Artifact) && (ArtifactProcessor.IsPage(item as Artifact) || ArtifactProcessor.IsCachable(item as Artifact));
        }

        public void ExecuteOn(Evderen.PExplorer.Core.Graph.Element item)
        {
            Artifact art = item as Artifact;
            NewExtendedSearch(art, searchQuery);
        }

        /// <summary>
        /// Same preparation as the exact search, but QueryHelper.AddWord builds the new query from
        /// the folder's words and the lowercased word.
        /// </summary>
        private void NewExtendedSearch(Artifact art, string search)
        {
            // Find the name of the search folder that holds the cachable artifact
            Artifact folder = ArtifactProcessor.FindSearchFolder(art);
            string searchFolder = folder != null ? " " + folder.Name.ToLower() + " " : "";

            search = search.ToLower();

            RunSearchArgs rs = new RunSearchArgs(QueryHelper.AddWord(searchFolder, search));
            rs.SearchType = folder != null ? folder.Type.Name : "EVDEREN::P-Navigator::Query";

            callback.RunSearch(rs);
        }
        #endregion
    }

    public class CmdNewSearchExcept : TagCloudSearchCommand
    {
        private const string text = "Exclude word from new search";
        private readonly IProjectGraph Graph;
        private string searchQuery;
        private readonly BackendInterfaces.CacheFacade cacheFacade;
        private FrontendInterfaces.FrontendCallback callback;

        public string Search
        {
            get { return searchQuery; }
            set { searchQuery = value; }
        }

        public CmdNewSearchExcept(IProjectGraph graph, FrontendInterfaces.FrontendCallback callback)
        {
            Graph = graph;
            cacheFacade = (Graph as ProjectGraph).Provider as BackendInterfaces.CacheFacade;
            this.callback = callback;
        }

        #region TagCloudSearchCommand Members

        public string Text
        {
            get { return text; }
        }

        public bool IsEnabledFor(Evderen.PExplorer.Core.Graph.Element item)
        {
            return (item is Artifact) && (ArtifactProcessor.IsPage(item as Artifact) || ArtifactProcessor.IsCachable(item as Artifact));
        }

        public void ExecuteOn(Evderen.PExplorer.Core.Graph.Element item)
        {
            Artifact art = item as Artifact;
            NewSearchExcept(art, searchQuery);
        }
        
        /// <summary>
        /// Builds the query with QueryHelper.ExcludeWord from the padded folder name and the
        /// lowercased word; Search must be set first.
        /// </summary>
        private void NewSearchExcept(Artifact art, string search)
        {
            // Find the name of the search folder that holds the cachable artifact
            Artifact folder = ArtifactProcessor.FindSearchFolder(art);
            string searchFolder = folder != null ? " " + folder.Name.ToLower() + " " : "";
            
            search = search.ToLower();
            if (string.IsNullOrEmpty(searchFolder))
                searchFolder = "";

            RunSearchArgs rs = new RunSearchArgs(QueryHelper.ExcludeWord(searchFolder, search));
            rs.SearchType = folder != null ? folder.Type.Name : "EVDEREN::P-Navigator::Query";

            callback.RunSearch(rs);
        }
        #endregion
    }

    /// <summary>
    /// Needs the owning view, whose Graph and Callback are handed to each search command when the
    /// command table is first built.
    /// </summary>
    public class TagCloudSettings : CloudSettings
    {
        private TagCloudArtifactView view;
        private Dictionary<string, TagCloudSearchCommand> _commands;

        private int minDisplayableDate;
        private int popupDelayTime = 550;

        private string[] deliciousTags;

        /// <summary>
        /// Read once when the instance is created; later changes to the stored sort mode reach this
        /// instance only through DefaultSortMode, which itself changes memory only.
        /// </summary>
        internal Utils.SortOrder.Mode defaultSortMode =
            Utils.SortOrder.StringToMode(Properties.TCSettings.Default.TCDefaultSortMode);

        /// <summary>
        /// Color bunch for the words contained inside AppInfo - e.g. searched words
        /// </summary>
        public Color SearchedTagBgClr;
        public Color DelicoiusTagClr;
        /// <summary>
        /// Color bunch for the regular tags.
        /// Weighted according to its rank
        /// </summary>
        public Color[] ColorLookup = new Color[5];

        public TagCloudSettings(TagCloudArtifactView view)
        {
            this.view = view;
            InitColors();
        }

        #region Commands

        /// <summary>
        /// The table is built on first read, so view.Graph and view.Callback must be usable by
        /// then.
        /// </summary>
        public Dictionary<string, TagCloudSearchCommand> Commands
        {
            get
            {
                if (_commands == null)
                    InitCommands();
                return _commands;
            }
        }

        /// <summary>
        /// _commands is assigned before the Add calls go through the Commands getter, so that
        /// getter sees a non-null table and does not build it again; keys are command texts, and
        /// two commands with the same text would throw ArgumentException.
        /// </summary>
        private void InitCommands()
        {
            _commands = new Dictionary<string, TagCloudSearchCommand>();

            TagCloudSearchCommand aded = new CmdNewSearchAdd(view.Graph, view.Callback);
            Commands.Add(aded.Text, aded);
            TagCloudSearchCommand exact = new CmdNewSearchExact(view.Graph, view.Callback);
            Commands.Add(exact.Text, exact);
            TagCloudSearchCommand exclude = new CmdNewSearchExcept(view.Graph, view.Callback);
            Commands.Add(exclude.Text, exclude);
        }
        #endregion Commands

        #region Appearence and behaviour settings
        /// <summary>
        /// Like the other setters backed by TCSettings, this one saves at once, so every change is
        /// written to the user settings right away.
        /// </summary>
        public override int MinTagSize
        {
            get { return Properties.TCSettings.Default.TCMinTagSize; }
            set
            {
                Properties.TCSettings.Default.TCMinTagSize = value;
                Properties.TCSettings.Default.Save();

            }
        }

        public override int MaxTagSize
        {
            get { return Properties.TCSettings.Default.TCMaxTagSize; }
            set
            {
                Properties.TCSettings.Default.TCMaxTagSize = value;
                Properties.TCSettings.Default.Save();
            }
        }

        public override int TagsUpperBound
        {
            get { return Properties.TCSettings.Default.TCTagsUpperBound; }
            set
            {
                Properties.TCSettings.Default.TCTagsUpperBound = value;
                Properties.TCSettings.Default.Save();
            }
        }

        /// <summary>
        /// Held only in memory and starts at 0; it is not read from or written to TCSettings.
        /// </summary>
        public int TagsLimit { get; set; }

        public int MinDisplayableDate
        {
            get { return minDisplayableDate; }
            set { minDisplayableDate = value; }
        }

        /// <summary>
        /// The way to access HtmlFetchDepth thru the object
        /// will be different than its access in XAML bindings. Reason: .NET restriction 
        /// whch does not allow to expose properties which belongs to some nested stuffed class
        /// </summary>
        public int HtmlFetchDepth { get; set; }

        /// <summary>
        /// Backed by TCMaxPagesToAnalyze; the view passes it to CountLoadedPages as the bound when
        /// counting loaded pages.
        /// </summary>
        public int MaxHtmlFetchDepth
        {
            get { return Properties.TCSettings.Default.TCMaxPagesToAnalyze; }
            set
            {
                Properties.TCSettings.Default.TCMaxPagesToAnalyze = value;
                Properties.TCSettings.Default.Save();
            }
        }

        /// <summary>
        /// Backed by TCDescriptionsToAnalyze; the view keeps fetching result pages while fewer
        /// entries are fetched than the smaller of this and the child count.
        /// </summary>
        public int TitleSummaryFetchDepth
        {
            get { return Properties.TCSettings.Default.TCDescriptionsToAnalyze; }
            set
            {
                Properties.TCSettings.Default.TCDescriptionsToAnalyze = value;
                Properties.TCSettings.Default.Save();
            }
        }

        /// <summary>
        /// Starts at 550 and lives only in memory; nothing here saves it.
        /// </summary>
        public int PopupDelayTime
        {
            get { return popupDelayTime; }
            set { popupDelayTime = value; }
        }

        public Utils.SortOrder.Mode DefaultSortMode
        {
            get { return defaultSortMode; }
            set { defaultSortMode = value; }
        }

        /// <summary>
        /// Lowercases the given array in place, so the caller's own array changes too; a null entry
        /// would throw NullReferenceException, and a null array is simply stored.
        /// </summary>
        public string[] DeliciousTags
        {
            get { return deliciousTags; }
            set
            {
                deliciousTags = value;
                if (deliciousTags != null)
                    for (int i = 0; i < deliciousTags.Length; i++)
                        deliciousTags[i] = deliciousTags[i].ToLower();
            }
        }

        /// <summary>
        /// Lowercases the word before comparing, so matching ignores case against the lowercased
        /// list; with no list it always returns false.
        /// </summary>
        internal bool IsDeliciousTag(string word)
        {
            if (deliciousTags != null)
            {
                word = word.ToLower();
                foreach (string s in deliciousTags)
                    if (s == word) 
                        return true;
            }
            return false;
        }

        #endregion

        #region init colors

        /// <summary>
        /// Initializes level colors. 
        /// First color is a special color for the first tag.
        /// The others are the colors of each level
        /// </summary>
        private void InitColors()
        {
            // Color is a struct and these are fields, so the channel assignments change the stored
            // values directly; turned into properties, these lines would no longer compile.
            SearchedTagBgClr = new Color();
            SearchedTagBgClr.A = 255;
            SearchedTagBgClr.R = 159;
            SearchedTagBgClr.G = 210;
            SearchedTagBgClr.B = 147;

            DelicoiusTagClr = new Color();
            DelicoiusTagClr.A = 255;
            DelicoiusTagClr.R = 2;
            DelicoiusTagClr.G = 110;
            DelicoiusTagClr.B = 121;


            // Array elements are variables too, so each level's channels are set in place, index 0
            // first through index 4.
            ColorLookup[0] = new Color();
            ColorLookup[0].A = 255;
            ColorLookup[0].R = 181;
            ColorLookup[0].G = 31;
            ColorLookup[0].B = 0;

            ColorLookup[1] = new Color();
            ColorLookup[1].A = 255;
            ColorLookup[1].R = 174;
            ColorLookup[1].G = 97;
            ColorLookup[1].B = 0;

            ColorLookup[2] = new Color();
            ColorLookup[2].A = 255;
            ColorLookup[2].R = 0;
            ColorLookup[2].G = 141;
            ColorLookup[2].B = 156;

            ColorLookup[3] = new Color();
            ColorLookup[3].A = 255;
            ColorLookup[3].R = 0;
            ColorLookup[3].G = 94;
            ColorLookup[3].B = 158;

            ColorLookup[4] = new Color();
            ColorLookup[4].A = 255;
            ColorLookup[4].R = 73;
            ColorLookup[4].G = 0;
            ColorLookup[4].B = 158;
        }
        #endregion
    }

    /// <summary>
    /// Used to check for last day,
    /// week and month
    /// </summary>
    static class DateManipulator
    {
        /// <summary>
        /// Compares against local DateTime.Now minus seven days, boundary included, so ticks from
        /// three days ago give true and ticks from eight days ago false.
        /// </summary>
        public static bool IsLastWeek(long ticks)
        {
            TimeSpan week = new TimeSpan(7, 0, 0, 0, 0);
            DateTime till = DateTime.Now - week;

            return till.Ticks <= ticks;
        }

        /// <summary>
        /// A month is a fixed 30 days here, not a calendar month.
        /// </summary>
        public static bool IsLastMonth(long ticks)
        {
            TimeSpan month = new TimeSpan(30, 0, 0, 0, 0);
            DateTime till = DateTime.Now - month;

            return till.Ticks <= ticks;
        }

        /// <summary>
        /// A quarter is a fixed 90 days.
        /// </summary>
        public static bool IsLastQuartal(long ticks)
        {
            TimeSpan quartal = new TimeSpan(90, 0, 0, 0, 0);
            DateTime till = DateTime.Now - quartal;

            return till.Ticks <= ticks;
        }

        /// <summary>
        /// A year is a fixed 365 days, so leap days are not counted.
        /// </summary>
        public static bool IsLastYear(long ticks)
        {
            TimeSpan year = new TimeSpan(365, 0, 0, 0, 0);
            DateTime till = DateTime.Now - year;

            return till.Ticks <= ticks;
        }
    }


    abstract class TagCloudControlState
    {
        public string msgTitle;
        public string ldText;
        public int pageCount;
        public int tagCount;
        public Visibility pageSlider;
        public Visibility tagSlider;
        public Utils.SortOrder.Mode sortMode;
        public bool popupEnabled;
        // used to associate state with artifact;
        public Artifact artifact;
        /// <summary>
        /// Shared by every view in the process and keyed by artifact Uri, so a state saved in one
        /// view is handed back to any other that shows the same Uri.
        /// </summary>
        public static Dictionary<string, TagCloudControlState> savedStates = new Dictionary<string, TagCloudControlState>();        
        
        /// <summary>
        /// Shape for artifacts without page selection: page count 0 with the page slider hidden,
        /// tag slider shown, popups on and empty texts.
        /// </summary>
        public TagCloudControlState(int TagCount, Utils.SortOrder.Mode sort) :
            this(0, Visibility.Hidden, TagCount, Visibility.Visible, true, sort, "", "") { }

        /// <summary>
        /// The visibility passed as ServerMode becomes the page slider's visibility; the tag slider
        /// is always shown and popups are on.
        /// </summary>
        public TagCloudControlState(int PageCount, int TagCount, Visibility ServerMode, Utils.SortOrder.Mode sort) :
            this(PageCount, ServerMode, TagCount, Visibility.Visible, true, sort, 
            "", "") { }

        public TagCloudControlState(int PageCount, Visibility PageSlider, int TagCount, Visibility TagSlider, bool enablePopup, Utils.SortOrder.Mode sort, 
            string msgTitle, string ldText)
        {
            this.msgTitle = msgTitle;
            this.ldText = ldText;
            pageCount = PageCount;
            pageSlider = PageSlider;
            tagCount = TagCount;
            tagSlider = TagSlider;
            sortMode = sort;
            popupEnabled = enablePopup;
        }

        /// <summary>
        /// A saved state for the Uri is reused as is; otherwise the kind tests run in order and the
        /// first match wins, so an artifact matching several gets the earlier state, and an
        /// artifact matching none throws ArgumentException.
        /// </summary>
        public static TagCloudControlState GetStateFor(Artifact a)
        {
            TagCloudControlState state = null;

            if (!savedStates.TryGetValue(a.Uri, out state))
            {
                if (ArtifactProcessor.IsPage(a))
                { 
                    state = new HTMLPageControlState();
                }
                else if (ArtifactProcessor.IsGeneralCasePageHolder(a) || a.Type.Name == "EVDEREN::P-Navigator::Desktop::Folder")
                { 
                    state = new PageHolderControlState(); 
                }
                else if (ArtifactProcessor.IsPagesRoot(a))
                { 
                    state = new PagesRootControlState();
                }
                else if (ArtifactProcessor.IsOutboundLinks(a))
                {
                    state = new OutboundLinksControlState();
                }
                else if (ArtifactProcessor.IsSearchRoot(a))
                {
                    state = new SearchesRootControlState();
                }
                else if (ArtifactProcessor.IsDeliciousRoot(a))
                {
                    state = new DeliciousRootState();
                }
                else if (ArtifactProcessor.IsDeliciousTag(a))
                {
                    state = new DeliciousTagState();
                }
                else throw new ArgumentException("Unsupported state type");
            }

            // Title, loading text and artifact are reset even on a reused state; an 80-character
            // name is cropped by words to at most 60 characters and "..." is appended.
            state.msgTitle = ArtifactProcessor.CropStringByWords(a.Name, 60) + (a.Name.Length > 60 ? "..." : "");
            state.ldText = "Building...";
            state.artifact = a;

            return state;
        }

        /// <summary>
        /// Null states and states with no artifact are ignored; an earlier entry for the same Uri
        /// is replaced, so only the latest state is kept.
        /// </summary>
        public static void SaveState(TagCloudControlState state)
        {
            if (state == null || state.artifact == null) return;

            if (savedStates.ContainsKey(state.artifact.Uri)) savedStates.Remove(state.artifact.Uri);
            savedStates.Add(state.artifact.Uri, state);
        }

        /// <summary>
        /// Removing a Uri that was never saved does nothing, so the next GetStateFor builds a fresh
        /// state.
        /// </summary>
        public static void ResetStateFor(Artifact a)
        {
            savedStates.Remove(a.Uri);
        }
    }

    class HTMLPageControlState : TagCloudControlState
    {
        /// <summary>
        /// Tag limit and sort mode are read from TCSettings when the state is created, so later
        /// changes do not reach states already saved.
        /// </summary>
        public HTMLPageControlState() : base(
            Properties.TCSettings.Default.TCDefaultTagLimit,
            Utils.SortOrder.StringToMode(Properties.TCSettings.Default.TCDefaultSortMode))
        { }
    }

    class PagesRootControlState : TagCloudControlState
    {
        /// <summary>
        /// Starts with 5 pages and a hidden page slider.
        /// </summary>
        public PagesRootControlState() : base(5,
            Properties.TCSettings.Default.TCDefaultTagLimit,
            Visibility.Hidden,
            Utils.SortOrder.StringToMode(Properties.TCSettings.Default.TCDefaultSortMode)) { }
    }

    class OutboundLinksControlState : TagCloudControlState
    {
        /// <summary>
        /// Starts with 20 pages and a hidden page slider.
        /// </summary>
        public OutboundLinksControlState() : base(20,
            Properties.TCSettings.Default.TCDefaultTagLimit,
            Visibility.Hidden,
            Utils.SortOrder.StringToMode(Properties.TCSettings.Default.TCDefaultSortMode)) { }
    }

    class PageHolderControlState : TagCloudControlState
    {
        /// <summary>
        /// Starts with no pages but a visible page slider, so the user chooses how many pages to
        /// use.
        /// </summary>
        public PageHolderControlState() : base(
            0,
            Properties.TCSettings.Default.TCDefaultTagLimit,
            Visibility.Visible,
            Utils.SortOrder.StringToMode(Properties.TCSettings.Default.TCDefaultSortMode)) { }
    }

    class SearchesRootControlState : TagCloudControlState
    {
        /// <summary>
        /// Starts with one search folder and a visible page slider.
        /// </summary>
        public SearchesRootControlState() : base(
            1,
            Properties.TCSettings.Default.TCDefaultTagLimit,
            Visibility.Visible,
            Utils.SortOrder.StringToMode(Properties.TCSettings.Default.TCDefaultSortMode))
        { }
    }

    class DeliciousRootState : TagCloudControlState
    {
        /// <summary>
        /// Uses the full constructor so popups can be turned off for this kind of artifact.
        /// </summary>
        public DeliciousRootState() : base(
            // Page count should be 0 not to fetch all links
            0,
            Visibility.Hidden,
            Properties.TCSettings.Default.TCDefaultTagLimit,
            Visibility.Visible, 
            false, 
            Utils.SortOrder.StringToMode(Properties.TCSettings.Default.TCDefaultSortMode),
            "", "")
        { }
    }

    class DeliciousTagState : TagCloudControlState
    {
        /// <summary>
        /// Starts with 5 pages and a hidden page slider.
        /// </summary>
        public DeliciousTagState() : base(5,
            Properties.TCSettings.Default.TCDefaultTagLimit,
            Visibility.Hidden,
            Utils.SortOrder.StringToMode(Properties.TCSettings.Default.TCDefaultSortMode)) { }
    }
}
