using System.Windows;
using System.Windows.Controls;

namespace Evderen.PExplorer.CloudPluginBase
{
    /// <summary>
    /// A Slider whose tooltip shows its value through a format string, e.g. "{0:0} pages".
    /// </summary>
    public class P_Slider : Slider
    {
        public string AutoToolTipFormat { get; set; }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            if (AutoToolTipFormat != null)
            {
                ToolTip = string.Format(AutoToolTipFormat, newValue);
            }
        }
    }
}
