/*
 * Delegate for OnMoving, carrying only the x and y coordinates.
 */
namespace SaveToBMP
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void IMetaTreeXEvents_OnMovingEventHandler([In] int x, [In] int y);
}
