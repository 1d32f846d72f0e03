/*
 * Lets .NET code subscribe to and unsubscribe from a COM tree control's events by registering sink
 * objects on the control's connection point. The constructor stores the event source as a
 * connection point container. The first add call runs Init, which looks up the connection point
 * and creates the shared list of sink helpers. Each add creates one sink helper, advises it to get
 * a cookie, stores the cookie and the one delegate on it, and appends it to the list. Each remove
 * finds the first helper holding an equal delegate for its event and unadvises it by cookie; if
 * that helper was the only one, it releases the connection point and clears both fields. Every add
 * and remove locks the provider instance, so only one thread at a time changes the list and the
 * connection point.
 */
namespace SaveToBMP
{
    using System.Runtime.InteropServices;

    internal sealed partial class IMetaTreeXEvents_EventProvider : IMetaTreeXEvents_Event, System.IDisposable
    {
        /// <summary>
        /// Event source cast in the constructor. Only Init reads it, to find the connection point,
        /// so it must stay usable for as long as handlers may be added.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink helper per successful add, for all event kinds together, in subscription
        /// order. It is null before the first add and again after the last helper is removed, and
        /// the remove methods treat null as nothing to remove.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means no connection is open, and every add checks it to decide whether Init must
        /// run first. It is released and set back to null together with the helper list.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Opens the connection to the control's event interface: asks the container for the
        /// connection point matching the interface ID below, then starts an empty helper list. Only
        /// the add methods call it, under their lock, when m_ConnectionPoint is null. If the
        /// container has no such connection point, COM interop raises the failure as an exception
        /// before either field is assigned.
        /// </summary>
        private void Init()
        {
            // Out target for FindConnectionPoint; it stays null unless the call returns a
            // connection point.
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCPOut = null;

            // Locate the connection point we need to use for this event interface
            System.Guid _g = new System.Guid(new byte[16]{ 0x83, 0x69, 0xe6, 0x67, 0x1a, 0xf8,
                0xd6, 0x11, 0xbc, 0xf, 0xf7, 0xb4, 0x1, 0x57, 0xdc, 0x26 });
            // The connection point returned here is what every later Advise, Unadvise and release
            // uses. One lookup serves all sixteen events because they share one event interface.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref _g, out pCPOut);

            // Replacing the list below drops nothing in the shown code. Init runs only while
            // m_ConnectionPoint is null, and the remove methods null the list whenever they
            // release the connection point.
            this.m_ConnectionPoint = pCPOut;
            // Create an array to maintain a list of event sink helpers.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        #region IMetaTreeXEvents_Event Members

        /// <summary>
        /// Subscribes a click handler: takes the lock, opens the connection if none is open,
        /// advises a fresh sink helper and records it. Adding the same delegate twice makes a
        /// second helper with its own cookie, so two helpers then hold that delegate.
        /// </summary>
        public void add_OnClick(IMetaTreeXEvents_OnClickEventHandler theDelegate)
        {
            lock (this)
            {
                // Lazy setup: nothing touches the control until the first handler arrives. After
                // the last handler is removed, the next add finds the connection point again.
                if (this.m_ConnectionPoint == null)
                    Init();

                IMetaTreeXEvents_SinkHelper _sinkHelper = new IMetaTreeXEvents_SinkHelper();
                int _dwCookie = 0;

                // Advise runs before the helper is stored, so if it throws, the list is left
                // unchanged. A connection point just opened by Init stays open in that case.
                this.m_ConnectionPoint.Advise(_sinkHelper, out _dwCookie);
                // The cookie is the only key Unadvise accepts, so it must be kept on the helper
                // that the remove method later finds.
                _sinkHelper.m_dwCookie = _dwCookie;
                // The remove methods find this helper only through this field, since each one
                // checks just its own event's delegate.
                _sinkHelper.m_OnClickDelegate = theDelegate;
                // Appended at the end, so among equal delegates the remove methods reach the
                // oldest subscription first.
                this.m_aEventSinkHelpers.Add(_sinkHelper);
            }
        }

        /// <summary>
        /// Unsubscribes a click handler. It scans the shared list for the first helper whose click
        /// delegate equals the argument, drops it from the list and disconnects its sink by cookie.
        /// Removing a handler that was never added, or calling this when nothing is subscribed,
        /// changes nothing and raises no error.
        /// </summary>
        public void remove_OnClick(IMetaTreeXEvents_OnClickEventHandler theDelegate)
        {
            lock (this)
            {
                // A null list means Init has not run or the last helper was removed. Returning
                // here keeps the loop and m_ConnectionPoint from being touched while no connection
                // is open.
                if (this.m_aEventSinkHelpers == null)
                    return;

                // Count taken before any removal. It bounds the loop and, below, tells whether the
                // helper being removed was the last one of any event kind.
                int cnt = this.m_aEventSinkHelpers.Count;
                for (int index = 0; index < cnt; index++)
                {
                    IMetaTreeXEvents_SinkHelper _sinkHelper = (IMetaTreeXEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                    // Delegate Equals compares target object and method, so a new delegate built
                    // from the same instance method matches the one added. The null check skips
                    // helpers created by the other add methods, which never set the click field.
                    if ((_sinkHelper.m_OnClickDelegate != null) && (_sinkHelper.m_OnClickDelegate.Equals(theDelegate)))
                    {
                        // Removing at index shifts later items down. This does not disturb the
                        // scan, because the loop breaks right after.
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        // Disconnects only this sink; sinks for other handlers on the same
                        // connection point stay advised.
                        this.m_ConnectionPoint.Unadvise(_sinkHelper.m_dwCookie);

                        // Last-helper test. With helpers [A], removing A reads cnt 1, so the
                        // connection point is released. With [A, B], removing A reads cnt 2 and
                        // the connection stays; a later removal of B reads cnt 1 and releases it.
                        if (cnt == 1)
                        {
                            // Marshal.ReleaseComObject lowers the runtime callable wrapper's
                            // reference count for the connection point obtained in Init, rather
                            // than leaving that to garbage collection.
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            // Clearing both fields returns the provider to its starting state. The
                            // next add runs Init again, and until then the remove methods return
                            // early.
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        // Only the first matching helper is removed per call, so a delegate added
                        // twice needs two removes.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes an end-of-moving handler the same way as the click add, storing the delegate
        /// in the helper's end-moving field. Helpers for every event share one list and one
        /// connection point.
        /// </summary>
        public void add_OnEndMoving(IMetaTreeXEvents_OnEndMovingEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                    Init();

                IMetaTreeXEvents_SinkHelper _sinkHelper = new IMetaTreeXEvents_SinkHelper();
                int _dwCookie = 0;

                this.m_ConnectionPoint.Advise(_sinkHelper, out _dwCookie);
                _sinkHelper.m_dwCookie = _dwCookie;
                _sinkHelper.m_OnEndMovingDelegate = theDelegate;
                this.m_aEventSinkHelpers.Add(_sinkHelper);
            }
        }

        /// <summary>
        /// Unsubscribes an end-of-moving handler. Trace: after adding click handler C and
        /// end-moving handler E, the list is [C, E] with two cookies. Removing E reads cnt 2, skips
        /// C because its end-moving field is unset, removes E at index 1 and unadvises it. Since
        /// cnt is not 1, C keeps the connection open.
        /// </summary>
        public void remove_OnEndMoving(IMetaTreeXEvents_OnEndMovingEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers == null)
                    return;

                int cnt = this.m_aEventSinkHelpers.Count;
                for (int index = 0; index < cnt; index++)
                {
                    IMetaTreeXEvents_SinkHelper _sinkHelper = (IMetaTreeXEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                    // Matching looks only at the end-moving field, so a delegate equal to one
                    // registered for a different event is not removed here.
                    if ((_sinkHelper.m_OnEndMovingDelegate != null) && (_sinkHelper.m_OnEndMovingDelegate.Equals(theDelegate)))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(_sinkHelper.m_dwCookie);

                        if (cnt == 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes a moving handler. It shares the lock, the lazy Init and the single list with
        /// all other add methods, so adds and removes of different events do not interleave on one
        /// provider.
        /// </summary>
        public void add_OnMoving(IMetaTreeXEvents_OnMovingEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                    Init();

                IMetaTreeXEvents_SinkHelper _sinkHelper = new IMetaTreeXEvents_SinkHelper();
                int _dwCookie = 0;

                this.m_ConnectionPoint.Advise(_sinkHelper, out _dwCookie);
                _sinkHelper.m_dwCookie = _dwCookie;
                _sinkHelper.m_OnMovingDelegate = theDelegate;
                this.m_aEventSinkHelpers.Add(_sinkHelper);
            }
        }

        /// <summary>
        /// Unsubscribes a moving handler. If the same delegate was added twice, the list holds two
        /// helpers with different cookies; this call removes and unadvises only the earlier one and
        /// leaves the later one advised.
        /// </summary>
        public void remove_OnMoving(IMetaTreeXEvents_OnMovingEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers == null)
                    return;

                int cnt = this.m_aEventSinkHelpers.Count;
                for (int index = 0; index < cnt; index++)
                {
                    IMetaTreeXEvents_SinkHelper _sinkHelper = (IMetaTreeXEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                    if ((_sinkHelper.m_OnMovingDelegate != null) && (_sinkHelper.m_OnMovingDelegate.Equals(theDelegate)))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(_sinkHelper.m_dwCookie);

                        if (cnt == 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes a start-of-moving handler. If Init throws here, the handler is not recorded
        /// and m_ConnectionPoint stays null, so the next add tries the lookup again.
        /// </summary>
        public void add_OnStartMoving(IMetaTreeXEvents_OnStartMovingEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                    Init();

                IMetaTreeXEvents_SinkHelper _sinkHelper = new IMetaTreeXEvents_SinkHelper();
                int _dwCookie = 0;

                this.m_ConnectionPoint.Advise(_sinkHelper, out _dwCookie);
                _sinkHelper.m_dwCookie = _dwCookie;
                _sinkHelper.m_OnStartMovingDelegate = theDelegate;
                this.m_aEventSinkHelpers.Add(_sinkHelper);
            }
        }

        /// <summary>
        /// Unsubscribes a start-of-moving handler. The release test counts helpers of every kind,
        /// not just start-moving ones, so removing the only start-moving handler while a click
        /// handler remains leaves the connection open.
        /// </summary>
        public void remove_OnStartMoving(IMetaTreeXEvents_OnStartMovingEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers == null)
                    return;

                int cnt = this.m_aEventSinkHelpers.Count;
                for (int index = 0; index < cnt; index++)
                {
                    IMetaTreeXEvents_SinkHelper _sinkHelper = (IMetaTreeXEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                    if ((_sinkHelper.m_OnStartMovingDelegate != null) && (_sinkHelper.m_OnStartMovingDelegate.Equals(theDelegate)))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(_sinkHelper.m_dwCookie);

                        if (cnt == 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes a selection handler by storing it on a newly advised sink helper in its
        /// select field.
        /// </summary>
        public void add_OnSelect(IMetaTreeXEvents_OnSelectEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                    Init();

                IMetaTreeXEvents_SinkHelper _sinkHelper = new IMetaTreeXEvents_SinkHelper();
                int _dwCookie = 0;

                this.m_ConnectionPoint.Advise(_sinkHelper, out _dwCookie);
                _sinkHelper.m_dwCookie = _dwCookie;
                _sinkHelper.m_OnSelectDelegate = theDelegate;
                this.m_aEventSinkHelpers.Add(_sinkHelper);
            }
        }

        /// <summary>
        /// Unsubscribes a selection handler, matching on the helper's select field only.
        /// </summary>
        public void remove_OnSelect(IMetaTreeXEvents_OnSelectEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers == null)
                    return;

                int cnt = this.m_aEventSinkHelpers.Count;
                for (int index = 0; index < cnt; index++)
                {
                    // The cast relies on the list holding only sink helpers, and the add methods
                    // are its only writers.
                    IMetaTreeXEvents_SinkHelper _sinkHelper = (IMetaTreeXEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                    if ((_sinkHelper.m_OnSelectDelegate != null) && (_sinkHelper.m_OnSelectDelegate.Equals(theDelegate)))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(_sinkHelper.m_dwCookie);

                        if (cnt == 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes an unselect handler. The lock on this instance also covers Init, so two
        /// threads adding the first handlers at once do not both look up the connection point.
        /// </summary>
        public void add_OnUnselect(IMetaTreeXEvents_OnUnselectEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                    Init();

                IMetaTreeXEvents_SinkHelper _sinkHelper = new IMetaTreeXEvents_SinkHelper();
                int _dwCookie = 0;

                this.m_ConnectionPoint.Advise(_sinkHelper, out _dwCookie);
                _sinkHelper.m_dwCookie = _dwCookie;
                _sinkHelper.m_OnUnselectDelegate = theDelegate;
                this.m_aEventSinkHelpers.Add(_sinkHelper);
            }
        }

        /// <summary>
        /// Unsubscribes an unselect handler. Calling it after all handlers are gone returns at the
        /// null check, without touching the released connection point.
        /// </summary>
        public void remove_OnUnselect(IMetaTreeXEvents_OnUnselectEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers == null)
                    return;

                int cnt = this.m_aEventSinkHelpers.Count;
                for (int index = 0; index < cnt; index++)
                {
                    IMetaTreeXEvents_SinkHelper _sinkHelper = (IMetaTreeXEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                    if ((_sinkHelper.m_OnUnselectDelegate != null) && (_sinkHelper.m_OnUnselectDelegate.Equals(theDelegate)))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(_sinkHelper.m_dwCookie);

                        if (cnt == 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes an info tip handler. A null delegate is not rejected: it is advised and
        /// stored like any other, and its helper counts toward keeping the connection open.
        /// </summary>
        public void add_OnInfoTip(IMetaTreeXEvents_OnInfoTipEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                    Init();

                IMetaTreeXEvents_SinkHelper _sinkHelper = new IMetaTreeXEvents_SinkHelper();
                int _dwCookie = 0;

                this.m_ConnectionPoint.Advise(_sinkHelper, out _dwCookie);
                _sinkHelper.m_dwCookie = _dwCookie;
                _sinkHelper.m_OnInfoTipDelegate = theDelegate;
                this.m_aEventSinkHelpers.Add(_sinkHelper);
            }
        }

        /// <summary>
        /// Unsubscribes an info tip handler. Passing null removes nothing, since the null check
        /// fails before Equals is called; a helper stored with a null delegate therefore stays in
        /// the list.
        /// </summary>
        public void remove_OnInfoTip(IMetaTreeXEvents_OnInfoTipEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers == null)
                    return;

                int cnt = this.m_aEventSinkHelpers.Count;
                for (int index = 0; index < cnt; index++)
                {
                    IMetaTreeXEvents_SinkHelper _sinkHelper = (IMetaTreeXEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                    if ((_sinkHelper.m_OnInfoTipDelegate != null) && (_sinkHelper.m_OnInfoTipDelegate.Equals(theDelegate)))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(_sinkHelper.m_dwCookie);

                        if (cnt == 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes a handler for the collapsed event, storing it in the helper's collapsed
        /// field.
        /// </summary>
        public void add_OnCollapsed(IMetaTreeXEvents_OnCollapsedEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                    Init();

                IMetaTreeXEvents_SinkHelper _sinkHelper = new IMetaTreeXEvents_SinkHelper();
                int _dwCookie = 0;

                this.m_ConnectionPoint.Advise(_sinkHelper, out _dwCookie);
                _sinkHelper.m_dwCookie = _dwCookie;
                _sinkHelper.m_OnCollapsedDelegate = theDelegate;
                this.m_aEventSinkHelpers.Add(_sinkHelper);
            }
        }

        /// <summary>
        /// Unsubscribes a collapsed handler. If no helper matches, the loop runs to cnt and exits,
        /// leaving the list, every cookie and the connection point as they were.
        /// </summary>
        public void remove_OnCollapsed(IMetaTreeXEvents_OnCollapsedEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers == null)
                    return;

                int cnt = this.m_aEventSinkHelpers.Count;
                for (int index = 0; index < cnt; index++)
                {
                    IMetaTreeXEvents_SinkHelper _sinkHelper = (IMetaTreeXEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                    if ((_sinkHelper.m_OnCollapsedDelegate != null) && (_sinkHelper.m_OnCollapsedDelegate.Equals(theDelegate)))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(_sinkHelper.m_dwCookie);

                        if (cnt == 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes a collapsing handler. If the last handler of any kind was removed earlier,
        /// this add finds m_ConnectionPoint null, so Init repeats the lookup and starts a new list
        /// before advising.
        /// </summary>
        public void add_OnCollapsing(IMetaTreeXEvents_OnCollapsingEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                    Init();

                IMetaTreeXEvents_SinkHelper _sinkHelper = new IMetaTreeXEvents_SinkHelper();
                int _dwCookie = 0;

                this.m_ConnectionPoint.Advise(_sinkHelper, out _dwCookie);
                _sinkHelper.m_dwCookie = _dwCookie;
                _sinkHelper.m_OnCollapsingDelegate = theDelegate;
                this.m_aEventSinkHelpers.Add(_sinkHelper);
            }
        }

        /// <summary>
        /// Unsubscribes a collapsing handler. The helper leaves the list before Unadvise is called,
        /// so if Unadvise throws, the helper is already out of the list and the connection point is
        /// not released on that call.
        /// </summary>
        public void remove_OnCollapsing(IMetaTreeXEvents_OnCollapsingEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers == null)
                    return;

                int cnt = this.m_aEventSinkHelpers.Count;
                for (int index = 0; index < cnt; index++)
                {
                    IMetaTreeXEvents_SinkHelper _sinkHelper = (IMetaTreeXEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                    if ((_sinkHelper.m_OnCollapsingDelegate != null) && (_sinkHelper.m_OnCollapsingDelegate.Equals(theDelegate)))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(_sinkHelper.m_dwCookie);

                        if (cnt == 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes a double-click handler on its own sink, separate from any single-click sink
        /// even when one object handles both.
        /// </summary>
        public void add_OnDblClick(IMetaTreeXEvents_OnDblClickEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                    Init();

                IMetaTreeXEvents_SinkHelper _sinkHelper = new IMetaTreeXEvents_SinkHelper();
                int _dwCookie = 0;

                this.m_ConnectionPoint.Advise(_sinkHelper, out _dwCookie);
                _sinkHelper.m_dwCookie = _dwCookie;
                _sinkHelper.m_OnDblClickDelegate = theDelegate;
                this.m_aEventSinkHelpers.Add(_sinkHelper);
            }
        }

        /// <summary>
        /// Unsubscribes a double-click handler by unadvising its sink's cookie. Single-click
        /// helpers are passed over by the null check on the double-click field.
        /// </summary>
        public void remove_OnDblClick(IMetaTreeXEvents_OnDblClickEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers == null)
                    return;

                int cnt = this.m_aEventSinkHelpers.Count;
                for (int index = 0; index < cnt; index++)
                {
                    IMetaTreeXEvents_SinkHelper _sinkHelper = (IMetaTreeXEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                    if ((_sinkHelper.m_OnDblClickDelegate != null) && (_sinkHelper.m_OnDblClickDelegate.Equals(theDelegate)))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(_sinkHelper.m_dwCookie);

                        if (cnt == 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes a deletion handler, storing it in the helper's deletion field after Advise
        /// succeeds.
        /// </summary>
        public void add_OnDeletion(IMetaTreeXEvents_OnDeletionEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                    Init();

                IMetaTreeXEvents_SinkHelper _sinkHelper = new IMetaTreeXEvents_SinkHelper();
                int _dwCookie = 0;

                this.m_ConnectionPoint.Advise(_sinkHelper, out _dwCookie);
                _sinkHelper.m_dwCookie = _dwCookie;
                _sinkHelper.m_OnDeletionDelegate = theDelegate;
                this.m_aEventSinkHelpers.Add(_sinkHelper);
            }
        }

        /// <summary>
        /// Unsubscribes a deletion handler. Trace with helpers [A, D, B], where D holds the
        /// deletion handler: cnt is 3, index 1 matches, the list becomes [A, B] and D's cookie is
        /// unadvised. The connection stays because cnt was not 1.
        /// </summary>
        public void remove_OnDeletion(IMetaTreeXEvents_OnDeletionEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers == null)
                    return;

                int cnt = this.m_aEventSinkHelpers.Count;
                for (int index = 0; index < cnt; index++)
                {
                    IMetaTreeXEvents_SinkHelper _sinkHelper = (IMetaTreeXEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                    if ((_sinkHelper.m_OnDeletionDelegate != null) && (_sinkHelper.m_OnDeletionDelegate.Equals(theDelegate)))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(_sinkHelper.m_dwCookie);

                        if (cnt == 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes an expanded handler, one sink helper and one cookie per call.
        /// </summary>
        public void add_OnExpanded(IMetaTreeXEvents_OnExpandedEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                    Init();

                IMetaTreeXEvents_SinkHelper _sinkHelper = new IMetaTreeXEvents_SinkHelper();
                int _dwCookie = 0;

                this.m_ConnectionPoint.Advise(_sinkHelper, out _dwCookie);
                _sinkHelper.m_dwCookie = _dwCookie;
                _sinkHelper.m_OnExpandedDelegate = theDelegate;
                this.m_aEventSinkHelpers.Add(_sinkHelper);
            }
        }

        /// <summary>
        /// Unsubscribes an expanded handler. The bound cnt is fixed before the scan, and a removal
        /// is always followed by break, so the loop never reads past the shortened list.
        /// </summary>
        public void remove_OnExpanded(IMetaTreeXEvents_OnExpandedEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers == null)
                    return;

                int cnt = this.m_aEventSinkHelpers.Count;
                for (int index = 0; index < cnt; index++)
                {
                    IMetaTreeXEvents_SinkHelper _sinkHelper = (IMetaTreeXEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                    if ((_sinkHelper.m_OnExpandedDelegate != null) && (_sinkHelper.m_OnExpandedDelegate.Equals(theDelegate)))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(_sinkHelper.m_dwCookie);

                        if (cnt == 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes an expanding handler, storing it in the helper's expanding field.
        /// </summary>
        public void add_OnExpanding(IMetaTreeXEvents_OnExpandingEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                    Init();

                IMetaTreeXEvents_SinkHelper _sinkHelper = new IMetaTreeXEvents_SinkHelper();
                int _dwCookie = 0;

                this.m_ConnectionPoint.Advise(_sinkHelper, out _dwCookie);
                _sinkHelper.m_dwCookie = _dwCookie;
                _sinkHelper.m_OnExpandingDelegate = theDelegate;
                this.m_aEventSinkHelpers.Add(_sinkHelper);
            }
        }

        /// <summary>
        /// Unsubscribes an expanding handler, matching only on the expanding field and stopping at
        /// the first equal delegate.
        /// </summary>
        public void remove_OnExpanding(IMetaTreeXEvents_OnExpandingEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers == null)
                    return;

                int cnt = this.m_aEventSinkHelpers.Count;
                for (int index = 0; index < cnt; index++)
                {
                    IMetaTreeXEvents_SinkHelper _sinkHelper = (IMetaTreeXEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                    if ((_sinkHelper.m_OnExpandingDelegate != null) && (_sinkHelper.m_OnExpandingDelegate.Equals(theDelegate)))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(_sinkHelper.m_dwCookie);

                        if (cnt == 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes a mouse-down handler. Like every add, it makes one sink per call, so each
        /// subscription adds one more connection on the control's connection point.
        /// </summary>
        public void add_OnMouseDown(IMetaTreeXEvents_OnMouseDownEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                    Init();

                IMetaTreeXEvents_SinkHelper _sinkHelper = new IMetaTreeXEvents_SinkHelper();
                int _dwCookie = 0;

                this.m_ConnectionPoint.Advise(_sinkHelper, out _dwCookie);
                _sinkHelper.m_dwCookie = _dwCookie;
                _sinkHelper.m_OnMouseDownDelegate = theDelegate;
                this.m_aEventSinkHelpers.Add(_sinkHelper);
            }
        }

        /// <summary>
        /// Unsubscribes a mouse-down handler. If it was the only helper of any kind, the connection
        /// point is released and both fields return to null.
        /// </summary>
        public void remove_OnMouseDown(IMetaTreeXEvents_OnMouseDownEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers == null)
                    return;

                int cnt = this.m_aEventSinkHelpers.Count;
                for (int index = 0; index < cnt; index++)
                {
                    IMetaTreeXEvents_SinkHelper _sinkHelper = (IMetaTreeXEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                    if ((_sinkHelper.m_OnMouseDownDelegate != null) && (_sinkHelper.m_OnMouseDownDelegate.Equals(theDelegate)))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(_sinkHelper.m_dwCookie);

                        if (cnt == 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes a mouse-up handler in the helper's mouse-up field.
        /// </summary>
        public void add_OnMouseUp(IMetaTreeXEvents_OnMouseUpEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                    Init();

                IMetaTreeXEvents_SinkHelper _sinkHelper = new IMetaTreeXEvents_SinkHelper();
                int _dwCookie = 0;

                this.m_ConnectionPoint.Advise(_sinkHelper, out _dwCookie);
                _sinkHelper.m_dwCookie = _dwCookie;
                _sinkHelper.m_OnMouseUpDelegate = theDelegate;
                this.m_aEventSinkHelpers.Add(_sinkHelper);
            }
        }

        /// <summary>
        /// Unsubscribes a mouse-up handler. Mouse-down and mouse-move helpers are separate entries
        /// and are skipped by the null check on this field.
        /// </summary>
        public void remove_OnMouseUp(IMetaTreeXEvents_OnMouseUpEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers == null)
                    return;

                int cnt = this.m_aEventSinkHelpers.Count;
                for (int index = 0; index < cnt; index++)
                {
                    IMetaTreeXEvents_SinkHelper _sinkHelper = (IMetaTreeXEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                    if ((_sinkHelper.m_OnMouseUpDelegate != null) && (_sinkHelper.m_OnMouseUpDelegate.Equals(theDelegate)))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(_sinkHelper.m_dwCookie);

                        if (cnt == 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes a mouse-move handler in the helper's mouse-move field.
        /// </summary>
        public void add_OnMouseMove(IMetaTreeXEvents_OnMouseMoveEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_ConnectionPoint == null)
                    Init();

                IMetaTreeXEvents_SinkHelper _sinkHelper = new IMetaTreeXEvents_SinkHelper();
                int _dwCookie = 0;

                this.m_ConnectionPoint.Advise(_sinkHelper, out _dwCookie);
                _sinkHelper.m_dwCookie = _dwCookie;
                _sinkHelper.m_OnMouseMoveDelegate = theDelegate;
                this.m_aEventSinkHelpers.Add(_sinkHelper);
            }
        }

        /// <summary>
        /// Unsubscribes a mouse-move handler, unadvising the first helper whose mouse-move delegate
        /// equals the argument.
        /// </summary>
        public void remove_OnMouseMove(IMetaTreeXEvents_OnMouseMoveEventHandler theDelegate)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers == null)
                    return;

                int cnt = this.m_aEventSinkHelpers.Count;
                for (int index = 0; index < cnt; index++)
                {
                    IMetaTreeXEvents_SinkHelper _sinkHelper = (IMetaTreeXEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                    if ((_sinkHelper.m_OnMouseMoveDelegate != null) && (_sinkHelper.m_OnMouseMoveDelegate.Equals(theDelegate)))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(_sinkHelper.m_dwCookie);

                        if (cnt == 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Wraps the event source. The cast throws InvalidCastException if objSource does not
        /// implement IConnectionPointContainer. No connection is made until the first add.
        /// </summary>
        public IMetaTreeXEvents_EventProvider(object objSource)
        {
            this.m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)objSource;
        }

        #region IDisposable Members

        /// <summary>
        /// Calls Finalize directly, then tells the garbage collector not to run the finalizer, so
        /// the collector does not run it a second time.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            System.GC.SuppressFinalize(this);
        }

        #endregion

    }
}
