/*
 * Builds the application's routed commands and their default keyboard and mouse gestures in one
 * call, and exposes each command as a static property the UI can bind to. InitCommands has to run
 * before any property is read, because every property stays null until then. Each later call
 * replaces all of them with new command objects registered under the given owner type, so bindings
 * made against the earlier objects no longer match.
 */
using System;
using System.Windows.Input;

namespace Evderen.PExplorer.Controls.Util
{
    /// <summary>
    /// Custom commands.
    /// </summary>
    public class PNavigatorCommands
    {
        static PNavigatorCommands()
        {
        }

        /// <summary>
        /// Creates every command with ownerType as its owner. The commands given no gesture
        /// collection (NewSearch, Exit and EMail) can only be raised by elements bound to them,
        /// never from the keyboard.
        /// </summary>
        public static void InitCommands(Type ownerType)
        {
            // A fresh collection is built before each command that has gestures, so every command
            // carries only its own gestures.
            InputGestureCollection keyGestures = new InputGestureCollection();

            keyGestures.Add( new KeyGesture( Key.W, ModifierKeys.Control ) );
            // Ctrl+W and Ctrl+F4 both close the tab. The plain F4 given to ToggleTree does not
            // clash, because a KeyGesture matches its modifiers exactly.
            keyGestures.Add( new KeyGesture( Key.F4, ModifierKeys.Control ) );
            PNavigatorCommands.CloseTab = new RoutedCommand( "Close Tab", ownerType, keyGestures );
            
            keyGestures = new InputGestureCollection();
            keyGestures.Add( new KeyGesture( Key.T, ModifierKeys.Control ) );
            PNavigatorCommands.NewTab = new RoutedCommand( "New Tab", ownerType, keyGestures );

            PNavigatorCommands.NewSearch = new RoutedCommand( "New Search...", ownerType );

            PNavigatorCommands.Exit = new RoutedCommand( "Exit", ownerType );

            keyGestures = new InputGestureCollection();
            // Backspace alone goes back and Shift+Backspace goes forward, so these two gestures
            // differ only by Shift; Alt+Left and Alt+Right are the alternatives.
            keyGestures.Add( new KeyGesture( Key.Back ) );
            keyGestures.Add( new KeyGesture( Key.Left, ModifierKeys.Alt ) );
            PNavigatorCommands.Back = new RoutedCommand( "Back", ownerType, keyGestures );

            keyGestures = new InputGestureCollection();
            keyGestures.Add( new KeyGesture( Key.Back, ModifierKeys.Shift ) );
            keyGestures.Add( new KeyGesture( Key.Right, ModifierKeys.Alt ) );
            PNavigatorCommands.Forward = new RoutedCommand( "Forward", ownerType, keyGestures );

            keyGestures = new InputGestureCollection();
            keyGestures.Add( new KeyGesture( Key.D, ModifierKeys.Control ) );
            // Oem2 names a layout-dependent key, so which printed key triggers this second
            // bookmark gesture depends on the user's keyboard layout.
            keyGestures.Add( new KeyGesture( Key.Oem2, ModifierKeys.Control | ModifierKeys.Shift ) );
            PNavigatorCommands.PostBookmark = new RoutedCommand( "Bookmark This Page...", ownerType, keyGestures );

            keyGestures = new InputGestureCollection();
            // Despite the variable name, the collection holds a MouseGesture here: Alt plus a left
            // click raises OpenInDefaultBrowser.
            keyGestures.Add( new MouseGesture( MouseAction.LeftClick, ModifierKeys.Alt ) );
            PNavigatorCommands.OpenInDefaultBrowser = new RoutedCommand( "Open in Default Browser", ownerType, keyGestures );

            keyGestures = new InputGestureCollection();
            keyGestures.Add( new KeyGesture( Key.F4 ) );
            PNavigatorCommands.ToggleTree = new RoutedCommand( "Toggle Tree", ownerType, keyGestures );

            PNavigatorCommands.EMail = new RoutedCommand( "Email", ownerType );

            keyGestures = new InputGestureCollection();
            keyGestures.Add( new KeyGesture( Key.OemPeriod, ModifierKeys.Control | ModifierKeys.Shift ) );
            PNavigatorCommands.GotoDelicious = new RoutedCommand( "Go to del.icio.us", ownerType, keyGestures );

            keyGestures = new InputGestureCollection();
            // OemPlus is the main-row plus key and Add is the numeric keypad one, so Ctrl with
            // either key raises the command; DecreaseFontSize pairs OemMinus and Subtract the same
            // way.
            keyGestures.Add( new KeyGesture( Key.OemPlus, ModifierKeys.Control ) );
            keyGestures.Add( new KeyGesture( Key.Add, ModifierKeys.Control ) );
            PNavigatorCommands.IncreaseFontSize = new RoutedCommand( "Increase Font Size", ownerType, keyGestures );

            keyGestures = new InputGestureCollection();
            keyGestures.Add( new KeyGesture( Key.OemMinus, ModifierKeys.Control ) );
            keyGestures.Add( new KeyGesture( Key.Subtract, ModifierKeys.Control ) );
            PNavigatorCommands.DecreaseFontSize = new RoutedCommand( "Decrease Font Size", ownerType, keyGestures );
        }

        /// <summary>
        /// Close current tab.
        /// </summary>
        public static RoutedCommand CloseTab
        {
            get;
            // The setter is private, so only InitCommands assigns this and the other command
            // properties.
            private set;
        }

        /// <summary>
        /// Exits the application.
        /// </summary>
        public static RoutedCommand Exit
        {
            get;
            private set;
        }

        /// <summary>
        /// Create a new search in a new tab.
        /// </summary>
        public static RoutedCommand NewSearch
        {
            get;
            private set;
        }

        /// <summary>
        /// Opens a new tab.
        /// </summary>
        public static RoutedCommand NewTab
        {
            get;
            private set;
        }

        /// <summary>
        /// Goes to the previous page.
        /// </summary>
        public static RoutedCommand Back
        {
            get;
            private set;
        }

        /// <summary>
        /// Goes to the next page.
        /// </summary>
        public static RoutedCommand Forward
        {
            get;
            private set;
        }

        /// <summary>
        /// Post bookmark for the current page.
        /// </summary>
        public static RoutedCommand PostBookmark
        {
            get;
            private set;
        }

        /// <summary>
        /// Open current page in default system browser.
        /// </summary>
        public static RoutedCommand OpenInDefaultBrowser
        {
            get;
            private set;
        }

        /// <summary>
        /// Shows or hides navigation tree.
        /// </summary>
        public static RoutedCommand ToggleTree
        {
            get;
            private set;
        }

        /// <summary>
        /// Send current page over email using system email client.
        /// </summary>
        public static RoutedCommand EMail
        {
            get;
            private set;
        }

        /// <summary>
        /// Goes to Delicious page for the current address.
        /// </summary>
        public static RoutedCommand GotoDelicious
        {
            get;
            private set;
        }

        /// <summary>
        /// Raised by Ctrl with the main-row or keypad plus key; null until InitCommands has run.
        /// </summary>
        public static RoutedCommand IncreaseFontSize
        {
            get;
            private set;
        }

        /// <summary>
        /// Raised by Ctrl with the main-row or keypad minus key; null until InitCommands has run.
        /// </summary>
        public static RoutedCommand DecreaseFontSize
        {
            get;
            private set;
        }

    }
}
