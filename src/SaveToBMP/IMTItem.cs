/*
 * Declares the managed view of a COM tree item, covering deletion, a data value and navigation
 * among its children. The runtime supplies every body and forwards the call to the COM object, and
 * because PreserveSig is absent a failing HRESULT surfaces as an exception.
 */
namespace SaveToBMP
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// As a dual ComImport interface, its member order must match the COM vtable, so reordering or
    /// inserting members would send later calls to the wrong slot.
    /// </summary>
    [ComImport, Guid("67E66990-F81A-11D6-BC0F-F7B40157DC26"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IMTItem
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)]
        void Delete();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)]
        void DeleteChildren();
        /// <summary>
        /// get_Data, let_Data and set_Data share dispatch id 0x10, so together they form one
        /// property; the value crosses as a VARIANT, passed directly to let and by reference to
        /// set.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x10)] [return: MarshalAs(UnmanagedType.Struct)]
        object get_Data();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x10)]
        void let_Data([MarshalAs(UnmanagedType.Struct), In] object Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x10)]
        void set_Data([MarshalAs(UnmanagedType.Struct), In] ref object Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x11)] [return: MarshalAs(UnmanagedType.Interface)]
        MTItem GetFirstChild();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x12)] [return: MarshalAs(UnmanagedType.Interface)]
        MTItem GetLastChild();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x13)] [return: MarshalAs(UnmanagedType.Interface)]
        MTItem GetNextChild([MarshalAs(UnmanagedType.Interface), In] MTItem Item);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(20)] [return: MarshalAs(UnmanagedType.Interface)]
        MTItem GetPrevChild([MarshalAs(UnmanagedType.Interface), In] MTItem Item);
    }
}
