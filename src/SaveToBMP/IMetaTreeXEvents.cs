/*
 * Declares the event interface the tree control calls into, covering clicks, selection, info tips,
 * expanding and collapsing, deletion, start, move and end of moving, and raw mouse input. Because
 * it is a pure dispinterface, calls arrive by dispatch id: each DispId must match the control's,
 * and member order does not matter. PreserveSig keeps each signature as declared, with no HRESULT
 * mapped to an exception. Each event has a matching delegate type in this namespace with the same
 * parameters.
 */
namespace SaveToBMP
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("67E66983-F81A-11D6-BC0F-F7B40157DC26"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IMetaTreeXEvents
    {
        [DispId(2), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnClick();
        /// <summary>
        /// The moving events carry only coordinates and no item, unlike the selection, expand and
        /// collapse events.
        /// </summary>
        [DispId(7), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnEndMoving([In] int x, [In] int y);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)]
        void OnMoving([In] int x, [In] int y);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(15)]
        void OnStartMoving([In] int x, [In] int y);
        [DispId(1), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnSelect([MarshalAs(UnmanagedType.Interface)] MTItem Item);
        [DispId(3), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnUnselect([MarshalAs(UnmanagedType.Interface)] MTItem Item);
        /// <summary>
        /// InfoTip is an in-out BSTR, so the handler receives the current text and whatever it
        /// assigns is marshaled back to the control.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnInfoTip([MarshalAs(UnmanagedType.Interface)] MTItem Item, [Out, In, MarshalAs(UnmanagedType.BStr)] ref string InfoTip);
        [DispId(5), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnCollapsed([MarshalAs(UnmanagedType.Interface)] MTItem Item);
        /// <summary>
        /// AllowCollapsing is in-out, so a handler can change it and the new value is returned to
        /// the control; AllowExpansion in OnExpanding works the same way.
        /// </summary>
        [DispId(6), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnCollapsing([MarshalAs(UnmanagedType.Interface)] MTItem Item, [Out, In] ref bool AllowCollapsing);
        [DispId(8), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnDblClick([MarshalAs(UnmanagedType.Interface)] MTItem Item, [In] int x, [In] int y);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
        void OnDeletion([MarshalAs(UnmanagedType.Interface)] MTItem Item);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
        void OnExpanded([MarshalAs(UnmanagedType.Interface)] MTItem Item);
        [DispId(11), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnExpanding([MarshalAs(UnmanagedType.Interface)] MTItem Item, [Out, In] ref bool AllowExpansion);
        /// <summary>
        /// Dispatch ids -605, -606 and -607 are the standard mouse down, move and up ids; Button
        /// and Shift are 16-bit values, while x and y are 32-bit.
        /// </summary>
        [DispId(-605), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnMouseDown([In] short Button, [In] short Shift, [In] int x, [In] int y);
        [DispId(-606), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnMouseMove([In] short Button, [In] short Shift, [In] int x, [In] int y);
        [DispId(-607), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnMouseUp([In] short Button, [In] short Shift, [In] int x, [In] int y);
    }
}
