/*
 * Declares the creatable COM class for tree items. Because it is ComImport with a Guid, new
 * MTItemClass() makes the runtime create the COM object by that class id, and every member call is
 * forwarded to that object. It implements both IMTItem and MTItem, and ClassInterfaceType.None
 * means no extra interface is generated for the class itself.
 */
namespace SaveToBMP
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("67E66992-F81A-11D6-BC0F-F7B40157DC26"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class MTItemClass : IMTItem, MTItem
    {
        /// <summary>
        /// Each extern virtual member repeats the dispatch id of its IMTItem counterpart; the
        /// runtime supplies the body and routes the call to the COM object.
        /// </summary>
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Delete();
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DeleteChildren();
        /// <summary>
        /// Data again appears as three accessors on dispatch id 0x10: a read, a by-value write and
        /// a by-reference write of one VARIANT value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x10)] [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object get_Data();
        [DispId(0x10), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void let_Data([MarshalAs(UnmanagedType.Struct), In] object Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x10)]
        public virtual extern void set_Data([MarshalAs(UnmanagedType.Struct), In] ref object Value);
        [DispId(0x11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern MTItem GetFirstChild();
        [DispId(0x12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern MTItem GetLastChild();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x13)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern MTItem GetNextChild([MarshalAs(UnmanagedType.Interface), In] MTItem Item);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(20)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern MTItem GetPrevChild([MarshalAs(UnmanagedType.Interface), In] MTItem Item);
    }
}
