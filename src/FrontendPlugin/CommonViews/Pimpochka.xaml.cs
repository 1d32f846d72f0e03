/*
 * Pages through an artifact's connected artifacts by keeping a zero-based last-visible index,
 * clamped to the connected count and shown as "n of total". Pressing "-" or "+" moves the index by
 * the configured step at once, then repeats every half second while the button is held, driven by
 * two dispatcher timers. Each change is written back to the artifact as an attribute and announced
 * through the graph notifier and the LastVisibleChanged event. Around each step the cursor and
 * button positions are recorded, and a short timer then moves the mouse cursor by the distance the
 * button moved, so it stays over the button.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
  using System.Windows.Input;
  using System.Windows.Media;
  using System.Windows.Threading;

  using Evderen.PExplorer.Core.BackendInterfaces;
  using Evderen.PExplorer.Core.Graph;
  using Evderen.PExplorer.Core.Util;

  public partial class Pimpochka : UserControl
  {
    private readonly Artifact _pimpArtifact;

    /// <summary>
    /// Zero-based index of the last shown element; -1 when there are no connected elements.
    /// </summary>
    private int _LastVisible;
    public static int DefaultElements
    {
      get { return Evderen.PExplorer.FrontendPlugin.Properties.Settings.Default.PimpochkaDefaultElements; }
    }

    public static int MoveStep
    {
      get { return Evderen.PExplorer.FrontendPlugin.Properties.Settings.Default.PimpochkaStep; }
    }

    /// <summary>
    /// Count seen when the text was last built; -1 makes the first assignment to LastVisible always
    /// refresh.
    /// </summary>
    private int lastVisibleTotal = -1;

    DispatcherTimer timerDecrease = new DispatcherTimer();
    DispatcherTimer timerIncrease = new DispatcherTimer();
    /// <summary>
    /// 5,000,000 ticks of 100 ns each is half a second between repeated steps.
    /// </summary>
    TimeSpan timerInterval = new TimeSpan(5000000);

    /// <summary>
    /// Loaded priority lets the tick run after pending layout, so GetPosition sees the button at
    /// its new place.
    /// </summary>
    DispatcherTimer timerMoveCursor = new DispatcherTimer(DispatcherPriority.Loaded);

    public Pimpochka(Artifact _pimpArtifact)
    {
      this._pimpArtifact = _pimpArtifact;
      // With 250 connected elements and a default of 20 this starts at 19; with none it is
      // Math.Min(0, 20) - 1 = -1.
      this._LastVisible = Math.Min(GetElementCount(), DefaultElements) - 1;

      // Bindings in the XAML resolve against this control's own properties.
      this.DataContext = this;

      timerDecrease.Tick += new EventHandler(timerDecrease_Tick);
      timerIncrease.Tick += new EventHandler(timerIncrease_Tick);

      timerMoveCursor.Tick += new EventHandler(timerMoveCursor_Tick);
      
      // Must run before the loop below, which uses btnDecrease and btnIncrease created here.
      InitializeComponent();
      // no image is given to the two buttons: they show "-" and "+" in every state
      foreach (ImagedButton b in new[] { btnDecrease, btnIncrease })
        b.Resources["normal"] = b.Resources["highlighted"] = b.Resources["pressed"] = b.Content = b == btnDecrease ? "-" : "+";
    }

    public Artifact PimpArtifact
    {
      get
      {
        return _pimpArtifact;
      }
    }

    public IArtifactEnumerable ArtifactEnumerable
    {
      get
      {
        // With no graph the count is treated as 0 by GetElementCount.
        if (_pimpArtifact.Graph == null)
        {
          return null;
        }
        else
        {
          return _pimpArtifact.Graph.GetConnected(_pimpArtifact);
        }
      }
    }

    public int LastVisible
    {
      get
      {
        return _LastVisible;
      }
      set
      {
        int newValue = GetNewLastVisible(value);

        // Also refreshes when the index is unchanged but the connected count differs from the last
        // displayed total, so "of N" follows growth.
        if (_LastVisible != newValue || lastVisibleTotal != GetElementCount())
        {
          _LastVisible = newValue;
          txbText.Text = PimpoText;
          OnLastVisibleChanged();
          // The new index is stored on the artifact, and the notification names only that
          // attribute type as changed.
          _pimpArtifact[TreeViewArtifactView.lastVisibleType] = new AttributeValue(TreeViewArtifactView.lastVisibleType, _LastVisible);
          _pimpArtifact.Graph.Notifier.Notify(new ElementUpdateArgs(_pimpArtifact, ElementUpdateKind.AttributeChanged, ElementUpdateWay.Changed, new AttributeType[] { TreeViewArtifactView.lastVisibleType }));
        }
      }

    }

    /// <summary>
    /// Clamps into 0..count-1: with 50 elements, 57 gives 49 and -3 gives 0; with no elements a
    /// non-negative value gives -1.
    /// </summary>
    private int GetNewLastVisible(int value)
    {
      int newValue;
      if (value < 0)
      {
        newValue = 0;
      }
      else
      {
        if (GetElementCount() <= value)
        {
          newValue = GetElementCount() - 1;
        }
        else
        {
          newValue = value;
        }
      }
      return newValue;
    }

    public string PimpoText
    {
      get
      {
        // Reading the text records the total that the LastVisible setter compares against.
        lastVisibleTotal = GetElementCount();
        return string.Format("{0} of {1}", LastVisible + 1, lastVisibleTotal);
      }
    }

    private int GetElementCount()
    {
      if (ArtifactEnumerable != null)
      {
        return ArtifactEnumerable.Count;
      }
      return 0;
    }

    private void btnIncrease_Click(object sender, RoutedEventArgs e)
    {

    }

    /// <summary>
    /// Positions are saved before the index change because the change can relayout the tree and
    /// shift the button; the cursor timer then reads the new position.
    /// </summary>
    private void Increase()
    {
      if (ArtifactEnumerable == null) return;
      lastPressed = btnIncrease;
      SaveCursorPosition();
      LastVisible += MoveStep;
      StartMoveCursor();
    }

    private void btnDecrease_Click(object sender, RoutedEventArgs e)
    {

    }

    private void Decrease()
    {
      if (ArtifactEnumerable == null) return;
      lastPressed = btnDecrease;
      SaveCursorPosition();
      LastVisible -= MoveStep;
      StartMoveCursor();
    }

    private event EventHandler lastVisibleChanged;
    public event EventHandler LastVisibleChanged
    {
      add { lastVisibleChanged += value; }
      remove { lastVisibleChanged -= value; }
    }

    private void OnLastVisibleChanged()
    {
      if (lastVisibleChanged != null)
      {
        // Subscribers receive null event arguments.
        lastVisibleChanged(this, null);
      }
    }

    /// <summary>
    /// True if the user is too close to the currently prefetched search results.
    /// </summary>
    internal bool PrefetchNextResultsNeeded
    {
      get
      {
        // True only in a band of MoveStep positions just above the threshold within each block of
        // 100: with MoveStep 5 the threshold is 25, so remainders 26 to 30 qualify, e.g. 126 yes,
        // 131 no.
        return (LastVisible % PrefetchPageSize) > PrefetchTreshold && !((LastVisible % PrefetchPageSize) > PrefetchTreshold + MoveStep);
      }
    }

    const int PrefetchPageSize = 100;
    const int PrefetchPimpochkaClicks = 15;

    private static int PrefetchTreshold
    {
      get
      {
        // With MoveStep 5 this is max(100 - 75, 15) = 25; with MoveStep 10 it is max(-50, 15) =
        // 15.
        return Math.Max(PrefetchPageSize - (PrefetchPimpochkaClicks * MoveStep),PrefetchPimpochkaClicks);
      }
    }

    private delegate void PrefetchNextResultsDelegate();

    /// <summary>
    /// A wrapper for asynchronous prefetching next results.
    /// </summary> 
    internal void PrefetchNextResults()
    {
      PrefetchNextResultsDelegate pd = new PrefetchNextResultsDelegate(PrefetchNextResultsReal);
      // Runs on a thread-pool thread; failures are caught and logged inside
      // PrefetchNextResultsReal.
      System.Threading.ThreadPool.QueueUserWorkItem(state => pd());
    }

    private void PrefetchNextResultsReal()
    {
      int lastElementToFetch;
      try
      {
        // Rounds up to the next block boundary: LastVisible 137 gives 200, and element 200 is read
        // only if the count exceeds 200; the indexed read is the whole effect, its result is
        // discarded.
        lastElementToFetch = (LastVisible / PrefetchPageSize + 1) * PrefetchPageSize;
        if (ArtifactEnumerable.Count > lastElementToFetch)
        {
          var item = ArtifactEnumerable[lastElementToFetch];
        }
      }
      catch (Exception x)
      {
        Logging.Info(x, "[Pimpochka] - failed to prefetch next results");
      }
    }

    private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
    {
    }

    private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
    {
    }

    void timerDecrease_Tick(object sender, EventArgs e)
    {
      // Stops the repeat once the button is neither under the mouse nor pressed.
      if (!btnDecrease.IsMouseOver && !btnDecrease.IsPressed)
      {
        Logging.Error("[Pimpochka] - Decrease timer fired with mouse not over button");
        timerDecrease.Stop();
        return;
      }
      // decrease value
      Decrease();
    }

    private void btnDecrease_MouseUp(object sender, MouseButtonEventArgs e)
    {
      // Stop the timer
      timerDecrease.Stop();
    }

    private void btnDecrease_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // initial decrease
      Decrease();
      // Start timer
      timerDecrease.Interval = timerInterval;
      // The first step has already happened; repeats begin one interval later.
      timerDecrease.Start();
    }

    private void btnDecrease_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      timerDecrease.Stop();
    }

    private void btnDecrease_MouseLeave(object sender, MouseEventArgs e)
    {
      timerDecrease.Stop();
    }

    private void btnIncrease_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      Increase();
      timerIncrease.Interval = timerInterval;
      timerIncrease.Start();
    }

    private void btnIncrease_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      timerIncrease.Stop();
    }

    private void btnIncrease_MouseLeave(object sender, MouseEventArgs e)
    {
      timerIncrease.Stop();
    }

    void timerIncrease_Tick(object sender, EventArgs e)
    {
      if (!btnIncrease.IsMouseOver && !btnIncrease.IsPressed)
      {
        Logging.Error("[Pimpochka] - Increase timer fired with mouse not over button");
        timerIncrease.Stop();
        return;
      }
      Increase();
    }

    #region Mouse moving

    internal FrameworkElement MainWindow { get; set; }
    TreeViewItem MyContainer
    {
      get
      {
        if (this.Parent == null)
        {
          Logging.Info("[Pimpochka] - parent is null");
          return null;
        }
        // Asks the parent tree item's generator for the container it made for this control.
        return (this.Parent as TreeViewItem).ItemContainerGenerator.ContainerFromItem(this) as TreeViewItem;
      }
    }

    System.Drawing.Point lastMouse;
    Point lastButton;
    ImagedButton lastPressed;

    Point GetPosition()
    {
      return GetPosition(lastPressed);
    }

    /// <summary>
    /// Adds the button's offset inside this control to the container's offset in MainWindow, giving
    /// the button's top-left in MainWindow coordinates; MainWindow must be set first.
    /// </summary>
    Point GetPosition(ImagedButton button)
    {
      FrameworkElement me = this;
      GeneralTransform buttonTransform = button.TransformToVisual(me);
      Point buttonOffset = buttonTransform.Transform(new Point(0, 0));

      GeneralTransform containerTransform = MyContainer.TransformToVisual(MainWindow);
      Point containerOffset = containerTransform.Transform(new Point(0, 0));

      return new Point(buttonOffset.X + containerOffset.X, buttonOffset.Y + containerOffset.Y);
    }

    private bool dontMove;

    private void SaveCursorPosition()
    {
      if (MyContainer == null)
      {
        Logging.Info("[Pimpochka] - cannot save previous position because pimpochka is not connected to tree");
        // Makes the next cursor tick skip its move once and clear the flag.
        dontMove = true;
        return;
      }

      lastMouse = System.Windows.Forms.Cursor.Position;
      lastButton = GetPosition();
    }

    void timerMoveCursor_Tick(object sender, EventArgs e)
    {
      // Each tick stops the timer, so one move happens per step.
      timerMoveCursor.Stop();
      if (dontMove)
      {
        dontMove = false;
        return;
      }

      if (MyContainer == null)
      {
        Logging.Info("[Pimpochka] - cannot move cursor because pimpochka is not connected to tree");
        return;
      }

      System.Drawing.Point currentMouse = System.Windows.Forms.Cursor.Position;
      // GetDistance is squared, so this compares against 100 squared pixels: a move of (6, 8)
      // gives exactly 100 and still lets the cursor follow.
      if (GetDistance(currentMouse, lastMouse) > PrefetchPageSize)
      {
        return;
      }
      Point pos = GetPosition();
      System.Windows.Forms.Cursor.Position = CalculateNewMousePosition(pos, lastButton, lastMouse);
    }

    private int GetDistance(System.Drawing.Point currentMouse, System.Drawing.Point lastMouse)
    {
      int xD = currentMouse.X - lastMouse.X;
      int yD = currentMouse.Y - lastMouse.Y;
      return xD * xD + yD * yD;
    }

    private System.Drawing.Point CalculateNewMousePosition(Point pos, Point lastButton, System.Drawing.Point lastMouse)
    {
      // Adds the button's displacement to the saved cursor: button from (40, 200) to (40, 230)
      // with cursor (300, 500) gives (300, 530); only the difference between button positions is
      // used.
      return new System.Drawing.Point(lastMouse.X + (int)(pos.X - lastButton.X), lastMouse.Y + (int)(pos.Y - lastButton.Y));
    }

    const int moveStep = 1;

    private void StartMoveCursor()
    {
      // 50,000 ticks is 5 ms.
      timerMoveCursor.Interval = new TimeSpan(50000);
      timerMoveCursor.Start();
    }

    #endregion
  }
}
