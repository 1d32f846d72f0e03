/*
 * Delegate for OnDblClick, receiving the item plus x and y.
 */
namespace SaveToBMP
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void IMetaTreeXEvents_OnDblClickEventHandler([MarshalAs(UnmanagedType.Interface)] MTItem Item, int x, int y);
}
