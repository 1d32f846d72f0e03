/*
 * Keeps a window for reuse: a Closing handler cancels the close and hands the window to Hide, and
 * Show brings it back. The hide is queued, because a window cannot change its visibility inside its
 * own Closing event.
 */
using System;
using System.Windows;

namespace Evderen.PExplorer.UI.Util
{
    internal class HideOnCloseHelper
    {
        private Window window;

        public bool IsWindowHandleSet
        {
            get { return window != null; }
        }

        public void Hide(Window w)
        {
            window = w;
            w.Dispatcher.BeginInvoke(new Action(w.Hide));
        }

        public void Show()
        {
            window.Show();
            window.Activate();
        }
    }
}
