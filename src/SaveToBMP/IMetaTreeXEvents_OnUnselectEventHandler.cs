/*
 * Delegate matching OnUnselect, receiving the item as an MTItem reference.
 */
namespace SaveToBMP
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void IMetaTreeXEvents_OnUnselectEventHandler([MarshalAs(UnmanagedType.Interface)] MTItem Item);
}
