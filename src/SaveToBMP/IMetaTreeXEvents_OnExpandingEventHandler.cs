/*
 * Delegate for OnExpanding; handlers may write AllowExpansion back by reference.
 */
namespace SaveToBMP
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void IMetaTreeXEvents_OnExpandingEventHandler([MarshalAs(UnmanagedType.Interface)] MTItem Item, [Out, In] ref bool AllowExpansion);
}
