/*
 * How a view presents itself in the views toolbar: its name, its icons per state ("normal",
 * "highlight", "pressed") as PNG bytes, the current style and whether it is shown at all.
 */
using System.Collections.Generic;

namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    public class ArtifactViewDisplay
    {
        private Dictionary<string, byte[]> icons = new Dictionary<string, byte[]>();

        public ArtifactViewDisplay()
        {
            this.IsVisible = true;
        }

        public string DisplayName { get; set; }

        public string Style { get; set; }

        public bool IsVisible { get; set; }

        public void AddIcon(string state, byte[] png)
        {
            this.icons[state] = png;
        }

        /// <summary>
        /// The icon of the state, or null if the view has none for it.
        /// </summary>
        public byte[] GetIcon(string state)
        {
            byte[] png;
            this.icons.TryGetValue(state, out png);
            return png;
        }

        /// <summary>
        /// The icon of the current Style.
        /// </summary>
        public byte[] Icon
        {
            get { return this.GetIcon(this.Style ?? "normal"); }
        }
    }
}
