/*
 * Provides the explicit event implementations of IMetaTreeXEvents_Event, each forwarding a handler
 * to the matching add_ or remove_ method. It also provides the teardown that disconnects every
 * sink helper from the COM connection point. The add and remove halves share m_ConnectionPoint and
 * m_aEventSinkHelpers with this teardown, which leaves both null when it finishes.
 */
namespace SaveToBMP
{
    using System.Runtime.InteropServices;

    internal sealed partial class IMetaTreeXEvents_EventProvider
    {
        #region IMetaTreeXEvents_Event Events

        // C# implements an interface event only through an event declaration, so each event below
        // forwards to the add_/remove_ method of the same name in the other half.
        event IMetaTreeXEvents_OnClickEventHandler IMetaTreeXEvents_Event.OnClick
        {
            // The handler reaches add_OnClick unchanged; the same object must later be given to
            // remove for the pairing in that method to find it.
            add { this.add_OnClick(value); }
            remove { this.remove_OnClick(value); }
        }

        event IMetaTreeXEvents_OnEndMovingEventHandler IMetaTreeXEvents_Event.OnEndMoving
        {
            add { this.add_OnEndMoving(value); }
            remove { this.remove_OnEndMoving(value); }
        }

        event IMetaTreeXEvents_OnMovingEventHandler IMetaTreeXEvents_Event.OnMoving
        {
            add { this.add_OnMoving(value); }
            remove { this.remove_OnMoving(value); }
        }

        event IMetaTreeXEvents_OnStartMovingEventHandler IMetaTreeXEvents_Event.OnStartMoving
        {
            add { this.add_OnStartMoving(value); }
            remove { this.remove_OnStartMoving(value); }
        }

        event IMetaTreeXEvents_OnSelectEventHandler IMetaTreeXEvents_Event.OnSelect
        {
            add { this.add_OnSelect(value); }
            remove { this.remove_OnSelect(value); }
        }

        event IMetaTreeXEvents_OnUnselectEventHandler IMetaTreeXEvents_Event.OnUnselect
        {
            add { this.add_OnUnselect(value); }
            remove { this.remove_OnUnselect(value); }
        }

        /// <summary>
        /// The InfoTip handler's string is a ref argument, so a subscriber can replace the tip text
        /// the control receives.
        /// </summary>
        event IMetaTreeXEvents_OnInfoTipEventHandler IMetaTreeXEvents_Event.OnInfoTip
        {
            add { this.add_OnInfoTip(value); }
            remove { this.remove_OnInfoTip(value); }
        }

        event IMetaTreeXEvents_OnCollapsedEventHandler IMetaTreeXEvents_Event.OnCollapsed
        {
            add { this.add_OnCollapsed(value); }
            remove { this.remove_OnCollapsed(value); }
        }

        /// <summary>
        /// The collapsing and expanding events carry a ref bool that a subscriber may change before
        /// control returns to the COM caller.
        /// </summary>
        event IMetaTreeXEvents_OnCollapsingEventHandler IMetaTreeXEvents_Event.OnCollapsing
        {
            add { this.add_OnCollapsing(value); }
            remove { this.remove_OnCollapsing(value); }
        }

        event IMetaTreeXEvents_OnDblClickEventHandler IMetaTreeXEvents_Event.OnDblClick
        {
            add { this.add_OnDblClick(value); }
            remove { this.remove_OnDblClick(value); }
        }

        event IMetaTreeXEvents_OnDeletionEventHandler IMetaTreeXEvents_Event.OnDeletion
        {
            add { this.add_OnDeletion(value); }
            remove { this.remove_OnDeletion(value); }
        }

        event IMetaTreeXEvents_OnExpandedEventHandler IMetaTreeXEvents_Event.OnExpanded
        {
            add { this.add_OnExpanded(value); }
            remove { this.remove_OnExpanded(value); }
        }

        event IMetaTreeXEvents_OnExpandingEventHandler IMetaTreeXEvents_Event.OnExpanding
        {
            add { this.add_OnExpanding(value); }
            remove { this.remove_OnExpanding(value); }
        }

        event IMetaTreeXEvents_OnMouseDownEventHandler IMetaTreeXEvents_Event.OnMouseDown
        {
            add { this.add_OnMouseDown(value); }
            remove { this.remove_OnMouseDown(value); }
        }

        event IMetaTreeXEvents_OnMouseMoveEventHandler IMetaTreeXEvents_Event.OnMouseMove
        {
            add { this.add_OnMouseMove(value); }
            remove { this.remove_OnMouseMove(value); }
        }

        event IMetaTreeXEvents_OnMouseUpEventHandler IMetaTreeXEvents_Event.OnMouseUp
        {
            add { this.add_OnMouseUp(value); }
            remove { this.remove_OnMouseUp(value); }
        }

        #endregion

        /// <summary>
        /// Unadvises every sink helper still in the list, releases the connection point and clears
        /// both fields, as the last remove does. Dispose calls it. A C# class cannot declare both
        /// this method and a destructor (both are Finalize()), so the garbage collector never runs
        /// it: only Dispose does.
        /// </summary>
        private void Finalize()
        {
            // Locking on the instance keeps teardown from running at the same time as other code
            // that locks the same object.
            lock (this)
            {
                // A null connection point means there is nothing to undo, so a second call returns
                // without touching the already-cleared list.
                if (this.m_ConnectionPoint == null)
                    return;

                // The count is read once. The loop only reads the list and does not change it.
                int cnt = this.m_aEventSinkHelpers.Count;
                for (int index = 0; index < cnt; index++)
                {
                    IMetaTreeXEvents_SinkHelper _sinkHelper = (IMetaTreeXEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                    // Each helper's cookie identifies its own connection, so after Unadvise the
                    // COM source no longer calls back into that helper.
                    this.m_ConnectionPoint.Unadvise(_sinkHelper.m_dwCookie);
                }

                // Releases this wrapper's reference to the COM connection point before the field
                // is cleared.
                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                // Clearing the fields makes the null check above end any later call early.
                this.m_ConnectionPoint = null;
                this.m_aEventSinkHelpers = null;
            }
        }
    }
}
