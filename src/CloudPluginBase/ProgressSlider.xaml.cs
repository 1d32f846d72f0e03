/*
 * A slider sits between minus and plus buttons and two labels that show its bounds. Six doubles
 * are kept in the control's resource dictionary and describe a left range and a right range, both
 * split at the slider value. lMax and rMin follow the thumb, and rVal is the progress value, held
 * at or above rMin. Changes to the slider update the split and are passed on through
 * SliderValueChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Evderen.PExplorer.CloudPluginBase
{
  public partial class ProgressSlider : UserControl
  {
    /// <summary>
    /// Blocks re-entry into slider_ValueChanged while it rewrites resources and raises
    /// SliderValueChanged.
    /// </summary>
    private bool supress = false;
    /// <summary>
    /// The step used by the minus and plus buttons; the slider itself keeps the result within its
    /// Minimum and Maximum.
    /// </summary>
    public int bShift = 10;

    public ProgressSlider()
    {
      InitializeComponent();
    }
    
    private void bMinus_Click(object sender, RoutedEventArgs e)
    {
      slider.Value -= bShift;
    }

    private void bPlus_Click(object sender, RoutedEventArgs e)
    {
      slider.Value += bShift;
    }

    public int MinValue
    {
      get
      { return (int)slider.Minimum; }
      set
      {
        minText.Text = value.ToString();
        slider.Minimum = value;
      }
    }
    
    public int MaxValue
    {
      get
      { return (int)slider.Maximum; }
      set
      {
        maxText.Text = value.ToString();
        slider.Maximum = value;
        // rMax is set before rMin, so rVal is first lowered to the new maximum and then raised to
        // the thumb position.
        rMax = value;
        lMax = rMin = slider.Value;
        // This keeps the right range non-empty: a value of 100 with MaxValue 100 gives rMin 100
        // and rMax 101.
        if (rMax == rMin) rMax = rMin+1;
      }
    }

    public double SliderValue
    {
      get
      { return slider.Value; }
      set
      {
        slider.Value = value; 
        // Reads the value back from the slider, so a clamped value is used for the split and not
        // the raw argument.
        lMax = rMin = slider.Value;
      }
    }

    public double SliderWidth
    {
      get
      { return slider.Width; }
      set
      { slider.Width = value; }
    }

    public string AutoToolTipFormat
    {
      get
      { return slider.AutoToolTipFormat; }
      set
      { slider.AutoToolTipFormat = value; }
    }

    public event RoutedPropertyChangedEventHandler<double> SliderValueChanged;
    private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      if (!supress)
      {
        supress = true;
        // lVal is written as 1 and then restored, so its resource entry is replaced twice and ends
        // unchanged.
        double tmp = lVal;
        lMax = rMin = slider.Value;
        lVal = 1;
        lVal = tmp;

        if (SliderValueChanged != null)
          SliderValueChanged(this, new RoutedPropertyChangedEventArgs<double>(slider.Value, slider.Value));

        supress = false;
      }
    }

    private double lMin
    {
      get { return (double)Resources["lMin"]; }
      set { Resources["lMin"] = value; }
    }
    private double lMax
    {
      get { return (double)Resources["lMax"]; }
      set { Resources["lMax"] = value; }
    }
    private double lVal
    {
      get { return (double)Resources["lVal"]; }
      set { Resources["lVal"] = value; }
    }
    private double rMin
    {
      get { return (double)Resources["rMin"]; }
      // Moving the right range's start upward pulls rVal up with it.
      set { Resources["rMin"] = value; rVal = Math.Max(rVal, rMin); }
    }
    private double rMax
    {
      get { return (double)Resources["rMax"]; }
      // Lowering the right range's end clamps rVal down to it.
      set { Resources["rMax"] = value; rVal = Math.Min(rVal, rMax); }
    }
    private double rVal
    {
      get { return (double)Resources["rVal"]; } 
      // Only the lower bound is enforced here; the upper bound is applied only when rMax changes.
      set { Resources["rVal"] = Math.Max(value, rMin); }
    }
    public double Progress
    {
      get { return rVal; }
      // lVal takes the value as given, while rVal is clamped: with rMin 40, setting 30 gives lVal
      // 30, rVal 40, and the getter returns 40.
      set { lVal = value; rVal = value; }
    }
  }
}
