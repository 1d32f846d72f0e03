/*
 * Managed declaration of the native IFilter interface, which extracts text and property values
 * from documents chunk by chunk. PreserveSig keeps each native status as a return value instead of
 * an exception, so end-of-data codes can be tested in a read loop.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Evderen.PExplorer.DocumentManager.IFilter
{
    /// <summary>
    /// Provide interface to IFilter object
    /// </summary>
    [
    ComImport,
    Guid("89BCB740-6119-101A-BCB7-00DD010655AF"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
    ]
    internal interface IFilter
    {
        [PreserveSig]
        IFilterReturnCode Init(IFILTER_INIT grfFlags, int cAttributes, IntPtr aAttributes, out IFILTER_FLAGS pdwFlags);

        [PreserveSig]
        IFilterReturnCode GetChunk(out STAT_CHUNK pStat);

        /// <summary>
        /// pcwcBuffer goes in as the buffer size in characters and comes back as the number of
        /// characters written.
        /// </summary>
        [PreserveSig]
        IFilterReturnCode GetText(ref UInt32 pcwcBuffer,
            [Out]
            [MarshalAs(UnmanagedType.LPArray)]
            char[] awcBuffer);

        [PreserveSig]
        Int32 GetValue(ref IntPtr PropVal);

        [PreserveSig]
        Int32 BindRegion(ref FILTERREGION origPos, ref Guid riid, ref object ppunk);
    }
}
