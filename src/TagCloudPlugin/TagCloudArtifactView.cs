/*
 * Tag cloud view over the selected artifact, built on CloudPluginBaseArtifactView, that decides
 * which pages or search folders still need loading, queues them on cacheFacade and reports
 * progress to its TagCloudControl. Before an artifact is processed, SetSearchWords rebuilds the
 * searched words and delicious tags in the settings, then PreprocessArtifact counts what is loaded
 * and calls StartFetching unless told not to; OnArtifactProcessingCompleted updates the progress
 * again. CreateCompatibleExtractionStrategy picks how tags are drawn from each kind of artifact,
 * and ChildAffects filters which child updates matter. Settings and control come from the base as
 * CloudSettings and CloudControl, cast to the tag cloud types, and the address bar is reached
 * through two pane-scoped properties.
 */
using System; 
using System.Collections.Generic; 
using System.Reflection; 
using System.Web;

using System.Windows; 
using System.Windows.Controls; 
using System.Windows.Media.Effects; 

using Evderen.PExplorer.Collections;
using Evderen.PExplorer.Controls;
using Evderen.PExplorer.FrontendPlugin; 
using core = Evderen.PExplorer.Core; 
using Evderen.PExplorer.Core.Plugins; 
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces; 
using Evderen.PExplorer.Controls.Util; 
using Evderen.PExplorer.Core.Graph; 
using Evderen.PExplorer.Core.Util; 
using System.Windows.Controls.Primitives;

using com = Evderen.PExplorer.CloudPluginBase;

namespace Evderen.PExplorer.TagCloudPlugin
{
    public class TagCloudArtifactView : com.CloudPluginBaseArtifactView
    {
        /// <summary>
        /// Both stay null until TabInitialized fetches them from the pane, so the address bar
        /// methods must not run before that.
        /// </summary>
        public Core.Plugins.Property addressBarText;
        public Core.Plugins.Property addressBarSearchType;


        public TagCloudArtifactView()
        {
        }
        
        /// <summary>
        /// Artifact deletions from anywhere in the program are forwarded to the control so it can
        /// drop what it holds for the deleted artifact.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();
            MyPlugin.Callback.ArtifactDeleted += new ArtifactDeletedDelegate(Callback_ArtifactDeleted);
        }
        
        protected override void InitDisplay()
        {
            base.InitDisplay();

            myDisplay.DisplayName = "Tag Cloud View";
            myDisplay.AddIcon("normal", ConvertToByteArray(Evderen.PExplorer.FrontendPlugin.Resources.cloud_view));
            myDisplay.AddIcon("highlight", ConvertToByteArray(Evderen.PExplorer.FrontendPlugin.Resources.cloud_view_h));
            myDisplay.AddIcon("pressed", ConvertToByteArray(Evderen.PExplorer.FrontendPlugin.Resources.cloud_view_t));
        }

        void Callback_ArtifactDeleted(Artifact art)
        {
            this.TagCloudControl.OnArtifactDeleted(art);
        }

        /// <summary>
        /// Commands are rebound to this view before base activation, so Refresh and Save As act on
        /// the view just shown.
        /// </summary>
        public override void Activate(object sender)
        {
            (MyPlugin as TagCloudFrontendPlugin).UpdateCommandBinding(this);
            base.Activate(sender);
        }

        /// <summary>
        /// The control's pending refresh is stopped first so it cannot fire again straight after,
        /// then a children update is sent for the current artifact through the same Update path the
        /// backend uses, rebuilding the cloud at once.
        /// </summary>
        public void Refresh()
        {
            this.TagCloudControl.RefreshTimer.Stop();
            Update(Artifact, new Core.BackendInterfaces.ElementUpdateArgs(Artifact, Evderen.PExplorer.Core.BackendInterfaces.ElementUpdateKind.Children));
        }

        public void SaveAs()
        {
            this.TagCloudControl.SaveAs();
        }

        protected override void OnNewArtifactSelected(Artifact newSelected, Artifact oldSelected)
        {
            Core.Util.Logging.Info("New artifact passed to TagCloud: " + newSelected.Name);
            this.TagCloudControl.OnArtifactChanged(newSelected, oldSelected);
        }

        static readonly char[] splitters = new char[] { ' ', '"' };
        /// <summary>
        /// For a cachable artifact, progress is reported first; if fewer pages are loaded than
        /// HtmlFetchDepth, the status shows the rest (depth 20 with 15 loaded gives "Fetching
        /// pages: 5 left"), otherwise more result entries are fetched while fewer are fetched than
        /// the smaller of TitleSummaryFetchDepth and the child count. With dontFetch set, status
        /// and progress still update but nothing is queued.
        /// </summary>
        protected override void PreprocessArtifact(Artifact a, bool dontFetch)
        {
            SetSearchWords();
            if (com.ArtifactProcessor.IsCachable(a))
            {
                int loaded = com.ArtifactProcessor.CountLoadedPages(a.Children, 0, TypedControlsSettings.MaxHtmlFetchDepth);
                ReportLoadProgress(a.Children != null ? a.Children.Count : 0, loaded);

                if (loaded < TypedControlsSettings.HtmlFetchDepth)
                {
                    PrintStatusIfVisible("Fetching pages: " + (TypedControlsSettings.HtmlFetchDepth
                        - loaded).ToString() + " left");
                    if (!dontFetch)
                    {
                        StartFetching(a);
                    }
                }
                else if (a.Children != null && a.Children.FetchedCount < Math.Min(TypedControlsSettings.TitleSummaryFetchDepth,
                                                                               a.Children.Count))
                {
                    PrintStatusIfVisible("Fetching next result page");
                    if (!dontFetch)
                    {
                        StartFetching(a);
                    }
                }
            }
            else if (com.ArtifactProcessor.IsSearchRoot(a))
            {
                PrintStatusIfVisible("Loading search folders");
                // Counts search folders among the fetched ones whose own children are already
                // present, which is the progress figure for a search root.
                int loaded = a.Children != null ? a.Children.Count<Artifact>(x => x != null && x.Children != null, a.Children.FetchedCount - 1) : 0;
                 ReportLoadProgress(a.Children != null ? a.Children.Count : 0, loaded);
                if (!dontFetch)
                {
                    StartFetching(a);
                }
            }
        }

        /// <summary>
        /// Both lists are cleared first so words from an earlier artifact never carry over when no
        /// search folder or delicious root is found.
        /// </summary>
        private void SetSearchWords()
        {
            TypedControlsSettings.ExceptionalWords = null;
            TypedControlsSettings.DeliciousTags = null;

            Artifact root = com.ArtifactProcessor.FindSearchFolder(artifact);

            if (root != null)
            {
                int start = 0;
                int tokenLength = 0;
                int firstCharIndex = 0;
                bool insideQuotes = false;
                string word = "";
                char exceptionalWordSplitter = '\"';
                List<string> words = new List<string>();
                // Splits the search folder's name on double quotes: quoted text is kept as one
                // entry, unquoted text is split on single spaces, so for foo "bar baz" the entries
                // include foo and bar baz; because splitting is on each single space, empty
                // entries appear where a space touches a quote. A quote with no text since the
                // last one only marks what follows as quoted.
                for (int i = 0; i < root.Name.Length; i++)
                {
                    if (root.Name[i].Equals(exceptionalWordSplitter))
                    {
                        if ((start != 0 || tokenLength != 0))
                        {
                            word = root.Name.Substring(firstCharIndex, tokenLength);
                            if (insideQuotes)
                            {
                                words.Add(word);
                            }
                            else
                            {
                                string[] tmpwords = word.Split(" ".ToCharArray());
                                foreach (string str in tmpwords)
                                {
                                    words.Add(str);
                                }
                            }

                            tokenLength = 0;
                            insideQuotes = !insideQuotes;
                            word = "";
                        }
                        else
                        {
                            insideQuotes = true;
                        }
                        firstCharIndex = i + 1;
                    }
                    else
                    {
                        tokenLength++;
                    }
                }
                // The text after the last quote has no closing quote to trigger the loop's branch,
                // so it is handled once more here.
                word = root.Name.Substring(firstCharIndex, tokenLength);
                if (insideQuotes)
                {
                    words.Add(word);
                }
                else
                {
                    string[] tmpwords = word.Split(" ".ToCharArray());
                    foreach (string str in tmpwords)
                    {
                        words.Add(str);
                    }
                }
                TypedControlsSettings.ExceptionalWords = words.ToArray();
            }

            if (com.ArtifactProcessor.IsDeliciousRoot(artifact) && artifact.Children != null)
            {
                List<string> tags = new List<string>();

                var e = artifact.Children.GetEnumerator();
                // Only the first FetchedCount children are read, and the loop also stops if the
                // enumerator ends first; null entries are skipped.
                for (int i = 0; i < artifact.Children.FetchedCount && e.MoveNext(); i++)
                {
                    if (e.Current != null)
                    {
                        tags.Add(e.Current.Name);
                    }
                }

                TypedControlsSettings.DeliciousTags = tags.ToArray();
            }
        }

        /// <summary>
        /// Does nothing without children or a cache facade. For a cachable artifact with 50
        /// children and HtmlFetchDepth 20, top is 20, so unloaded pages among the first 20 are
        /// queued for their properties, and the next result page is requested while fewer entries
        /// are fetched than TitleSummaryFetchDepth allows.
        /// </summary>
        private void StartFetching(Artifact a)
        {
            if (a.Children != null && cacheFacade != null)
            {
                if (com.ArtifactProcessor.IsCachable(a))
                {
                    int top = Math.Min(a.Children.Count, TypedControlsSettings.HtmlFetchDepth);
                    var notloaded = a.Children.Where(x => x != null && !com.ArtifactProcessor.PageLoaded(x), top - 1);
                    cacheFacade.Enqueue(notloaded, Core.BackendInterfaces.ElementUpdateKind.Properties);

                    if (a.Children.FetchedCount < Math.Min(TypedControlsSettings.TitleSummaryFetchDepth, a.Children.Count))
                    {
                        com.ArtifactProcessor.FetchNextResultPage(a);
                    }
                }
                else if (com.ArtifactProcessor.IsSearchRoot(a))
                {
                    int top = Math.Min(a.Children.Count, TypedControlsSettings.HtmlFetchDepth);
                    // For a search root, folders whose children are still null are queued for
                    // their remote children, so their results load.
                    var nloaded = a.Children.Where(x => x != null && x.Children == null, top - 1);
                    cacheFacade.Enqueue(nloaded, Core.BackendInterfaces.ElementUpdateKind.RemoteChildren);
                }
            }
        }

        /// <summary>
        /// Only refreshes progress and status; it never queues more work, which stays with
        /// PreprocessArtifact.
        /// </summary>
        protected override void OnArtifactProcessingCompleted(Artifact a)
        {
            if (a != null && com.ArtifactProcessor.IsCachable(a) && a.Children != null)
            {
                int loaded = com.ArtifactProcessor.CountLoadedPages(a.Children, 0, TypedControlsSettings.MaxHtmlFetchDepth);
                ReportLoadProgress(a.Children.Count, loaded);

                if (TypedControlsSettings.HtmlFetchDepth > loaded)
                {
                    PrintStatusIfVisible("Fetching pages: " + (TypedControlsSettings.HtmlFetchDepth
                        - loaded).ToString() + " left");
                }
            }
        }

        internal void ReportLoadProgress(int max, int loaded)
        {
            this.TagCloudControl.SetMaxPageNumber(max, loaded);
        }

        /// <summary>
        /// Tests run in order and the first match wins: a page is checked before the children test,
        /// then outbound links, delicious root, search root and cachable; anything else gets the
        /// dummy strategy.
        /// </summary>
        protected override com.ExtractionStrategy CreateCompatibleExtractionStrategy(Artifact a, com.CloudSettings settings)
        {
            var typedSettings = (TagCloudSettings)settings;

            if (com.ArtifactProcessor.IsPage(a))
            {
                return new HTMLPageTagExtractionStrategy();
            }
            else if (a.Children != null)
            {
                if (com.ArtifactProcessor.IsOutboundLinks(a))
                {
                    return new OutboundsExtractionStrategy(typedSettings);
                }
                else if (com.ArtifactProcessor.IsDeliciousRoot(a))
                {
                    return new DeliciousRootTagExtractionStrategy();
                }
                else if (com.ArtifactProcessor.IsSearchRoot(a))
                {
                    return new SerchesExtractionStrategy(typedSettings);
                }
                else if (com.ArtifactProcessor.IsCachable(a))
                {
                    return new PageHolderExtractionStrategy(typedSettings);
                }
            }
            return new com.DummyTagExtractionStrategy();
        }


        /// <summary>
        /// A child of another artifact never matters, a direct child that is not a page always
        /// does, and a page child matters only if its Uri is among the first top children; with
        /// HtmlFetchDepth 20, 100 children and 10 fetched, top is 10.
        /// </summary>
        protected override bool ChildAffects(Artifact a)
        {
            if (a.Parent == null) return false;
            if (a.Parent.Equals(artifact) && !com.ArtifactProcessor.IsPage(a))
            {
                return true;
            }
            if (a.Parent.Equals(artifact) && artifact.Children != null)
            {
                int top = Math.Min(TypedControlsSettings.HtmlFetchDepth, artifact.Children.Count);
                top = Math.Min(top, artifact.Children.FetchedCount);
                if (artifact.Children.Take(top).Count(x => x != null && x.Uri == a.Uri) != 0)
                {
                    return true;
                }
                return false;
            }
            return false;            
        }

        /// <summary>
        /// Fetched from the callback on first use and cached in _highlight, so every later read
        /// returns the same global property object.
        /// </summary>
        internal Core.Plugins.Property Highlight
        {
            get {
                if (_highlight == null)
                {
                    _highlight = MyPlugin.Callback.GetProperty("Highlight", PropertyScope.Global);
                }
                return _highlight;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the base ever holds settings of another type.
        /// </summary>
        TagCloudSettings TypedControlsSettings
        {
            get { return (TagCloudSettings)CloudSettings; }
        }

        protected override com.ICloudControl CreateControl()
        {
            return new TagCloudControl(this);
        }

        internal TagCloudControl TagCloudControl
        {
            get { return (TagCloudControl)CloudControl; }
        }

        /// <summary>
        /// Creates one TagFactory on first read and returns the same one after that.
        /// </summary>
        protected override com.ITagFactory tagFactory
        {
            get
            {
                if (tf == null)
                {
                    tf = new TagFactory();
                }
                return tf;
            }
        }

        Core.Plugins.Property _highlight;

        #region Artifact property access

        /// <summary>
        /// Both pane properties are fetched and the change handler attached before
        /// base.TabInitialized runs.
        /// </summary>
        public override void TabInitialized()
        {
            addressBarText = Callback.GetProperty("Address bar text", PropertyScope.Pane);
            addressBarText.ValueChanged += new PropertyValueChangedDeleg(addressBarText_ValueChanged);
            addressBarSearchType = Callback.GetProperty("Address bar search type", PropertyScope.Pane);
            base.TabInitialized();
        }

        /// <summary>
        /// A new address bar value that starts a search clears the control's multi-selection.
        /// </summary>
        void addressBarText_ValueChanged(Property property, object oldValue, object newValue)
        {
            if (((Evderen.PExplorer.FrontendPlugin.CommonViews.AddressText)newValue).startSearch)
            {
                this.TagCloudControl.ResetMultiselect();
            }
        }

        /// <summary>
        /// The search type is set before the text, so the type is already in place when the text
        /// change is raised; the result is whatever the text property's SetValue returns.
        /// </summary>
        public bool SetAddressBarText(string text, bool setFocus,
                Evderen.PExplorer.FrontendPlugin.CommonViews.SearchType type, bool runSearch)
        {
            addressBarSearchType.SetValue(this, type);
            var a = new Evderen.PExplorer.FrontendPlugin.CommonViews.AddressText();
            a.text = text;
            a.setFocus = setFocus;
            a.startSearch = runSearch;
            return addressBarText.SetValue(this, a);
        }

        public string GetAddressBarText()
        {
            return ((Evderen.PExplorer.FrontendPlugin.CommonViews.AddressText)
                    addressBarText.GetValue()).text.Replace("yahoo-search://", "");
        }

        public Evderen.PExplorer.FrontendPlugin.CommonViews.SearchType GetAddressBarSearchType()
        {
            return (Evderen.PExplorer.FrontendPlugin.CommonViews.SearchType)
                    addressBarSearchType.GetValue();
        }

        #endregion 
    }
}
