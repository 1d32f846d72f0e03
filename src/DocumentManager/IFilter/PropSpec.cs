/*
 * Native property specifier: ulKind tells which member of the union that follows is set, propid
 * or lpwstr. The union is aligned for its pointer, so it starts at offset 4 in a 32-bit process
 * and at offset 8 in a 64-bit one.
 */
using System;
using System.Runtime.InteropServices;

namespace Evderen.PExplorer.DocumentManager.IFilter
{
    [StructLayout(LayoutKind.Sequential)]
    public struct PROPSPEC
    {
        public Int32 ulKind;
        public PROPSPEC_UNION value;
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct PROPSPEC_UNION
    {
        [FieldOffset(0)]
        public Int32 propid;
        [FieldOffset(0)]
        public IntPtr lpwstr;
    }
}
