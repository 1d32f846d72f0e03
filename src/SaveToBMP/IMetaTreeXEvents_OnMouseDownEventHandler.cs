/*
 * Delegate for OnMouseDown, with 16-bit button and shift values and 32-bit coordinates.
 */
namespace SaveToBMP
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void IMetaTreeXEvents_OnMouseDownEventHandler([In] short Button, [In] short Shift, [In] int x, [In] int y);
}
