/*
 * Receives the tree control's COM callbacks as the implementer of IMetaTreeXEvents. Each callback
 * checks its own delegate field and, when one is set, invokes it with the same arguments. Ref
 * arguments are passed through by reference, so a value changed by the handler returns to the COM
 * caller. The public cookie field holds the connection value that the event provider's teardown
 * passes to Unadvise.
 */
namespace SaveToBMP
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// With ClassInterfaceType.None no class interface is generated, so COM reaches this object
    /// only through the interfaces it implements.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    internal sealed class IMetaTreeXEvents_SinkHelper : IMetaTreeXEvents
    {
        /// <summary>
        /// Set when the helper is connected and used to disconnect exactly this helper.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// A null delegate field means the matching callback returns without doing anything.
        /// </summary>
        public IMetaTreeXEvents_OnClickEventHandler m_OnClickDelegate;
        public IMetaTreeXEvents_OnEndMovingEventHandler m_OnEndMovingDelegate;
        public IMetaTreeXEvents_OnMovingEventHandler m_OnMovingDelegate;
        public IMetaTreeXEvents_OnStartMovingEventHandler m_OnStartMovingDelegate;
        public IMetaTreeXEvents_OnSelectEventHandler m_OnSelectDelegate;
        public IMetaTreeXEvents_OnUnselectEventHandler m_OnUnselectDelegate;
        public IMetaTreeXEvents_OnInfoTipEventHandler m_OnInfoTipDelegate;
        public IMetaTreeXEvents_OnCollapsedEventHandler m_OnCollapsedDelegate;
        public IMetaTreeXEvents_OnCollapsingEventHandler m_OnCollapsingDelegate;
        public IMetaTreeXEvents_OnDblClickEventHandler m_OnDblClickDelegate;
        public IMetaTreeXEvents_OnDeletionEventHandler m_OnDeletionDelegate;
        public IMetaTreeXEvents_OnExpandedEventHandler m_OnExpandedDelegate;
        public IMetaTreeXEvents_OnExpandingEventHandler m_OnExpandingDelegate;
        public IMetaTreeXEvents_OnMouseDownEventHandler m_OnMouseDownDelegate;
        public IMetaTreeXEvents_OnMouseMoveEventHandler m_OnMouseMoveDelegate;
        public IMetaTreeXEvents_OnMouseUpEventHandler m_OnMouseUpDelegate;

        /// <summary>
        /// The click callback carries no arguments.
        /// </summary>
        public void OnClick()
        {
            if (this.m_OnClickDelegate != null)
                this.m_OnClickDelegate();
        }

        /// <summary>
        /// The three moving callbacks pass the x and y integers to the handler unchanged.
        /// </summary>
        public void OnEndMoving(int x, int y)
        {
            if (this.m_OnEndMovingDelegate != null)
                this.m_OnEndMovingDelegate(x, y);
        }

        public void OnMoving(int x, int y)
        {
            if (this.m_OnMovingDelegate != null)
                this.m_OnMovingDelegate(x, y);
        }

        public void OnStartMoving(int x, int y)
        {
            if (this.m_OnStartMovingDelegate != null)
                this.m_OnStartMovingDelegate(x, y);
        }

        public void OnSelect(MTItem Item)
        {
            if (this.m_OnSelectDelegate != null)
                this.m_OnSelectDelegate(Item);
        }

        public void OnUnselect(MTItem Item)
        {
            if (this.m_OnUnselectDelegate != null)
                this.m_OnUnselectDelegate(Item);
        }

        /// <summary>
        /// With no handler, InfoTip keeps the value the control passed in; otherwise it holds
        /// whatever the handler assigned.
        /// </summary>
        public void OnInfoTip(MTItem Item, ref string InfoTip)
        {
            if (this.m_OnInfoTipDelegate != null)
                this.m_OnInfoTipDelegate(Item, ref InfoTip);
        }

        public void OnCollapsed(MTItem Item)
        {
            if (this.m_OnCollapsedDelegate != null)
                this.m_OnCollapsedDelegate(Item);
        }

        /// <summary>
        /// Whatever the handler leaves in AllowCollapsing is returned to the caller. With no
        /// handler, the caller's value stays as it was.
        /// </summary>
        public void OnCollapsing(MTItem Item, ref bool AllowCollapsing)
        {
            if (this.m_OnCollapsingDelegate != null)
                this.m_OnCollapsingDelegate(Item, ref AllowCollapsing);
        }

        public void OnDblClick(MTItem Item, int x, int y)
        {
            if (this.m_OnDblClickDelegate != null)
                this.m_OnDblClickDelegate(Item, x, y);
        }

        public void OnDeletion(MTItem Item)
        {
            if (this.m_OnDeletionDelegate != null)
                this.m_OnDeletionDelegate(Item);
        }

        public void OnExpanded(MTItem Item)
        {
            if (this.m_OnExpandedDelegate != null)
                this.m_OnExpandedDelegate(Item);
        }

        /// <summary>
        /// Follows the same ref pass-through as OnCollapsing, applied to AllowExpansion.
        /// </summary>
        public void OnExpanding(MTItem Item, ref bool AllowExpansion)
        {
            if (this.m_OnExpandingDelegate != null)
                this.m_OnExpandingDelegate(Item, ref AllowExpansion);
        }

        /// <summary>
        /// The button and shift values arrive as 16-bit integers and are forwarded without
        /// conversion, as are those of OnMouseMove and OnMouseUp.
        /// </summary>
        public void OnMouseDown(short Button, short Shift, int x, int y)
        {
            if (this.m_OnMouseDownDelegate != null)
                this.m_OnMouseDownDelegate(Button, Shift, x, y);
        }

        public void OnMouseMove(short Button, short Shift, int x, int y)
        {
            if (this.m_OnMouseMoveDelegate != null)
                this.m_OnMouseMoveDelegate(Button, Shift, x, y);
        }

        public void OnMouseUp(short Button, short Shift, int x, int y)
        {
            if (this.m_OnMouseUpDelegate != null)
                this.m_OnMouseUpDelegate(Button, Shift, x, y);
        }
    }
}
