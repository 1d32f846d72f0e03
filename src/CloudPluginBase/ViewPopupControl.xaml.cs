/*
 * A popup body with plus, minus, equal and view buttons and a centre image; every click raises
 * ButtonClicked with a ClickedButton value. Parent is assumed to be a Popup. The popup closes when
 * the mouse leaves, or when a 500 ms timer on the UI thread sees the pointer move more than 50
 * units on either axis from where it was when the popup was shown. Each instance has its own
 * start point and timer.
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
  /// Interakční logika pro ViewPopupControl.xaml
  /// </summary>
  public partial class ViewPopupControl : UserControl
  {
    /// <summary>
    /// Center is the image, View the view button, and the rest map to plus, minus and equal.
    /// </summary>
    public enum ClickedButton { Center, NewAdd, NewSub, NewEqual, View };
    public delegate void SearchButtonClicked(object sender, ClickedButton btn);
    /// <summary>
    /// Backing delegate for ButtonClicked; it is null while no one has subscribed.
    /// </summary>
    private SearchButtonClicked buttonClicked = null;

    public ViewPopupControl()
    {
      InitializeComponent();


      secondsTimer.Tick += new EventHandler(onSecondsTimerElapsed);
      secondsTimer.Interval = TimeSpan.FromMilliseconds(500);

      // Captured each time the popup shows this control; every timer tick compares the current
      // pointer to it.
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
      // Per-axis limit: a start of (0,0) and a pointer at (30,51) exceed it on Y and close the
      // popup.
      int dif = 50;
      // If the popup is already shut, the timer is disabled, yet the distance test below still
      // runs this tick.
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
    
    public string ViewTooltip
    {
      get { return bView.ToolTip as string; }
      set { bView.ToolTip = value; }
    }
    
    private void UserControl_MouseLeave(object sender, MouseEventArgs e)
    {
      (Parent as Popup).IsOpen = false;
    }

    public event SearchButtonClicked ButtonClicked
    {
      add { buttonClicked += value; }
      remove { buttonClicked -= value; }
    }
    
    /// <summary>
    /// Nothing happens when there are no subscribers.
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
    
    private void bView_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      BtnClicked(ClickedButton.View);
    }
  }
}
