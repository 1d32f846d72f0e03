/*
 * Delegate matching OnDeletion, passing the affected item as an MTItem.
 */
namespace SaveToBMP
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void IMetaTreeXEvents_OnDeletionEventHandler([MarshalAs(UnmanagedType.Interface)] MTItem Item);
}
