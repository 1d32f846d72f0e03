/*
 * A bookmark folder as an item of the folder combo boxes: its name, its address (Path), its
 * depth in the folder tree and its subfolders. The list shows each name indented by its depth;
 * the selected item shows it without the indent.
 */
using System.Collections.Generic;
using System.Windows.Controls;

using Evderen.PExplorer.Core.Graph;

namespace Evderen.PExplorer.UI.Dialogs
{
	public class PFolder : ComboBoxItem
	{
		public PFolder(Artifact folder, int depth)
			: this(folder.Name, folder.Uri, depth)
		{
			FolderArtifact = folder;
		}

		/// <summary>
		/// A folder known only by name and path, without its artifact.
		/// </summary>
		public PFolder(string name, string path, int depth)
		{
			FolderName = name;
			Path = path;
			Depth = depth;
			PFolderChildren = new List<PFolder>();
			AddOffset();
		}

		public string FolderName { get; private set; }

		public string Path { get; private set; }

		public int Depth { get; private set; }

		public Artifact FolderArtifact { get; private set; }

		public List<PFolder> PFolderChildren { get; private set; }

		/// <summary>
		/// Adds this folder and then its subfolders, depth first, so the list reads as a tree.
		/// </summary>
		public void AddSelfToCollection(ItemCollection items)
		{
			items.Add(this);
			foreach (PFolder child in PFolderChildren)
			{
				child.AddSelfToCollection(items);
			}
		}

		public void AddOffset()
		{
			Content = new string(' ', Depth * 4) + FolderName;
		}

		public void RemoveOffset()
		{
			Content = FolderName;
		}

		/// <summary>
		/// A copy that belongs to no combo box yet, sharing the subfolder list.
		/// </summary>
		public PFolder Clone()
		{
			return new PFolder(FolderName, Path, Depth) { FolderArtifact = FolderArtifact, PFolderChildren = PFolderChildren };
		}
	}
}
