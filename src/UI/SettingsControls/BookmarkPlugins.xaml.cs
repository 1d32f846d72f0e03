/*
 * The "Bookmarking" options page: one box per bookmarking plugin (Internet Explorer favorites,
 * Firefox bookmarks, del.icio.us), ticked when the plugin's name is in the
 * ActiveBookmarkingPlugins setting. Only active plugins add their bookmarks to the navigator and
 * their target to the bookmark dialog. Each box keeps its plugin's name in its Tag.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.UI.Properties;

namespace Evderen.PExplorer.UI.SettingsControls
{
	public partial class BookmarkPlugins : UserControl, SettingsControl
	{
		public BookmarkPlugins()
		{
			InitializeComponent();
		}

		private CheckBox[] Boxes
		{
			get { return new CheckBox[] { cbIE, cbFF, cbDelicious }; }
		}

		public string DisplayedName
		{
			get { return "Bookmarking"; }
		}

		public void Save()
		{
			Settings.Default.ActiveBookmarkingPlugins.Clear();
			foreach (CheckBox box in Boxes)
			{
				if (box.IsChecked == true)
				{
					Settings.Default.ActiveBookmarkingPlugins.Add((string)box.Tag);
				}
			}
			Settings.Default.Save();
		}

		public void Reload()
		{
			foreach (CheckBox box in Boxes)
			{
				box.IsChecked = Settings.Default.ActiveBookmarkingPlugins.Contains((string)box.Tag);
			}
		}

		/// <summary>
		/// Every plugin is active by default; nothing is stored until Save.
		/// </summary>
		public void Reset()
		{
			foreach (CheckBox box in Boxes)
			{
				box.IsChecked = true;
			}
		}

		public bool CanExit(out string message)
		{
			message = null;
			return true;
		}

		public event PropertyChangedEventHandler OptionsValueChanged;

		private void CheckBox_Changed(object sender, RoutedEventArgs e)
		{
			if (OptionsValueChanged != null)
			{
				OptionsValueChanged(this, new PropertyChangedEventArgs("ActiveBookmarkingPlugins"));
			}
		}
	}
}
