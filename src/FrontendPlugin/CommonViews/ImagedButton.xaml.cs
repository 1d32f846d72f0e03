/*
 * Shows one of three images as the button content (normal, highlighted or pressed), stored in the
 * control's Resources under fixed keys and swapped by mouse events. LetPressed and LetUnPressed
 * set a sticky pressed state, which mouse leave and button release return to instead of the normal
 * image. Clicks are passed on to Clicked subscribers with the button as sender.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
    /// <summary>
    /// Interaction logic for ImagedButton.xaml
    /// </summary>
    public partial class ImagedButton
    {
        private bool IsStayPressed;
        public ImagedButton()
        {
            InitializeComponent();

            IsStayPressed = false;

            // setup mouse handling
            MouseEnter += (sender, e) => Content = Resources["highlighted"];
            // Hovering always shows the highlighted image, even while the button is stuck pressed;
            // leaving restores the pressed or normal image.
            MouseLeave += (sender, e) => Content = IsStayPressed ? Resources["pressed"] : Resources["normal"];
            MouseLeftButtonDown += (sender, e) => Content = Resources["pressed"];
            MouseLeftButtonUp += (sender, e) => Content = IsStayPressed ? Resources["pressed"] : Resources["normal"];
        }

        /// <summary>
        /// Sets no pressed image; PressedState has to be assigned separately.
        /// </summary>
        public ImagedButton( Image normal, Image highighted ) : this()
        {
            NormalState = normal;
            HighlightedState = highighted;
        }

        public void LetPressed()
        {
            IsStayPressed = true;

            Content = Resources["pressed"];
        }

        public void LetUnPressed()
        {
            IsStayPressed = false;

            Content = Resources["normal"];
        }

        public Image NormalState
        {
            get { return (Image)Resources["normal"]; }
            // Any existing entry is removed before Add, because ResourceDictionary.Add rejects a
            // key that is already present. Only this setter updates Content at once, and only when
            // the pointer is off the button and it is not stuck pressed.
            set
            {
                if( Resources["normal"] != null )
                    Resources.Remove("normal");
                Resources.Add("normal", value);
                if( !IsMouseOver && !IsStayPressed )
                    Content = value;
            }
        }
        public Image HighlightedState
        {
            get { return (Image)Resources["highlighted"]; }
            set
            {
                if( Resources["highlighted"] != null )
                    Resources.Remove("highlighted");
                Resources.Add("highlighted", value);
            }
        }
        public Image PressedState
        {
            get { return (Image)Resources["pressed"]; }
            set
            {
                if( Resources["pressed"] != null )
                    Resources.Remove("pressed");
                Resources.Add("pressed", value);
            }
        }

        event RoutedEventHandler clickedHandlers;
        public event RoutedEventHandler Clicked
        {
            add { clickedHandlers += value; }
            remove { clickedHandlers -= value; }
        }

        /// <summary>
        /// Raises Clicked with this control as sender, whatever sender this handler received.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            if( clickedHandlers != null )
                clickedHandlers(this, e);
        }
    }
}
