/*
 * Native property specifier laid out as a union: propid and lpwstr share an offset, and ulKind
 * tells which one is set.
 */
using System;
using System.Runtime.InteropServices;

namespace Evderen.PExplorer.DocumentManager.IFilter
{
    [StructLayout(LayoutKind.Explicit)]
    public struct PROPSPEC
    {
        [FieldOffset(0)]
        public Int32 ulKind;
        [FieldOffset(sizeof(Int32))]
        public Int32 propid;
        [FieldOffset(sizeof(Int32))]
        public IntPtr lpwstr;
    }
}
