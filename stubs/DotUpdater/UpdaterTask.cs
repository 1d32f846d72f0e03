// Small replacement standing in for the Microsoft.ApplicationBlocks.Updater types that DotUpdater hands out
// (UpdaterTask and the download event arguments): only the members this project calls.
using System;

namespace Microsoft.ApplicationBlocks.Updater
{
    /// <summary>
    /// One update found in the feed: its version, and the files that are (or will be) downloaded
    /// into DownloadFilesBase. Files holds the local file names; the first one is the installer.
    /// </summary>
    public class UpdaterTask
    {
        internal UpdaterTask(string version, string downloadFilesBase, string[] files, Uri[] sources)
        {
            Version = version;
            DownloadFilesBase = downloadFilesBase;
            Files = files;
            Sources = sources;
        }

        public string Version { get; private set; }

        public string DownloadFilesBase { get; private set; }

        public string[] Files { get; private set; }

        public bool Downloaded { get; internal set; }

        /// <summary>
        /// Where each of Files is downloaded from, in the same order.
        /// </summary>
        internal Uri[] Sources { get; private set; }
    }

    public class TaskEventArgs : EventArgs
    {
        public TaskEventArgs(UpdaterTask task)
        {
            Task = task;
        }

        public UpdaterTask Task { get; private set; }
    }

    public class DownloadTaskErrorEventArgs : TaskEventArgs
    {
        public DownloadTaskErrorEventArgs(UpdaterTask task, Exception exception) : base(task)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    public class DownloadTaskProgressEventArgs : TaskEventArgs
    {
        public DownloadTaskProgressEventArgs(UpdaterTask task, long bytesTotal, long bytesTransferred) : base(task)
        {
            BytesTotal = bytesTotal;
            BytesTransferred = bytesTransferred;
        }

        public long BytesTotal { get; private set; }

        public long BytesTransferred { get; private set; }
    }
}
