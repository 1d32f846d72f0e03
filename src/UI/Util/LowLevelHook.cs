/*
 * A global keyboard hook (WH_KEYBOARD_LL through user32): every key pressed or released anywhere
 * in the system reaches the KeyDown and KeyUp events as a WinForms KeyEventArgs holding the key
 * plus the Ctrl, Shift and Alt keys held at that moment, so e.Control and e.KeyCode work. A
 * handler that sets e.Handled swallows the key; otherwise it goes on to the next hook. The hook is
 * installed by the constructor, on the UI thread whose message loop delivers the calls, and
 * removed by Dispose.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Evderen.PExplorer.UI.Util
{
    internal class LowLevelHook : IDisposable
    {
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;
        private const int VK_SHIFT = 0x10;
        private const int VK_CONTROL = 0x11;
        private const int VK_MENU = 0x12;

        private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32")]
        private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32")]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32")]
        private static extern short GetAsyncKeyState(int vKey);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        /// <summary>
        /// Kept in a field so the delegate Windows calls is not collected while the hook is set.
        /// </summary>
        private readonly LowLevelKeyboardProc proc;
        private IntPtr hookId;

        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;

        public LowLevelHook()
        {
            proc = HookCallback;
            hookId = SetWindowsHookEx(WH_KEYBOARD_LL, proc, GetModuleHandle(null), 0);
        }

        private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                int msg = wParam.ToInt32();
                KeyEventHandler handler = msg == WM_KEYDOWN || msg == WM_SYSKEYDOWN ? KeyDown
                                        : msg == WM_KEYUP || msg == WM_SYSKEYUP ? KeyUp : null;
                if (handler != null)
                {
                    // vkCode is the first field of the KBDLLHOOKSTRUCT that lParam points to.
                    KeyEventArgs e = new KeyEventArgs((Keys)Marshal.ReadInt32(lParam) | Modifiers());
                    handler(this, e);
                    if (e.Handled)
                        return (IntPtr)1;
                }
            }

            return CallNextHookEx(hookId, nCode, wParam, lParam);
        }

        /// <summary>
        /// The asynchronous state is used because the keys go to whichever window has the focus,
        /// so this thread's own key state does not follow them.
        /// </summary>
        private static Keys Modifiers()
        {
            Keys keys = Keys.None;
            if ((GetAsyncKeyState(VK_CONTROL) & 0x8000) != 0)
                keys |= Keys.Control;
            if ((GetAsyncKeyState(VK_SHIFT) & 0x8000) != 0)
                keys |= Keys.Shift;
            if ((GetAsyncKeyState(VK_MENU) & 0x8000) != 0)
                keys |= Keys.Alt;
            return keys;
        }

        public void Dispose()
        {
            if (hookId != IntPtr.Zero)
            {
                UnhookWindowsHookEx(hookId);
                hookId = IntPtr.Zero;
            }
        }
    }
}
