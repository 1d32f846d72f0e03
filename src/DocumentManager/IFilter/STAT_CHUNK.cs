/*
 * Chunk description filled in by IFilter.GetChunk. Its fields mirror the native structure in
 * order, the enums are marshalled as 32-bit unsigned values, and FULLPROPSPEC names the property a
 * chunk belongs to.
 */
using System;
using System.Runtime.InteropServices;

namespace Evderen.PExplorer.DocumentManager.IFilter
{
    /// <summary>
    /// Provide information about region that was returned
    /// from method GetChunk
    /// </summary>
    public struct STAT_CHUNK
    {
        public Int32 idChunk;

        [MarshalAs(UnmanagedType.U4)]
        public CHUNK_BREAKTYPE breakType;

        [MarshalAs(UnmanagedType.U4)]
        public CHUNKSTATE flags;

        public Int32 locale;
        public FULLPROPSPEC attribute;

        public Int32 idChunkSource;
        public Int32 cwcStartSource;
        public Int32 cwcLenSource;
    }

    public struct FULLPROPSPEC
    {
        public Guid guidPropSet;
        public PROPSPEC psProperty;
    }
}
