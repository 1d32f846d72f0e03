/*
 * Delegate matching OnExpanded, receiving the item as an MTItem interface.
 */
namespace SaveToBMP
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void IMetaTreeXEvents_OnExpandedEventHandler([MarshalAs(UnmanagedType.Interface)] MTItem Item);
}
