/*
 * A ProgressBar subclass that adds nothing beyond the base control.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evderen.PExplorer.CloudPluginBase
{
  public class ContiniousProgress : ProgressBar
  {
    public ContiniousProgress()
      : base()
    {

    }
  }
}
