/*
 * Managed view of the COM class factory interface, used to create an object by interface id.
 * Because it is IUnknown-based, its methods must stay in native slot order, and its Guid must
 * match the native id for the cast to succeed.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Evderen.PExplorer.DocumentManager.IFilter
{
    /// <summary>
    /// Provide interface with COM-classes
    /// </summary>
    [ComImport]
    [Guid("00000001-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(false)]
    internal interface IClassFactory
    {
        void CreateInstance(
            [MarshalAs(UnmanagedType.Interface)] object pUnkOuter,
            ref Guid refiid,
            [MarshalAs(UnmanagedType.Interface)] out object ppunk);

        void LockServer(bool fLock);
    }
}
