/*
 * Delegate for OnInfoTip; the handler can replace the BSTR tip text in place.
 */
namespace SaveToBMP
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void IMetaTreeXEvents_OnInfoTipEventHandler([MarshalAs(UnmanagedType.Interface)] MTItem Item, [MarshalAs(UnmanagedType.BStr), Out, In] ref string InfoTip);
}
