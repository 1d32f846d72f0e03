using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Core.BackendInterfaces;


using FEI = Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

using Evderen.PExplorer.CloudPluginBase;
using Evderen.PExplorer.TagCloudPlugin.CloudPluginBase.Utils;

using SCS = Evderen.PExplorer.ServerCloudPlugin.ServerCloudSettings;

using Evderen.PExplorer.TagCloudPlugin.Properties;
using ComParams = Evderen.PExplorer.FrontendPlugin.CommonViews;
using Evderen.PExplorer.Collections;

namespace Evderen.PExplorer.ServerCloudPlugin
{
    class DeliciousRootServerState : ServerCloudState
    {
        public DeliciousRootServerState()
            : base(SCSettings.Default.SCDefaultTagLimit, 0, SortOrder.StringToMode(SCSettings.Default.SCDefaultSortMode), string.Empty, string.Empty, Visibility.Collapsed)
        { }
    }

    class CachableServerState : ServerCloudState
    {
        public CachableServerState()
            : base(SCSettings.Default.SCDefaultTagLimit, 0, SortOrder.StringToMode(SCSettings.Default.SCDefaultSortMode), string.Empty, string.Empty, Visibility.Visible)
        {

        }
    }

    class PageServerState : ServerCloudState
    {
        public PageServerState()
            : base(SCSettings.Default.SCDefaultTagLimit, 0, SortOrder.StringToMode(SCSettings.Default.SCDefaultSortMode), string.Empty, string.Empty, Visibility.Collapsed)
        {
        }
    }


    internal class TagLookup
    {
        private Dictionary<Artifact, ServerCloudTag> art2tag = new Dictionary<Artifact, ServerCloudTag>();

        public void AddEntry(Artifact art, ServerCloudTag tag)
        {
            art2tag.Add(art, tag);
        }

        public bool HasEntry(Artifact art)
        {
            return art2tag.ContainsKey(art);
        }

        public bool HasEntry(string artName)
        {
            foreach (Artifact a in art2tag.Keys)
            {
                if (a.Name == artName) return true;
            }
            return false;
        }

        public ServerCloudTag GetTag(Artifact art)
        {
            ServerCloudTag value = null;
            if (!art2tag.TryGetValue(art, out value)) return null;
            return value;
        }

        public void Clear()
        {
            art2tag.Clear();
        }
    }

    internal class ServerCloudArtifactView : FEI.ArtifactViewBase
    {
        /// <summary>
        /// Property in which the URI is stored which can be used to query the server
        /// </summary>
        public Property addressBarText;
 
        /// <summary>
        /// the data mapper which is used for all different types of sources
        /// </summary>
        protected ServerDataMapper _dataMapper = null;

        /// <summary>
        /// Holds the different types of tags to created according to the respecitve source
        /// </summary>
        private ServerTagFactory _factory = null;

        /// <summary>
        /// The UI control
        /// </summary>
        protected ServerCloudControl _ServerCloudControl = null;

        protected readonly WorkerQueue<ProcessingItem> workerQueue = new WorkerQueue<ProcessingItem>(2);


        /// <summary>
        /// Initializes the connection to the address bar
        /// </summary>
        public override void TabInitialized()
        {
            addressBarText = Callback.GetProperty("Address bar text", PropertyScope.TabGroup);
            addressBarText.ValueChanged+=new PropertyValueChangedDeleg(addressBarText_ValueChanged);

            base.TabInitialized();
        }

        void addressBarText_ValueChanged(Property property, object oldValue, object newValue)
        {
            if ( ((ComParams.AddressText)newValue).startSearch)
            {
                ServerCloudControl.ResetMultiselect();
            }
        }


        /// <summary>
        /// Printst he URI to the address bar
        /// </summary>
        /// <param name="text">The URI of this artifact created in CreateServerArtifactName</param>
        /// <param name="setFocus"></param>
        /// <param name="runSearch">Optional: If this parameter is true, right now it will only reset the custom settings</param>
        /// <returns></returns>
        public bool SetAddressBarText(string text, bool setFocus, bool runSearch)
        {
            ComParams.AddressText at = new ComParams.AddressText()
            {
                text = "yahoo-search://" + text,
                setFocus = setFocus,
                startSearch = runSearch
            };

            return addressBarText.SetValue(this, at);
        }

        public string GetAddressBarText()
        {
            return ((ComParams.AddressText)addressBarText.GetValue()).text.Replace("yahoo-search://", "");
        }


        protected override void ArtifactSelected(Artifact newSelected, Artifact oldSelected)
        {
            workerQueue.Clear();
            OnNewArtifactSelected(newSelected, oldSelected);

            // display if artifact is visible, fetching will start in ProcessArtifact
            if (ViewControl.IsVisible) ProcessArtifact(newSelected, false);
          
            base.ArtifactSelected(newSelected, oldSelected);
        }

        /// <summary>
        /// Reprocesses the view when the viewed artifact, one of its children or a looked up artifact is updated
        /// </summary>
        /// <param name="item"></param>
        /// <param name="args"></param>
        public override void Update(Artifact item, ElementUpdateArgs args)
        {
            if (!this.ViewControl.IsVisible) return;

            // is viewArtifact
            if (item.Equals(this.artifact))
            {
                ProcessArtifact(this.artifact, false);
            }

            // if the calling artifact is the father of ViewArtifact
            if (item.Parent != null && item.Parent.Equals(this.artifact))
            {
                ProcessArtifact(this.artifact, true);
            }

            if (item.Children != null && this.ServerCloudControl.Lookup.HasEntry(item))
            {
                this.ServerCloudControl.ProcessSizeDefinitionArtifact(item, true);
            }
        }

        /// <summary>
        /// Creates a URI for the user's input which can be used for the arfifact
        /// </summary>
        /// <param name="serverName">the user's input</param>
        /// <returns></returns>
        internal string CreateServerArtifactName(string serverName)
        {
            var searchFolder = ArtifactProcessor.FindSearchFolder(artifact);
            if (searchFolder == null)
            {
                return null;
            }
                
            return QueryHelper.AddServer(searchFolder.Name, serverName);
        }

        internal Artifact CreateServerArtifact(string serverName)
        {

            var name = CreateServerArtifactName(serverName);
            if(string.IsNullOrEmpty(name)) return null;

            Artifact serverNode = new Artifact("EVDEREN::P-Navigator::Query", name, "yahoo-search://" + name);
            serverNode.Graph = Artifact.Graph;

            // here we are DELIBERATELY pushing things back into search
            serverNode.Graph.AddNode(serverNode, serverNode.Graph.Root);

            return serverNode;
        }

        internal void StartLoading(Artifact art)
        {

            if (art.Children == null)
            {
                art.Graph.MyCache.Enqueue(art, ElementUpdateKind.GraphStructureChange);
            }
            else
            {
                ServerCloudControl.ProcessSizeDefinitionArtifact(art, false);
            }
        }

        protected void PreprocessArtifact(Artifact a, bool dontFetch)
        {
            if (ArtifactProcessor.IsCachable(a))
            {
                if (a.Children != null)
                {
                    if (a.Children.FetchedCount < ServerCloudControl.Settings.ServerFetchDepth)
                    {
                        PrintStatusIfVisible("Fetching next result page");
                        if (!dontFetch)
                        {
                            StartFetching(a);
                        }
                    }
                }
            }
            else if (ArtifactProcessor.IsPage(a) || ArtifactProcessor.IsDeliciousRoot(a))
            {
                StartFetching(a);
            }
            // if search root then start fetching
            else if (ArtifactProcessor.IsSearchRoot(a))
            {
                int pagesFetched = a.Children == null ? 0 : PLinq.Count(a.Children, x => x != null && x.Children != null, a.Children.FetchedCount - 1);
                ServerCloudControl.UpdateProgress(a.Children == null ? 0 : a.Children.Count, pagesFetched);

                if (!dontFetch)
                {
                    StartFetching(a);
                }
            }
        }

        private void StartFetching(Artifact a)
        {
            if (a.Children == null) return;

            // find children which are delicious tags and fetch if apporipate
            if (ArtifactProcessor.IsDeliciousRoot(a))
            {
                foreach (Artifact child in a.Children)
                {
                    if (ArtifactProcessor.IsDeliciousTag(child))
                    {
                        if (child.Children == null) cacheFacade.Enqueue(child, ElementUpdateKind.GraphStructureChange);
                    }
                }
            }
            // check if it is google, yahoo or bing node. e.i. cachable pages
            else if (ArtifactProcessor.IsCachable(a))
            {
                if (a.Children.FetchedCount < Math.Min(ServerCloudControl.Settings.ServerFetchDepth, a.Children.Count))
                {
                    ArtifactProcessor.FetchNextResultPage(a);
                    return;
                }
            }
            else if (ArtifactProcessor.IsPage(a))
            {
                foreach (var child in a.Children)
                {
                    if (child.Name == "Outbound links" && ArtifactProcessor.IsCachable(child) && child.Children == null)
                    {
                        cacheFacade.Enqueue(child, ElementUpdateKind.GraphStructureChange);
                    }
                }
            }
            else if (ArtifactProcessor.IsSearchRoot(a))
            {
                int iter = Math.Min(a.Children.Count, ServerCloudControl.Settings.PagesFetchDepth);

                var toBeFetched = a.Children.Where(x => x != null && x.Children == null, iter - 1);

                cacheFacade.Enqueue(toBeFetched, ElementUpdateKind.GraphStructureChange);
            }
        }

        protected void ProcessArtifact(Artifact a, bool dontFetch)
        {
            if (a == null) return;

            PreprocessArtifact(a, dontFetch);
            
            ExtractionStrategy strategy = CreateCompatibleExtractionStrategy(a, CloudSettings);
            MapTags(strategy, a);
        }

        /// <summary>
        /// Creates an ExtractionStrategy that can process the artifcat's contents
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        protected ExtractionStrategy CreateCompatibleExtractionStrategy(Artifact a, CloudSettings settings)
        {
            if (a != null && a.Children != null)
            {
                // seach root like in page, yahoo or bing
                if (ArtifactProcessor.IsSearchRoot(a))
                {
                    return new SearchesRootServerExtractionStrategy(ServerCloudControl.Settings);
                }
                else if (ArtifactProcessor.IsDeliciousRoot(a))
                {
                    return new DeliciousRootServerExtractionStrategy(ServerCloudControl.Settings);
                }
                // root url containing cache
                else if (ArtifactProcessor.IsCachable(a))
                {
                    return new PageHolderServerExtractionStrategy(ServerCloudControl.Settings);
                }

                else if (ArtifactProcessor.IsPage(a))
                {
                    return new PageServerExtractionStrategy(ServerCloudControl.Settings);
                }

                
            }

            return new DummyTagExtractionStrategy();
        }

        protected virtual void MapTags(ExtractionStrategy strategy, Artifact a)
        {
            string[] increased = null;

            if (CloudSettings.ExceptionalWords != null)
            {
                increased = new string[CloudSettings.ExceptionalWords.Length];
                CloudSettings.ExceptionalWords.CopyTo(increased, 0);
            }

            ProcessingItem item = new ProcessingItem(strategy, a, increased, CloudSettings.TagsUpperBound);

            Logging.Debug("Starting the background indexing of pages for " + a.Name);


            if (DataMapper.WorkerBusy || this.ServerCloudControl.tRefresh.IsEnabled)
            {
                workerQueue.Enqueue(item, true);
            }
            else
            {
                DataMapper.MapAsync(item);
            }
        }

        protected virtual void DataMapper_MapAsyncCompleted(ProcessingResult res)
        {
            if (res != null && res.words != null)
            {
                // store (probably) new tags sorted for plugin properties
                if (!res.art.Equals(this.Artifact))
                {
                    // regard this as if the work had been done"
                    if (QueueCanProceed()) DataMapper.MapAsync(workerQueue.PopItem());
                    return;
                }

                CloudSettings.MaxFrequency = res.MaxFreq;
                CloudSettings.MinFrequency = res.MinFreq;
                CloudSettings.MaxDate = res.MaxDate;
                CloudSettings.MinDate = res.MinDate;

                List<CTag> tags = tagFactory.CreateTag(res.words);
                    
                PostprocessResults(tags);

                ServerCloudControl.SetState(res.art, false);
                    
                ServerCloudControl.SetTag(tags);
            }


            OnArtifactProcessingCompleted(res == null ? null : res.art);
            
            if(QueueCanProceed()) DataMapper.MapAsync(workerQueue.PopItem());
        }

        protected void PostprocessResults(List<CTag> tags)
        {
            if (tags.Count == 0) return;

            foreach (var tag in tags)
            {
                if (tag.TagName.IndexOf('.', tag.TagName.IndexOf('.') + 1 ) != -1)
                {
                    string tagName = tag.TagName.Remove(0, tag.TagName.IndexOf('.') + 1);

                    foreach (var inner in tags)
                    {
                        if (inner.TagName == tagName)
                        {
                            inner.Frequency += tag.Frequency;

                            if (inner.Frequency > CloudSettings.MaxFrequency)
                            {
                                CloudSettings.MaxFrequency = inner.Frequency;
                            }
                        }
                    }
                }
            }
        }

        protected void OnArtifactProcessingCompleted(Artifact a)
        {

        }

        protected void OnNewArtifactSelected(Artifact newSelected, Artifact oldSelected)
        {
            Logging.Info("New artifact passed to TagCloud: "+newSelected.Name);
            ServerCloudControl.OnArtifactChanged(newSelected, oldSelected);
        }

        /// <summary>
        /// If the queue has no item, the DataMapper is not running, and the UI is not updating it can proceed.
        /// If one of the first two cases is violated and the plugin tries to proceed it may be likely that the new result differs from the expected one.
        /// </summary>
        /// <returns>true if the queue can proceed</returns>
        protected bool QueueCanProceed()
        {
            return !workerQueue.IsEmpty && !DataMapper.WorkerBusy && !this.ServerCloudControl.tRefresh.IsEnabled;
        }

        internal void RefreshTime()
        {
            if (QueueCanProceed()) DataMapper.MapAsync(workerQueue.PopItem());
        }


        /// <summary>
        /// Initializes the progress bar and icons
        /// </summary>
        protected override void InitDisplay()
        {
            base.InitDisplay();
            
            myDisplay.DisplayName = "Server Cloud View";
            myDisplay.AddIcon("normal", ConvertToByteArray(FrontendPlugin.Resources.domain_cloud_view));
            myDisplay.AddIcon("highlight", ConvertToByteArray(FrontendPlugin.Resources.domain_cloud_view_h));
            myDisplay.AddIcon("pressed", ConvertToByteArray(FrontendPlugin.Resources.domain_cloud_view_t));
        }

        /// <summary>
        /// Refreshes the artifact represented by the control
        /// </summary>
        public void Refresh()
        {
            Update(Artifact, new ElementUpdateArgs(Artifact, ElementUpdateKind.All));
        }

        /// <summary>
        /// Saves the current state of the control and files it away in the current graph
        /// </summary>
        public void SaveAs()
        {
            ServerCloudControl.SaveAs();
        }

        #region Status bar printer


        /// <summary>
        /// Sends a status update to the underlying program
        /// </summary>
        /// <param name="status">the message to send</param>
        public void PrintStatusIfVisible(string status)
        {
            OnStatusTextChanged(status);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Helper class for xtracting tags
        /// </summary>
        protected IDataMapper DataMapper
        {
            get
            {
                if (_dataMapper == null)
                {
                    _dataMapper = new ServerDataMapper();
                    _dataMapper.MapAsyncCompleted += new MapAsyncCompletedEventHandler(DataMapper_MapAsyncCompleted);
                }
                return _dataMapper;
            }
        }
    
                /// <summary>
        /// Helper for CTag creation
        /// </summary>
        protected ITagFactory tagFactory
        {
            get
            {
                if (_factory == null)
                {
                    _factory = new ServerTagFactory();
                }
                return _factory;
            }
        }


        /// <summary>
        /// Control which displays the contents
        /// </summary>
        protected ServerCloudControl ServerCloudControl
        {
            get
            {
                if (this._ServerCloudControl == null)
                {
                    this._ServerCloudControl = new ServerCloudControl(this);
                }
                return _ServerCloudControl;
            }
        }

        /// <summary>
        /// Presents the UI element to the underlying framework
        /// </summary>
        public override FrameworkElement ViewControl
        {
            get { return ServerCloudControl; }
        }

        /// <summary>
        /// Backlink to the interface
        /// </summary>
        public FEI.FrontendCallback Callback
        {
            get { return myPlugin.Callback; }
        }

        /// <summary>
        /// Access the settings for the ServerControl
        /// </summary>
        public SCS CloudSettings
        {
            get { return this.ServerCloudControl.Settings; }
        }

        /// <summary>
        /// Access to the cache facade to enable caching
        /// </summary>
        public CacheFacade cacheFacade
        {
            get
            {
                if (Graph != null)
                {
                    Core.Impl.ProjectGraph pgraph = Graph as Core.Impl.ProjectGraph;
                    if (pgraph != null && pgraph.Provider != null)
                        return pgraph.Provider as CacheFacade;
                }
                return null;
            }
        }
        #endregion
    }
}
