/*
 * Region inside a chunk as BindRegion takes it: the chunk id, the first character and the length
 * in characters.
 */
using System;

namespace Evderen.PExplorer.DocumentManager.IFilter
{
    /// <summary>
    /// Structure provide extended data about region that was returned 
    /// from method GetChunk
    /// </summary>
    internal struct FILTERREGION
    {
        public Int32 idChunk;
        public Int32 cwcStart;
        public Int32 cwcExtent;
    }
}
