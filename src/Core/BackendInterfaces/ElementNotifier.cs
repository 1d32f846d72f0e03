/*
 * Tells subscribers that an element was updated. A handler subscribes to one element, or to All
 * for every element; Notify calls the handlers on the caller's thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Util;

namespace Evderen.PExplorer.Core.BackendInterfaces
{
    /// <summary>
    /// Immutable payload passed to every matching handler. Changed may be null; when the cache
    /// reports a batch, it passes the whole group of artifacts there.
    /// </summary>
    public class ElementUpdateArgs : EventArgs
    {
        /// <summary>
        /// Defaults the way to Updated and leaves Changed null.
        /// </summary>
        public ElementUpdateArgs(Element element, ElementUpdateKind kind)
            : this(element, kind, ElementUpdateWay.Updated, null)
        {
        }

        public ElementUpdateArgs(Element element, ElementUpdateKind kind, ElementUpdateWay way, IEnumerable changed)
        {
            Element = element;
            Kind = kind;
            Way = way;
            Changed = changed;
        }

        public Element Element { get; private set; }
        public ElementUpdateKind Kind { get; private set; }
        public ElementUpdateWay Way { get; private set; }
        public IEnumerable Changed { get; private set; }
    }

    public class ElementNotifier
    {
        /// <summary>
        /// Notify matches this entry by reference, so only this very instance subscribes to every
        /// element; another Element built with "*" is just an ordinary key.
        /// </summary>
        public static readonly Element All = new Element("*");

        /// <summary>
        /// A list, not a map: a handler added twice for the same element is called twice per
        /// matching notification.
        /// </summary>
        private readonly List<KeyValuePair<Element, EventHandler<ElementUpdateArgs>>> subscribers =
            new List<KeyValuePair<Element, EventHandler<ElementUpdateArgs>>>();

        public void Subscribe(Element element, EventHandler<ElementUpdateArgs> handler)
        {
            lock (subscribers)
                subscribers.Add(new KeyValuePair<Element, EventHandler<ElementUpdateArgs>>(element, handler));
        }

        public void Notify(ElementUpdateArgs args)
        {
            // Matches are copied under the lock and invoked after it is released, so a handler may
            // subscribe without blocking. A handler added during Notify is first called on the
            // next notification. Keys compare with Equals, so for artifacts any instance with the
            // same type name and address matches.
            List<EventHandler<ElementUpdateArgs>> handlers = new List<EventHandler<ElementUpdateArgs>>();
            lock (subscribers)
                foreach (KeyValuePair<Element, EventHandler<ElementUpdateArgs>> s in subscribers)
                    if (s.Key == All || s.Key.Equals(args.Element))
                        handlers.Add(s.Value);
            foreach (EventHandler<ElementUpdateArgs> handler in handlers)
            {
                // A throwing handler is logged and the remaining handlers still run.
                try
                {
                    handler(this, args);
                }
                catch (Exception e)
                {
                    Logging.Error(e, "Element update handler failed");
                }
            }
        }
    }
}
