/*
 * Chooses which tree node sits next to art among parent's visible children: the next sibling if
 * there is one, else the previous sibling, else parent itself when fewer than two children are
 * visible.
 */
using System;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;

namespace Evderen.PExplorer.FrontendPlugin.Util
{
    public static class TreeArtifactUtil
    {
        public static TreeArtifact GetNextArtifact(TreeArtifact art, TreeArtifact parent)
        {
            if (parent.Children == null)
            {
                return parent;
            }
            int count = ArtifactIconHelper.GetVisibleChildrenCount(parent.MyArtifact);
            if (count < 2)
            {
                return parent;
            }
            // If art is not among the visible children, index stays 0 and the second child is
            // returned.
            int index = 0;
            for (int i = 0; i < count; i++)
            {
                TreeArtifact current = parent.Children[i];
                if (current.Equals(art))
                {
                    index = i;
                    break;
                }
            }
            if (index + 1 < count)
            {
                return parent.Children[index + 1];
            }
            // Reached only when art is the last visible child; count is at least 2 here, so index
            // - 1 is valid. For example, with count 3 and art at 2, child 1 is returned.
            return parent.Children[index - 1];
        }

    }
}
