/*
 * Declares managed views of a COM tree control and its item collection so that .NET code can drive
 * them. The enums mirror the control's option values, MetaTreeXClass stands for the control
 * itself, and MTItemsClass stands for a collection of its MTItem nodes. Neither class has a
 * managed body: the runtime forwards each extern member to the COM object, matched by the DispId
 * on that member. Events the control raises reach managed handlers through the source interface
 * named on MetaTreeXClass. Enum values, Guids and DispIds must stay as they are, because the COM
 * side interprets them by number or identity.
 */
namespace SaveToBMP
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Collections;
    
    
    /// <summary>
    /// The integer value of each member is what crosses to the COM control, so renumbering or
    /// reordering members changes what the control receives; for example, passing mtbimTile sends
    /// 2.
    /// </summary>
    [Guid("2CAE2946-F91E-4138-855A-B23E7331011A")]
    public enum TxBackgroundImageMode
    {
        
        mtbimStretch = 0,
        
        mtbimCenter = 1,
        
        mtbimTile = 2,
    }
    
    [Guid("50FF710E-8467-418B-860C-8DA0D64D9135")]
    public enum TxAlignment
    {
        
        taLeftJustify = 0,
        
        taRightJustify = 1,
        
        taCenter = 2,
    }
    
    [Guid("64F8A8A6-151C-4771-B436-412BF890559A")]
    public enum TxMTArrangement
    {
        
        mtClockwise = 0,
        
        mtCounterClockwise = 1,
    }
    
    [Guid("67E66987-F81A-11D6-BC0F-F7B40157DC26")]
    public enum TxBorderStyle
    {
        
        bsNone = 0,
        
        bsSingle = 1,
    }
    
    [Guid("67E66988-F81A-11D6-BC0F-F7B40157DC26")]
    public enum TxImagePosition
    {
        
        ipLeft = 0,
        
        ipTop = 1,
        
        ipRight = 2,
        
        ipBottom = 3,
    }
    
    /// <summary>
    /// SaveToBMP takes this enum, and pfDevice, being 0, is what that method gets when a caller
    /// omits the argument.
    /// </summary>
    [Guid("B40565FF-5115-47FD-8D8A-31F369787C4D")]
    public enum TxPixelFormat
    {
        
        pfDevice = 0,
        
        pf1bit = 1,
        
        pf4bit = 2,
        
        pf8bit = 3,
        
        pf15bit = 4,
        
        pf16bit = 5,
        
        pf24bit = 6,
        
        pf32bit = 7,
    }
    
    [Guid("67E66989-F81A-11D6-BC0F-F7B40157DC26")]
    public enum TxMTStyle
    {
        
        mtsText = 0,
        
        mtsImage = 1,
        
        mtsBoth = 2,
    }
    
    /// <summary>
    /// ComImport with this Guid makes constructing the class create the registered COM object
    /// rather than run managed code. FControl marks it as a control. ClassInterfaceType.None means
    /// its members are reached only through the implemented interfaces. The ComSourceInterfaces
    /// string is a null-terminated list naming the single event interface whose calls feed the
    /// events below.
    /// </summary>
    [Guid("67E66985-F81A-11D6-BC0F-F7B40157DC26")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("SaveToBMP.IMetaTreeXEvents\0\0")]
    [ComImport()]
    public class MetaTreeXClass : IMetaTreeX, MetaTreeX, IMetaTreeXEvents_Event
    {
        
        /// <summary>
        /// -512 is the standard COM Font property id, and the three Font accessors share it as the
        /// get, put-by-value and put-by-reference halves of one property.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-512)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [return: ComAliasName("stdole.IFontDisp")]
        virtual public extern stdole.IFontDisp get_Font();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-512)]
        virtual public extern void let_Font([In()] [MarshalAs(UnmanagedType.Interface)] [ComAliasName("stdole.IFontDisp")] stdole.IFontDisp Value);
        
        /// <summary>
        /// Unlike let_Font, this passes the font by reference, which is the put-by-reference form
        /// of the same property.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-512)]
        virtual public extern void set_Font([In()] [MarshalAs(UnmanagedType.Interface)] [ComAliasName("stdole.IFontDisp")] ref stdole.IFontDisp Value);
        
        /// <summary>
        /// -552 is the standard COM AboutBox id, so hosts that look for that id find this method.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-552)]
        virtual public extern void AboutBox();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        virtual public extern void BeginUpdate();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        virtual public extern void EndUpdate();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        virtual public extern void FullCollapse();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        virtual public extern void FullExpand();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        virtual public extern void Reset();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        virtual public extern void ExpandItem([In()] [MarshalAs(UnmanagedType.Interface)] MTItem Item);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        virtual public extern void CollapseItem([In()] [MarshalAs(UnmanagedType.Interface)] MTItem Item);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        [return: MarshalAs(UnmanagedType.Interface)]
        virtual public extern MTItem GetItemAt([In()] int x, [In()] int y);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        [return: MarshalAs(UnmanagedType.Interface)]
        virtual public extern MTItem GetNearestItem([In()] int x, [In()] int y);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        virtual public extern void UpdateTree([In()] [MarshalAs(UnmanagedType.Interface)] MTItem Item);
        
        /// <summary>
        /// FileName travels as a BSTR, and Unicode defaults to false when omitted; SaveToFile below
        /// follows the same pattern.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        virtual public extern void LoadFromFile([In()] [MarshalAs(UnmanagedType.BStr)] string FileName, [In()] bool Unicode = false);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        virtual public extern void SaveToFile([In()] [MarshalAs(UnmanagedType.BStr)] string FileName, [In()] bool Unicode = false);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(38)]
        virtual public extern void MoveToCenter([In()] [MarshalAs(UnmanagedType.Interface)] MTItem Item);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(42)]
        virtual public extern void ShowMetaTreeEditor();
        
        /// <summary>
        /// The image and state lists come back as plain IDispatch objects typed as object, so
        /// callers must cast them or use late binding to work with them.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(41)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        virtual public extern object GetImageList();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(44)]
        virtual public extern void SetImageList([In()] [MarshalAs(UnmanagedType.IDispatch)] object Value);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(43)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        virtual public extern object GetStateList();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(46)]
        virtual public extern void SetStateList([In()] [MarshalAs(UnmanagedType.IDispatch)] object Value);
        
        /// <summary>
        /// Unlike SetImageList, this takes the list as a handle carried in a 32-bit int
        /// (OLE_HANDLE) rather than as a dispatch object; SetParent passes its handle the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(204)]
        virtual public extern void SetImageList2([In()] [ComAliasName("stdole.OLE_HANDLE")] int Value);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(205)]
        virtual public extern void SetParent([In()] [ComAliasName("stdole.OLE_HANDLE")] int Value);
        
        /// <summary>
        /// Because PixelFormat is marked Optional without a default value, a C# caller that omits
        /// it passes default(TxPixelFormat), which is pfDevice.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(207)]
        virtual public extern void SaveToBMP([In()] [MarshalAs(UnmanagedType.BStr)] string FileName, [In()] [Optional()] TxPixelFormat PixelFormat);
        
        /// <summary>
        /// Each event is extern with no managed accessors, so adding or removing a handler is
        /// carried out through the runtime's COM event plumbing for IMetaTreeXEvents rather than by
        /// managed code.
        /// </summary>
        virtual public extern event IMetaTreeXEvents_OnClickEventHandler OnClick;
        
        virtual public extern event IMetaTreeXEvents_OnEndMovingEventHandler OnEndMoving;
        
        virtual public extern event IMetaTreeXEvents_OnMovingEventHandler OnMoving;
        
        virtual public extern event IMetaTreeXEvents_OnStartMovingEventHandler OnStartMoving;
        
        virtual public extern event IMetaTreeXEvents_OnSelectEventHandler OnSelect;
        
        virtual public extern event IMetaTreeXEvents_OnUnselectEventHandler OnUnselect;
        
        virtual public extern event IMetaTreeXEvents_OnInfoTipEventHandler OnInfoTip;
        
        virtual public extern event IMetaTreeXEvents_OnCollapsedEventHandler OnCollapsed;
        
        virtual public extern event IMetaTreeXEvents_OnCollapsingEventHandler OnCollapsing;
        
        virtual public extern event IMetaTreeXEvents_OnDblClickEventHandler OnDblClick;
        
        virtual public extern event IMetaTreeXEvents_OnDeletionEventHandler OnDeletion;
        
        virtual public extern event IMetaTreeXEvents_OnExpandedEventHandler OnExpanded;
        
        virtual public extern event IMetaTreeXEvents_OnExpandingEventHandler OnExpanding;
        
        virtual public extern event IMetaTreeXEvents_OnMouseDownEventHandler OnMouseDown;
        
        virtual public extern event IMetaTreeXEvents_OnMouseMoveEventHandler OnMouseMove;
        
        virtual public extern event IMetaTreeXEvents_OnMouseUpEventHandler OnMouseUp;
    }
    
    [Guid("67E6698A-F81A-11D6-BC0F-F7B40157DC26")]
    public enum TxSelectionType
    {
        
        mtstRectangle = 0,
        
        mtstPolyline = 1,
    }
    
    [Guid("67E6698B-F81A-11D6-BC0F-F7B40157DC26")]
    public enum TxMouseButton
    {
        
        mbLeft = 0,
        
        mbRight = 1,
        
        mbMiddle = 2,
    }
    
    /// <summary>
    /// The collection is creatable but is not marked as a control and names no event source, so it
    /// raises no events to managed code.
    /// </summary>
    [Guid("67E6699C-F81A-11D6-BC0F-F7B40157DC26")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport()]
    public class MTItemsClass : IMTItems, MTItems, IEnumerable
    {
        
        /// <summary>
        /// -4 is the standard COM enumerator id; the custom marshaler wraps the COM enumerator as
        /// an IEnumerator so foreach works over the items, and FRestricted hides the member from
        /// type-library browsers.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, Cust" +
            "omMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        virtual public extern IEnumerator GetEnumerator();
        
        /// <summary>
        /// Add takes a parent item and the item's text and returns the MTItem the COM side hands
        /// back, so callers should use that returned reference rather than search for the item.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        virtual public extern MTItem Add([In()] [MarshalAs(UnmanagedType.Interface)] MTItem Parent, [In()] [MarshalAs(UnmanagedType.BStr)] string Text);
        
        /// <summary>
        /// Remove takes a position rather than an item reference, unlike Insert, and the COM side
        /// decides what base that index counts from.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        virtual public extern void Remove([In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        virtual public extern void Clear();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        virtual public extern MTItem Insert([In()] [MarshalAs(UnmanagedType.Interface)] MTItem Item, [In()] [MarshalAs(UnmanagedType.BStr)] string Text);
    }
}
