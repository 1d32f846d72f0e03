/*
 * A Button subclass whose constructor only calls the base constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Evderen.PExplorer.CloudPluginBase
{
  public class P_SliderButton : Button
  {
    public P_SliderButton()
      : base()
    {
    }
  }
}
