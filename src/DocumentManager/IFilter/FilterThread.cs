/*
 * Reads the text of a document through the IFilter that Windows has registered for its extension.
 * Filters are in-process COM servers, so one background STA thread serves the requests in turn; a
 * caller waits for its answer at most TimeoutMs. Where there is no Windows, there are no filters.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace Evderen.PExplorer.DocumentManager.IFilter
{
    public static class FilterThread
    {
        /// <summary>
        /// How long Process waits for its own request, 60000 ms or one minute, before it gives up
        /// on the worker thread and returns null.
        /// </summary>
        private const int TimeoutMs = 60000;
        /// <summary>
        /// Read uses this string as the subkey name under a handler's PersistentAddinsRegistered
        /// key to find the filter class CLSID.
        /// </summary>
        private const string IFilterId = "{89BCB740-6119-101A-BCB7-00DD010655AF}";

        /// <summary>
        /// One unit of work passed from Process to the worker. The worker writes Text before it
        /// sets Done, and Process reads Text only after Wait returns true, so the event orders the
        /// write before the read.
        /// </summary>
        private class Request
        {
            public string File;
            public string Text;
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
        }

        /// <summary>
        /// Guards the creation, use and replacement of queue, so Dispose cannot complete a
        /// collection between Process's null check and its Add.
        /// </summary>
        private static readonly object sync = new object();
        /// <summary>
        /// Null before the first request and after Dispose. Each worker thread gets the collection
        /// it was started with as its argument, so replacing this field does not stop an older
        /// thread's loop.
        /// </summary>
        private static BlockingCollection<Request> queue;

        /// <summary>
        /// Has the signature of the DllGetClassObject export that Read calls through a raw function
        /// pointer. The out parameter is marshalled as a COM interface.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int DllGetClassObject(ref Guid clsid, ref Guid iid, [MarshalAs(UnmanagedType.Interface)] out object ppv);

        /// <summary>
        /// Loads the filter's server DLL by the path taken from InprocServer32.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string fileName);

        /// <summary>
        /// Export names are ANSI, hence CharSet.Ansi here and Unicode for LoadLibrary.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        private static extern IntPtr GetProcAddress(IntPtr module, string procName);

        /// <summary>
        /// The text of the document, or null when no filter is registered, it fails or it takes too long.
        /// </summary>
        public static string Process(string fileName)
        {
            // Without Windows there is no registry or COM, so the method returns before any thread
            // is started.
            if (!OperatingSystem.IsWindows())
                return null;
            var request = new Request { File = fileName };
            lock (sync)
            {
                // The first request, and the first one after a Dispose, creates a fresh queue and
                // thread and passes that queue to Run.
                if (queue == null)
                {
                    queue = new BlockingCollection<Request>();
                    // Runs as a background thread so that a thread stuck inside a filter does not
                    // keep the process alive.
                    var thread = new Thread(Run) { IsBackground = true, Name = "IFilter" };
                    // The apartment state can only be set before Start. Every filter is created
                    // and used on this one STA thread.
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start(queue);
                }
                // The Add happens under the lock, so it always goes to a queue that is not yet
                // completed.
                queue.Add(request);
            }
            // If the wait times out, the request stays with the old thread, and any Text it gets
            // later is never read.
            if (request.Done.Wait(TimeoutMs))
                return request.Text;
            Dispose(); // the thread hangs in a filter: the next request gets a new one
            return null;
        }

        /// <summary>
        /// Lets the thread end once the requests already queued are served.
        /// </summary>
        public static void Dispose()
        {
            // CompleteAdding lets GetConsumingEnumerable in Run finish once the items already
            // queued are served. Setting the field to null makes the next Process start a new
            // thread, and a second call finds null and does nothing.
            lock (sync)
            {
                if (queue != null)
                    queue.CompleteAdding();
                queue = null;
            }
        }

        /// <summary>
        /// Serves requests one at a time in the order they were added, and returns when its
        /// collection is completed and empty.
        /// </summary>
        private static void Run(object requests)
        {
            foreach (var request in ((BlockingCollection<Request>)requests).GetConsumingEnumerable())
            {
                // An exception from Read leaves Text null.
                try
                {
                    request.Text = Read(request.File);
                }
                catch (Exception)
                {
                }
                // Done is set in every case, so a failed read answers at once instead of after the
                // full timeout.
                request.Done.Set();
            }
        }

        /// <summary>
        /// Returns the default (unnamed) value of an HKEY_CLASSES_ROOT key, or null when the key is
        /// missing or the value is not a string.
        /// </summary>
        private static string ClassesRootValue(string key)
        {
            using (var k = Registry.ClassesRoot.OpenSubKey(key))
                return k == null ? null : k.GetValue(null) as string;
        }

        private static string Read(string file)
        {
            // extension -> persistent handler -> filter class -> in-process server
            string handler = ClassesRootValue(Path.GetExtension(file) + @"\PersistentHandler");
            // Each step runs only when the one before it found something, so any missing registry
            // link ends with entry equal to zero.
            string clsid = handler == null ? null : ClassesRootValue(@"CLSID\" + handler + @"\PersistentAddinsRegistered\" + IFilterId);
            string dll = clsid == null ? null : ClassesRootValue(@"CLSID\" + clsid + @"\InprocServer32");
            IntPtr module = dll == null ? IntPtr.Zero : LoadLibrary(dll);
            IntPtr entry = module == IntPtr.Zero ? IntPtr.Zero : GetProcAddress(module, "DllGetClassObject");
            // Zero here covers every missing registry value as well as a failed load or a missing
            // export.
            if (entry == IntPtr.Zero)
                return null;

            // The clsid string from the registry is parsed into the class to ask the factory for.
            Guid classId = new Guid(clsid), factoryId = typeof(IClassFactory).GUID, filterId = typeof(IFilter).GUID;
            object factory, instance;
            // Any nonzero HRESULT from the export means no factory, and the method returns null.
            if (Marshal.GetDelegateForFunctionPointer<DllGetClassObject>(entry)(ref classId, ref factoryId, out factory) != 0)
                return null;
            ((IClassFactory)factory).CreateInstance(null, ref filterId, out instance);
            // Only the filter instance is kept, so the factory is released right after it has
            // created the instance.
            Marshal.ReleaseComObject(factory);
            var filter = (IFilter)instance;
            // The finally releases the filter on every path after creation, including a failed
            // Init and any exception.
            try
            {
                ((IPersistFile)filter).Load(file, 0);
                IFILTER_FLAGS flags;
                // These flags ask the filter for canonical paragraphs, hyphens and spaces and for
                // hard line breaks.
                var init = IFILTER_INIT.CANON_PARAGRAPHS | IFILTER_INIT.HARD_LINE_BREAKS | IFILTER_INIT.CANON_HYPHENS
                    | IFILTER_INIT.CANON_SPACES | IFILTER_INIT.APPLY_INDEX_ATTRIBUTES | IFILTER_INIT.INDEXING_ONLY;
                // Chunks can only be read after a successful Init.
                if (filter.Init(init, 0, IntPtr.Zero, out flags) != IFilterReturnCode.S_OK)
                    return null;

                var text = new StringBuilder();
                // One 4096-character buffer is reused for every GetText call.
                var buffer = new char[4096];
                STAT_CHUNK chunk;
                IFilterReturnCode rc;
                // The loop runs until the filter reports the end of its chunks.
                while ((rc = filter.GetChunk(out chunk)) != IFilterReturnCode.FILTER_E_END_OF_CHUNKS)
                {
                    // An unavailable embedding or link skips only that chunk.
                    if (rc == IFilterReturnCode.FILTER_E_EMBEDDING_UNAVAILABLE || rc == IFilterReturnCode.FILTER_E_LINK_UNAVAILABLE)
                        continue;
                    // Any other error stops reading, and the text gathered so far is still
                    // returned.
                    if (rc != IFilterReturnCode.S_OK)
                        break;
                    // Value chunks are skipped; only text chunks are appended.
                    if ((chunk.flags & CHUNKSTATE.CHUNK_TEXT) == 0)
                        continue;
                    // Adds no separator before the first text, a space for an end-of-word break
                    // and a newline for any other break. Chunks with no break are joined directly;
                    // for example, "Hello" then "world" with an end-of-word break gives "Hello
                    // world".
                    if (text.Length > 0 && chunk.breakType != CHUNK_BREAKTYPE.CHUNK_NO_BREAK)
                        text.Append(chunk.breakType == CHUNK_BREAKTYPE.CHUNK_EOW ? ' ' : '\n');
                    // The length is in/out: on the way in it is the buffer's capacity, and on the
                    // way out it is the number of characters the filter wrote.
                    uint length = (uint)buffer.Length;
                    // A chunk is read in pieces while GetText returns S_OK. FILTER_S_LAST_TEXT
                    // delivers the final piece, and any other code ends this chunk's text.
                    while ((rc = filter.GetText(ref length, buffer)) == IFilterReturnCode.S_OK || rc == IFilterReturnCode.FILTER_S_LAST_TEXT)
                    {
                        text.Append(buffer, 0, (int)length);
                        if (rc == IFilterReturnCode.FILTER_S_LAST_TEXT)
                            break;
                        // Reset to the capacity because the previous call overwrote length with
                        // the number of characters it wrote.
                        length = (uint)buffer.Length;
                    }
                }
                // A document that yields no text chunks gives an empty string, not null.
                return text.ToString();
            }
            finally
            {
                Marshal.ReleaseComObject(filter);
            }
        }
    }
}
