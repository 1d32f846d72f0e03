/*
 * A new page or search asked for by the user's input: the input, an optional search type, the root
 * type to add it under, the tree node made for it, and whether it opens without focus or in a new
 * tab.
 */
using System;

namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    public class NewArtifactEventArgs : EventArgs
    {
        public static NewArtifactEventArgs Create(string userInput)
        {
            return new NewArtifactEventArgs { UserInput = userInput };
        }

        public string UserInput { get; set; }

        public string ArtifactType { get; set; }

        public string RootType { get; set; }

        public TreeArtifact NewArtifact { get; set; }

        public bool DontFocus { get; set; }

        public bool NewTab { get; set; }
    }
}
