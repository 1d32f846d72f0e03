using System;
using System.Collections.Generic;
using System.Windows;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

namespace Evderen.PExplorer.CloudPluginBase
{
    /// <summary>
    /// The pipeline of a cloud view: a selected or updated artifact is preprocessed (fetching),
    /// mapped to tags in the background by the DataMapper through the subclass's extraction
    /// strategy, and the result is shown by the cloud control. Work that comes while the mapper
    /// is busy or the control's refresh timer runs waits in the queue; the newest item wins.
    /// </summary>
    public abstract class CloudPluginBaseArtifactView : ArtifactViewBase
    {
        private ICloudControl cloudControl;
        private IDataMapper dataMapper;
        protected ITagFactory tf;
        protected readonly WorkerQueue<ProcessingItem> workerQueue = new WorkerQueue<ProcessingItem>(2);

        protected CloudPluginBaseArtifactView()
        {
            ArtifactProcessor.Init(this);
        }

        protected abstract ICloudControl CreateControl();

        protected abstract ITagFactory tagFactory { get; }

        protected abstract void OnNewArtifactSelected(Artifact newSelected, Artifact oldSelected);

        protected abstract void PreprocessArtifact(Artifact a, bool dontFetch);

        protected abstract void OnArtifactProcessingCompleted(Artifact a);

        protected abstract ExtractionStrategy CreateCompatibleExtractionStrategy(Artifact a, CloudSettings settings);

        protected abstract bool ChildAffects(Artifact a);

        protected ICloudControl CloudControl
        {
            get
            {
                if (cloudControl == null)
                {
                    cloudControl = CreateControl();
                }
                return cloudControl;
            }
        }

        public override FrameworkElement ViewControl
        {
            get { return (FrameworkElement)CloudControl; }
        }

        public CloudSettings CloudSettings
        {
            get { return CloudControl.CloudSettings; }
        }

        public FrontendCallback Callback
        {
            get { return MyPlugin.Callback; }
        }

        public CacheFacade cacheFacade
        {
            get { return Graph != null ? Graph.MyCache : null; }
        }

        protected IDataMapper DataMapper
        {
            get
            {
                if (dataMapper == null)
                {
                    dataMapper = new DataMapper();
                    dataMapper.MapAsyncCompleted += new MapAsyncCompletedEventHandler(DataMapper_MapAsyncCompleted);
                }
                return dataMapper;
            }
        }

        protected override void ArtifactSelected(Artifact newSelected, Artifact oldSelected)
        {
            workerQueue.Clear();
            OnNewArtifactSelected(newSelected, oldSelected);

            // fetching starts in ProcessArtifact; a hidden view is processed when it is shown
            if (ViewControl.IsVisible) ProcessArtifact(newSelected, false);

            base.ArtifactSelected(newSelected, oldSelected);
        }

        /// <summary>
        /// Reprocesses the view when the viewed artifact or a child that affects it is updated.
        /// </summary>
        public override void Update(Artifact item, ElementUpdateArgs args)
        {
            if (!ViewControl.IsVisible) return;

            if (item.Equals(artifact))
            {
                ProcessArtifact(artifact, false);
            }
            else if (ChildAffects(item))
            {
                ProcessArtifact(artifact, true);
            }
        }

        protected void ProcessArtifact(Artifact a, bool dontFetch)
        {
            if (a == null) return;

            PreprocessArtifact(a, dontFetch);
            MapTags(CreateCompatibleExtractionStrategy(a, CloudSettings), a);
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

            if (DataMapper.WorkerBusy || CloudControl.RefreshTimer.IsEnabled)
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
                if (!res.art.Equals(Artifact))
                {
                    // a result for an artifact no longer shown counts as done
                    if (QueueCanProceed()) DataMapper.MapAsync(workerQueue.PopItem());
                    return;
                }

                CloudSettings.MaxFrequency = res.MaxFreq;
                CloudSettings.MinFrequency = res.MinFreq;
                CloudSettings.MaxDate = res.MaxDate;
                CloudSettings.MinDate = res.MinDate;

                List<CTag> tags = tagFactory.CreateTag(res.words);
                CloudControl.SetState(res.art, false);
                CloudControl.SetTag(tags);
            }

            OnArtifactProcessingCompleted(res == null ? null : res.art);

            if (QueueCanProceed()) DataMapper.MapAsync(workerQueue.PopItem());
        }

        /// <summary>
        /// True when an item waits, the mapper is idle and the control is not waiting to refresh.
        /// </summary>
        protected bool QueueCanProceed()
        {
            return !workerQueue.IsEmpty && !DataMapper.WorkerBusy && !CloudControl.RefreshTimer.IsEnabled;
        }

        protected void PrintStatusIfVisible(string status)
        {
            OnStatusTextChanged(status);
        }
    }
}
