/*
 * Declares the main COM tree control interface: font, begin and end update, expand and collapse,
 * lookup by coordinates, loading and saving files, image and state lists, a parent handle and
 * SaveToBMP. Because it is dual and ComImport, each call runs through the COM object's vtable in
 * declaration order, so reordering members breaks binding. Items passed in and returned are the
 * same MTItem references used by IMTItem and IMTItems.
 */
namespace SaveToBMP
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using stdole;

    [ComImport, Guid("67E66981-F81A-11D6-BC0F-F7B40157DC26"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IMetaTreeX
    {
        /// <summary>
        /// The get, let and set of Font share dispatch id -512, the standard font property id, so
        /// they form one property carried as stdole IFontDisp; let takes the font directly and set
        /// takes it by reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(-512)] [return: MarshalAs(UnmanagedType.Interface), ComAliasName("stdole.IFontDisp")]
        IFontDisp get_Font();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(-512)]
        void let_Font([MarshalAs(UnmanagedType.Interface), ComAliasName("stdole.IFontDisp"), In] IFontDisp Value);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(-512)]
        void set_Font([MarshalAs(UnmanagedType.Interface), ComAliasName("stdole.IFontDisp"), In] ref IFontDisp Value);
        /// <summary>
        /// Dispatch id -552 is the standard about-box id.
        /// </summary>
        [DispId(-552), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AboutBox();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        void BeginUpdate();
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void EndUpdate();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        void FullCollapse();
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void FullExpand();
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Reset();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        void ExpandItem([MarshalAs(UnmanagedType.Interface), In] MTItem Item);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void CollapseItem([MarshalAs(UnmanagedType.Interface), In] MTItem Item);
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
        MTItem GetItemAt([In] int x, [In] int y);
        [DispId(9), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
        MTItem GetNearestItem([In] int x, [In] int y);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
        void UpdateTree([MarshalAs(UnmanagedType.Interface), In] MTItem Item);
        /// <summary>
        /// Unicode defaults to false, so a call that leaves it out passes false to the COM method;
        /// SaveToFile has the same default.
        /// </summary>
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void LoadFromFile([MarshalAs(UnmanagedType.BStr), In] string FileName, [In] bool Unicode = false);
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SaveToFile([MarshalAs(UnmanagedType.BStr), In] string FileName, [In] bool Unicode = false);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x26)]
        void MoveToCenter([MarshalAs(UnmanagedType.Interface), In] MTItem Item);
        [DispId(0x2a), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ShowMetaTreeEditor();
        /// <summary>
        /// Image and state lists cross as IDispatch objects, and their getters and setters use
        /// separate dispatch ids (0x29 and 0x2c, 0x2b and 0x2e) rather than one property id, so
        /// each is its own method call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x29)] [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetImageList();
        [DispId(0x2c), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetImageList([MarshalAs(UnmanagedType.IDispatch), In] object Value);
        [DispId(0x2b), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetStateList();
        [DispId(0x2e), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetStateList([MarshalAs(UnmanagedType.IDispatch), In] object Value);
        /// <summary>
        /// SetImageList2 and SetParent take an OLE_HANDLE as a 32-bit int, a raw handle, unlike
        /// SetImageList, which takes an object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0xcc)]
        void SetImageList2([ComAliasName("stdole.OLE_HANDLE"), In] int Value);
        [DispId(0xcd), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetParent([ComAliasName("stdole.OLE_HANDLE"), In] int Value);
        /// <summary>
        /// PixelFormat is marked optional, so a caller may leave it out; FileName travels as a
        /// BSTR.
        /// </summary>
        [DispId(0xcf), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SaveToBMP([MarshalAs(UnmanagedType.BStr), In] string FileName, [Optional, In] TxPixelFormat PixelFormat);
    }
}
