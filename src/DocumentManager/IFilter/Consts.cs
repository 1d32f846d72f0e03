/*
 * Flag and state values for the Windows IFilter text extraction interface. They are passed to
 * native filter code or read back from it, so each number must match the system definitions.
 */
using System;

namespace Evderen.PExplorer.DocumentManager.IFilter
{
    [Flags]
    internal enum IFILTER_FLAGS
    {
        IFILTER_FLAGS_OLE_PROPERTIES = 1,
    }

    [Flags]
    internal enum IFILTER_INIT
    {
        NONE = 0,
        CANON_PARAGRAPHS = 1,
        HARD_LINE_BREAKS = 2,
        CANON_HYPHENS = 4,
        CANON_SPACES = 8,
        APPLY_INDEX_ATTRIBUTES = 16,
        APPLY_CRAWL_ATTRIBUTES = 256,
        APPLY_OTHER_ATTRIBUTES = 32,
        INDEXING_ONLY = 64,
        SEARCH_LINKS = 128,
        FILTER_OWNED_VALUE_OK = 512,
    }

    /// <summary>
    /// Tells whether a chunk holds text to read with GetText or a property value to read with
    /// GetValue.
    /// </summary>
    public enum CHUNKSTATE
    {
        CHUNK_TEXT = 0x1,
        CHUNK_VALUE = 0x2,
        CHUNK_FILTER_OWNED_VALUE = 0x4
    }
    public enum CHUNK_BREAKTYPE
    {
        CHUNK_NO_BREAK = 0,
        CHUNK_EOW = 1,
        CHUNK_EOS = 2,
        CHUNK_EOP = 3,
        CHUNK_EOC = 4
    }
}
