/*
 * Delegate matching OnSelect, receiving the item as an MTItem reference.
 */
namespace SaveToBMP
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void IMetaTreeXEvents_OnSelectEventHandler([MarshalAs(UnmanagedType.Interface)] MTItem Item);
}
