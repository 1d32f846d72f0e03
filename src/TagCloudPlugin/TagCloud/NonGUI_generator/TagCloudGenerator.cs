/*
 * Builds tag clouds for artifacts one at a time through a DataMapper, choosing an extraction
 * strategy from the artifact's kind and queuing requests while the mapper is busy. SheduleCreation
 * snapshots the exceptional words and tags limit into a ProcessingItem, then starts mapping at
 * once or enqueues the item. Each finished mapping raises CreationCompleeted, and if the mapper is
 * then idle and items wait, the next queued item is started.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;


using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.CloudPluginBase;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.FrontendPlugin;

namespace Evderen.PExplorer.TagCloudPlugin.TagCloud.NonGUI_generator
{
    public class GeneratorSettings : TagCloudSettings
    {
        public GeneratorSettings() : base(null) { }
    }

    public class TagCloudGenerator
    {
        #region Members
        private string[] _exWords;
        private MapAsyncCompletedEventHandler creationCompleted;
        private DataMapper dataMapper;
        /// <summary>
        /// One shared settings instance is handed to every strategy that takes settings.
        /// </summary>
        private GeneratorSettings dummySettings = new GeneratorSettings();
        #endregion Members

        protected readonly WorkerQueue<ProcessingItem> workerQueue;

        public TagCloudGenerator() : base() 
        {
            workerQueue = new WorkerQueue<ProcessingItem>(2);
            dataMapper = new DataMapper();
            // Subscribing here, before any MapAsync call, lets each completion drain the queue.
            dataMapper.MapAsyncCompleted += dataMapper_MapAsyncCompleted;
        }
        public string[] ExceptionalWords 
		{
            get { return _exWords; }
            // The value is stored as returned by CloudSettings.SetExWords, not as assigned.
            set { _exWords = CloudSettings.SetExWords(value); }
        }
        public int TagsLimit { get; set; }


        protected bool QueueCanProceed()
        {
            // Both are needed: a new item starts only when one is waiting and the mapper is idle.
            return !workerQueue.IsEmpty && !dataMapper.WorkerBusy;
        }

        public void SheduleCreation(Artifact art)
        {
            // ExceptionalWords must be non-null by now, since its Length is read below.
            ExtractionStrategy strategy = CreateCompatibleExtractionStrategy(art, dummySettings);
            
            // Clone the dictionary to active lists for this concrete item
            string[] arr = new string[ExceptionalWords.Length];
            ExceptionalWords.CopyTo(arr, 0); 
            
            // TagsLimit is read once here, so later changes do not affect this item.
            ProcessingItem item = new ProcessingItem(strategy, art, arr, TagsLimit);
            
            if (dataMapper.WorkerBusy)
                workerQueue.Enqueue(item, true);
            else
                dataMapper.MapAsync(item);
        }

        private ExtractionStrategy CreateCompatibleExtractionStrategy(Artifact a, GeneratorSettings settings)
        {
            // The first matching check wins, and pages are tested before anything else.
            if (ArtifactProcessor.IsPage(a))
                return new HTMLPageTagExtractionStrategy();

            else if (a.Children != null)
            {
                // Checks that depend on Children run only when Children is not null.
                if (ArtifactProcessor.IsOutboundLinks(a))
                    return new OutboundsExtractionStrategy(settings);
                else if (ArtifactProcessor.IsDeliciousRoot(a))
                    return new DeliciousRootTagExtractionStrategy();
                else if (ArtifactProcessor.IsSearchRoot(a))
                    return new SerchesExtractionStrategy(settings);
                else if (ArtifactProcessor.IsCachable(a))
                    return new PageHolderExtractionStrategy(settings);
            }
            // Fallback for artifacts that match none of the checks above.
            return new DummyTagExtractionStrategy();
        }

        // The called delegate
        private void dataMapper_MapAsyncCompleted(ProcessingResult res)
        {
            // Invoke the derived callback if not null
            if (creationCompleted != null)
                creationCompleted.Invoke(res);

            // The subscribers run first, and only then is the next queued item started.
            if (QueueCanProceed())
                dataMapper.MapAsync(workerQueue.PopItem());
        }

        public event MapAsyncCompletedEventHandler CreationCompleeted
        {
            // Synchronized locks the instance, so concurrent add and remove calls do not lose
            // handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { creationCompleted += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { creationCompleted -= value; }
        }
    }
}
