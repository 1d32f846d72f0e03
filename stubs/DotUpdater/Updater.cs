// Small working replacement standing in for the DotUpdater library (Updater, Logger, UpdaterException):
// only the members this project calls. The feed is an XML manifest, named by a file path or an
// http(s) URL, with the offered version and the files to download; the first file is the installer:
//   <update version="2.0.0.0">
//     <file>PNavigatorSetup.exe</file>
//   </update>
// A file entry is a path or URL, relative to the manifest's own location.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Microsoft.ApplicationBlocks.Updater;

namespace DotUpdater
{
    public class Logger
    {
        public virtual void LogWarning(string info)
        {
            Trace.WriteLine(info, "Updater");
        }

        public virtual void LogException(Exception e)
        {
            Trace.WriteLine(e, "Updater");
        }

        public virtual void LogAndThrowException(Exception exception)
        {
            throw exception;
        }
    }

    public class UpdaterException : Exception
    {
        public UpdaterException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class Updater : IDisposable
    {
        /// <summary>
        /// Written into AppDataPath after the last file of a download, holding its version, so a
        /// later check can tell a finished download from older or partial files of the same names.
        /// </summary>
        private const string DownloadedMarker = "downloaded.version";

        private readonly Logger log;
        private readonly string feedUrl;
        private readonly HttpClient http = new HttpClient();
        private string appDataPath;

        public event EventHandler<TaskEventArgs> OnDownloadCompleted;
        public event EventHandler<DownloadTaskErrorEventArgs> OnDownloadError;
        public event EventHandler<DownloadTaskProgressEventArgs> OnDownloadProgress;

        public Updater(Logger log, string feedUrl)
        {
            this.log = log;
            this.feedUrl = feedUrl;
        }

        /// <summary>
        /// The folder updates are downloaded into; setting it creates the folder.
        /// </summary>
        public string AppDataPath
        {
            get { return appDataPath; }
            set
            {
                appDataPath = value;
                Directory.CreateDirectory(value);
            }
        }

        /// <summary>
        /// Reads the feed and returns null when its version is not newer than the entry assembly's
        /// version; otherwise a task for it, marked Downloaded when AppDataPath already holds it.
        /// Any failure to read the feed is thrown as an UpdaterException.
        /// </summary>
        public UpdaterTask CheckForUpdates()
        {
            try
            {
                Uri feed = Uri.TryCreate(feedUrl, UriKind.Absolute, out Uri uri) ? uri : new Uri(Path.GetFullPath(feedUrl));
                XElement manifest;
                long length;
                using (Stream stream = OpenRead(feed, out length))
                    manifest = XDocument.Load(stream).Root;

                Version version = Version.Parse((string)manifest.Attribute("version"));
                if (version <= Assembly.GetEntryAssembly().GetName().Version)
                    return null;

                List<Uri> sources = new List<Uri>();
                List<string> files = new List<string>();
                foreach (XElement file in manifest.Elements("file"))
                {
                    Uri source = new Uri(feed, file.Value.Trim());
                    sources.Add(source);
                    files.Add(Path.GetFileName(Uri.UnescapeDataString(source.AbsolutePath)));
                }

                UpdaterTask task = new UpdaterTask(version.ToString(), AppDataPath, files.ToArray(), sources.ToArray());
                string marker = Path.Combine(AppDataPath, DownloadedMarker);
                task.Downloaded = File.Exists(marker) && File.ReadAllText(marker) == task.Version
                                  && files.TrueForAll(f => File.Exists(Path.Combine(AppDataPath, f)));
                return task;
            }
            catch (Exception e)
            {
                UpdaterException error = new UpdaterException("Unable to check for updates: " + e.Message, e);
                log.LogAndThrowException(error);
                throw error;
            }
        }

        /// <summary>
        /// Downloads the task's files into DownloadFilesBase on a worker thread, raising
        /// OnDownloadProgress per chunk (when the size is known), then OnDownloadCompleted, or
        /// OnDownloadError on a failure. The events fire on the worker thread.
        /// </summary>
        public void BeginDownload(UpdaterTask task)
        {
            new Thread(() => Download(task)) { IsBackground = true }.Start();
        }

        private void Download(UpdaterTask task)
        {
            try
            {
                string marker = Path.Combine(task.DownloadFilesBase, DownloadedMarker);
                File.Delete(marker);

                byte[] buffer = new byte[81920];
                for (int i = 0; i < task.Files.Length; i++)
                {
                    long total;
                    using (Stream source = OpenRead(task.Sources[i], out total))
                    using (Stream target = File.Create(Path.Combine(task.DownloadFilesBase, task.Files[i])))
                    {
                        long transferred = 0;
                        int read;
                        while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            target.Write(buffer, 0, read);
                            transferred += read;
                            if (total > 0 && OnDownloadProgress != null)
                                OnDownloadProgress(this, new DownloadTaskProgressEventArgs(task, total, transferred));
                        }
                    }
                }

                File.WriteAllText(marker, task.Version);
                task.Downloaded = true;
            }
            catch (Exception e)
            {
                log.LogException(e);
                if (OnDownloadError != null)
                    OnDownloadError(this, new DownloadTaskErrorEventArgs(task, e));
                return;
            }

            if (OnDownloadCompleted != null)
                OnDownloadCompleted(this, new TaskEventArgs(task));
        }

        /// <summary>
        /// Starts the downloaded installer (the task's first file) through the shell.
        /// </summary>
        public void Install(UpdaterTask task)
        {
            Process.Start(new ProcessStartInfo(Path.Combine(task.DownloadFilesBase, task.Files[0])) { UseShellExecute = true });
        }

        /// <summary>
        /// Opens a file URI from disk and any other URI over HTTP; length is -1 when the server
        /// does not say it.
        /// </summary>
        private Stream OpenRead(Uri uri, out long length)
        {
            if (uri.IsFile)
            {
                FileStream file = File.OpenRead(uri.LocalPath);
                length = file.Length;
                return file;
            }

            HttpResponseMessage response = http.Send(new HttpRequestMessage(HttpMethod.Get, uri), HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();
            length = response.Content.Headers.ContentLength ?? -1;
            return response.Content.ReadAsStream();
        }

        public void Dispose()
        {
            http.Dispose();
        }
    }
}
