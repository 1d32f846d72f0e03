/*
 * A popup body holding plus, minus and equal buttons and a centre image; each click is reported
 * through the ButtonClicked event as a ClickedButton value. The control assumes its Parent is a
 * Popup. It closes that popup when the mouse leaves it, or when a half-second timer on the UI
 * thread finds the pointer more than 50 units from the point recorded when the popup was shown.
 * Each instance has its own timer and start point.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

namespace Evderen.PExplorer.CloudPluginBase
{
  /// <summary>
  /// Interakční logika pro PopupControl.xaml
  /// </summary>
  public partial class PopupControl : UserControl
  {
    /// <summary>
    /// Center is the image; NewAdd, NewSub and NewEqual are the plus, minus and equal buttons.
    /// </summary>
    public enum ClickedButton {Center, NewAdd, NewSub, NewEqual};
    public delegate void SearchButtonClicked(object sender, ClickedButton btn);
    /// <summary>
    /// Backing delegate for ButtonClicked; it stays null until a handler subscribes.
    /// </summary>
    private SearchButtonClicked buttonClicked = null;

    public PopupControl()
    {
      InitializeComponent();

      secondsTimer.Tick += new EventHandler(onSecondsTimerElapsed);
      secondsTimer.Interval = TimeSpan.FromMilliseconds(500);

      // Each time the popup shows this control, the pointer position relative to it is the
      // reference that the timer measures movement from.
      Loaded += delegate
      {
        startPnt = Mouse.GetPosition(this);
        secondsTimer.IsEnabled = true;
      };
    }

    public System.Windows.Point startPnt = new System.Windows.Point();
    public DispatcherTimer secondsTimer = new DispatcherTimer();
    public void onSecondsTimerElapsed(object source, EventArgs e)
    {
      // The threshold is checked per axis: start (10,10) and current (70,20) give an X distance of
      // 60, which is over 50, so the popup closes.
      int dif = 50;
      // A closed popup stops the timer, but the distance check below still runs on this tick.
      if (!(Parent as Popup).IsOpen)
        secondsTimer.IsEnabled = false;

      System.Windows.Point actp = Mouse.GetPosition(this);

      if ((Math.Abs(actp.X - startPnt.X) > dif) ||
          (Math.Abs(actp.Y - startPnt.Y) > dif))
      {
        (Parent as Popup).IsOpen = false;
        secondsTimer.IsEnabled = false;
      }
    }

    public string PlusTooltip 
    {
      get { return bPlus.ToolTip as string; }
      set { bPlus.ToolTip = value; }
    }

    public string MinusTooltip 
    {
      get { return bMinus.ToolTip as string; }
      set { bMinus.ToolTip = value; }
    }

    public string EqualTooltip 
    {
      get { return bEqual.ToolTip as string; }
      set { bEqual.ToolTip = value; }
    }
    
    private void UserControl_MouseLeave(object sender, MouseEventArgs e)
    {
      (Parent as Popup).IsOpen = false;
    }

    public event SearchButtonClicked ButtonClicked
    {
      add { buttonClicked += value; }
      remove { buttonClicked -= value;}
    }
    
    /// <summary>
    /// Raising with no subscribers does nothing.
    /// </summary>
    private void BtnClicked(ClickedButton btn)
    {
      if (buttonClicked != null)
      {
        buttonClicked(this, btn);
      }
    }
    
    private void bPlus_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      BtnClicked(ClickedButton.NewAdd);
    }

    private void bEqual_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      BtnClicked(ClickedButton.NewEqual);
    }

    private void bMinus_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      BtnClicked(ClickedButton.NewSub);
    }

    private void Center_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      BtnClicked(ClickedButton.Center);
    }
  }
}
