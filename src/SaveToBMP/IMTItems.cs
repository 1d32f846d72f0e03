/*
 * Declares the COM collection that adds, inserts, removes and clears tree items, and lets managed
 * code walk those items with foreach.
 */
namespace SaveToBMP
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("7392B312-8C37-4A1E-90B9-EAF746FE9E19"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IMTItems : IEnumerable
    {
        /// <summary>
        /// Dispatch id -4 is the standard new-enum id; the custom marshaler wraps the COM
        /// IEnumVARIANT as a .NET IEnumerator, and new hides the inherited
        /// IEnumerable.GetEnumerator so foreach uses this one.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), TypeLibFunc(TypeLibFuncFlags.FRestricted), DispId(-4)] [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
        /// <summary>
        /// Add and Insert both return an MTItem and take the text as a BSTR; Add is given a parent,
        /// while Insert is given an existing item.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)] [return: MarshalAs(UnmanagedType.Interface)]
        MTItem Add([MarshalAs(UnmanagedType.Interface), In] MTItem Parent, [MarshalAs(UnmanagedType.BStr), In] string Text);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Remove([In] int Index);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Clear();
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
        MTItem Insert([MarshalAs(UnmanagedType.Interface), In] MTItem Item, [MarshalAs(UnmanagedType.BStr), In] string Text);
    }
}
