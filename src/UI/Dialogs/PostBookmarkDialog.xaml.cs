/*
 * Shows one shared, reusable dialog that saves the current page as a bookmark in Internet Explorer
 * favorites, in Firefox bookmarks and in a del.icio.us account, all reached through plugins. The
 * static Show creates the window once and then reuses it. Before each display it refills the IE
 * and Firefox folder combos from folder artifacts, reloads the del.icio.us root, its login state
 * and tag blocks, and fills in the page values. Becoming visible applies the saved target choices.
 * OK writes a bookmark through each checked plugin, and closing saves the choices and hides the
 * window instead of destroying it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Evderen.PExplorer.Collections;
using Evderen.PExplorer.Controls.Util;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.UI.Properties;
using Evderen.PExplorer.UI.Util;
using MessageBox = System.Windows.MessageBox;
using Window = System.Windows.Window;

namespace Evderen.PExplorer.UI.Dialogs
{
    /// <summary>
    /// Interaction logic for PostBookmarkDialog.xaml
    /// </summary>
    public partial class PostBookmarkDialog : Window
    {
        /// <summary>
        /// These names are both the keys for finding plugins in BookmarkingPlugins and the entries
        /// stored in the AddReadyBookmarkingPlugins and ActiveBookmarkingPlugins settings, so a
        /// change must be made in both places.
        /// </summary>
        private const string IEFavoritesPluginName = "EVDEREN Internet Explorer Favorites Plugin";
        private const string FirefoxFavoritesPluginName = "EVDEREN Firefox Bookmarks Plugin";
        private const string DeliciousPluginName = "EVDEREN Delicious Plugin";

        /// <summary>
        /// Exposes the same list the constructor fills, so lookups and the constructor share one
        /// set of plugins.
        /// </summary>
        public List<Plugin> BookmarkingPlugins
        {
            get { return _bookmarkinPlugins; }
        }
    
        /// <summary>
        /// Linear search by PluginName that returns the first match, or null when no plugin has
        /// that name. Callers cast the result with "as" to the interface they need.
        /// </summary>
        private Plugin GetBookmarkingPlugin(string pluginName)
        {
            foreach (var bookmarkingPlugin in BookmarkingPlugins)
            {
                if(bookmarkingPlugin.PluginName == pluginName)
                    return bookmarkingPlugin;
            }
            return null;
        }

        #region Values

        public string URL
        {
            get { return tblURL.Text; }
            set { tblURL.Text = value; }
        }

        public string PageTitle
        {
            get { return tbxTitle.Text; }
            set { tbxTitle.Text = value; }
        }

        /// <summary>
        /// Setting caps the notes at _maxNotesLength and cuts back to the last space so no word is
        /// split, then adds "...". For example, 300 characters whose last space within the first
        /// 255 is at index 250 become 250 characters plus "...". With no space the result is 255
        /// characters plus "..." (258 in all).
        /// </summary>
        public string Description
        {
            get { return tbxDescription.Text; }
            set
            {
                tbxDescription.Text = value;
                if (tbxDescription.Text.Length > _maxNotesLength)
                {
                    tbxDescription.Text = tbxDescription.Text.Remove(_maxNotesLength);
                    int lastSpace = tbxDescription.Text.LastIndexOf(' ');
                    tbxDescription.Text = (lastSpace >= 0 ? tbxDescription.Text.Remove(lastSpace) : tbxDescription.Text) + "...";
                }
            }
        }

        /// <summary>
        /// Takes the current notes length and shows what remains of the limit, for example 200
        /// typed characters display "55 chars". Over the limit the number goes negative.
        /// </summary>
        public int NotesCharsLeft
        {
            set { tblCharsLeft.Text = String.Format("{0} chars", _maxNotesLength - value); }
        }

        #endregion

        /// <summary>
        /// Fixed artifact used only as the query key passed to the Firefox plugin's GetConnected
        /// when checking that Firefox bookmarks exist.
        /// </summary>
        private readonly Artifact myBookmarks = new Artifact("EVDEREN::P-Navigarot::MyBookmarks", "My Bookmarks", "pex://MyBookmarks");
        /// <summary>
        /// Shared by the Description setter and the NotesCharsLeft counter.
        /// </summary>
        private readonly int _maxNotesLength = 255;
        private AttributeType descriptionAttribute;
        private AttributeType tagsAttribute;
        private Artifact _artifactToAdd;
        private readonly List<Plugin> _bookmarkinPlugins = new List<Plugin>();
        private IProjectGraph _graph;
        /// <summary>
        /// The three roots are looked up again on every Show by the Load methods and stay null when
        /// the graph has no matching root, so code that reads them must allow for null.
        /// </summary>
        private Artifact DeliciousRoot;
        private Artifact IEFavoritesRoot;
        private Artifact FirefoxRoot;

        /// <summary>
        /// Private because instances come only from the static Show. The graph and plugins passed
        /// here are kept for the life of the single instance, so later Show calls reuse the first
        /// ones. cbIE.Checked is wired in the XAML; the other handlers are attached here.
        /// </summary>
        private PostBookmarkDialog(IProjectGraph graph, IEnumerable<Plugin> plugins)
        {
            InitializeComponent();
            cbIE.Unchecked += cbIE_Unchecked;
            cbFF.Checked += cbFF_Checked;
            cbFF.Unchecked += cbFF_Unchecked;
            cbDelicious.Checked += cbDelicious_Checked;
            cbDelicious.Unchecked += cbDelicious_Unchecked;
            ComboIE.SelectionChanged += Combo_SelectionChanged;
            ComboIE.DropDownOpened += Combo_DropDownOpened;
            ComboFF.SelectionChanged += Combo_SelectionChanged;
            ComboFF.DropDownOpened += Combo_DropDownOpened;
            tblLogin.MouseDown += tblLogin_MouseDown;

            _graph = graph;
            // Looked up once by name. Either may be null when the registry has no such attribute,
            // and LoadConnectedTags returns early if tagsAttribute is null.
            descriptionAttribute = graph.AttributeRegistry.ForName("Description");
            tagsAttribute = graph.AttributeRegistry.ForName("Tags");
            BookmarkingPlugins.AddRange(plugins.ToArray());
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// _artifactToAdd must be set before LoadConnectedTags, which reads the page's Tags
        /// attribute from it. The Description setter may shorten the notes passed in.
        /// </summary>
        private void SetValues(Artifact artifactToAdd, string uri, string title, string description, Window owner)
        {
            _artifactToAdd = artifactToAdd;
            URL = uri;
            PageTitle = title;
            Description = description;
            Owner = owner;
            LoadConnectedTags();
        }

        /// <summary>
        /// Reuses s_postDialog when it already exists. The three Load calls run before SetValues
        /// because LoadConnectedTags needs DeliciousRoot and the tag blocks built by LoadDelicious.
        /// Showing the window then raises IsVisibleChanged, which applies the saved target choices.
        /// </summary>
        public static void Show(Artifact artifactToAdd, IProjectGraph graph, IEnumerable<Plugin> plugins, string uri, string title, string description, Window owner)
        {
            Logging.Info("BOOKMARKING: Start showing form");
            if (s_postDialog == null)
            {
                s_postDialog = new PostBookmarkDialog(graph, plugins);
                Logging.Info("BOOKMARKING: Form created");
            }
            s_postDialog.LoadIEFavorites();
            s_postDialog.LoadFFFavorites();
            s_postDialog.LoadDelicious();
            s_postDialog.SetValues(artifactToAdd, uri, title, description, owner);

            // After the first close has passed the window to the helper through Hide, later calls
            // show it again through the helper; before that the plain Window.Show is used.
            if (_hideOnCloseHelper.IsWindowHandleSet)
            {
                _hideOnCloseHelper.Show();
                Logging.Info("BOOKMARKING: Show hided form");
            }
            else
            {
                s_postDialog.Show();
                Logging.Info("BOOKMARKING: First time show");
            }
        }

        /// <summary>
        /// Runs each time the dialog becomes visible. It only clears check marks for targets
        /// missing from the saved list and never sets one, so a box stays checked if it was already
        /// checked and is in the list.
        /// </summary>
        private void LoadSettings()
        {
            StringCollection readyPlugins = Settings.Default.AddReadyBookmarkingPlugins;
            if(!readyPlugins.Contains(IEFavoritesPluginName))
                cbIE.IsChecked = false;
            if (!readyPlugins.Contains(FirefoxFavoritesPluginName))
                cbFF.IsChecked = false;
            if (!readyPlugins.Contains(DeliciousPluginName))
                cbDelicious.IsChecked = false;
    
            RemoveNotActivePlugins();
        }

        /// <summary>
        /// The Firefox entry leaves the active set in memory when no Firefox bookmarks are found.
        /// That change is stored on disk only when SaveSettings later calls Save.
        /// </summary>
        private void RemoveNotActivePlugins()
        {
            if(!IsFFFavoritesExists())
                Settings.Default.ActiveBookmarkingPlugins.Remove(FirefoxFavoritesPluginName);
            RemoveNotActivePlugin(FirefoxFavoritesPluginName, borderFF, cbFF);
            RemoveNotActivePlugin(IEFavoritesPluginName, borderIE, cbIE);
            RemoveNotActivePlugin(DeliciousPluginName, borderDelicious, cbDelicious);
        }

        /// <summary>
        /// A target that is not active has its whole border removed from the main panel and its box
        /// unchecked, so OK will not post to it.
        /// </summary>
        private void RemoveNotActivePlugin(string pluginName, UIElement elementToRemove, CheckBox checkToUncheck)
        {
            if (!Settings.Default.ActiveBookmarkingPlugins.Contains(pluginName))
            {
                spMain.Children.Remove(elementToRemove);
                checkToUncheck.IsChecked = false;
            }
        }

        /// <summary>
        /// Rebuilds the ready list from scratch from the current check boxes. Save stores all user
        /// settings, including any ActiveBookmarkingPlugins removals made by
        /// RemoveNotActivePlugins.
        /// </summary>
        private void SaveSettings()
        {
            Settings.Default.AddReadyBookmarkingPlugins.Clear();
            if (cbIE.IsChecked == true)
                Settings.Default.AddReadyBookmarkingPlugins.Add(IEFavoritesPluginName);
            if (cbFF.IsChecked == true)
                Settings.Default.AddReadyBookmarkingPlugins.Add(FirefoxFavoritesPluginName);
            if (cbDelicious.IsChecked == true)
                Settings.Default.AddReadyBookmarkingPlugins.Add(DeliciousPluginName);
            
            Settings.Default.Save();
        }

        # region Events

        /// <summary>
        /// Closing is cancelled and the window is hidden, so the static instance and its loaded
        /// state survive for the next Show. Focus returns to the owner when there is one.
        /// </summary>
        private void PostBookmarkDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Logging.Info("BOOKMARKING: Saving settings");
            SaveSettings();
            e.Cancel = true;
            Logging.Info("BOOKMARKING: Hiding form");
            _hideOnCloseHelper.Hide(this);
            if(Owner != null)
                Owner.Focus();
        }

        /// <summary>
        /// Finds the IE favorites root among the graph root's connected artifacts by type name.
        /// When none is found, the combo and icon keep whatever they held before.
        /// </summary>
        private void LoadIEFavorites()
        {
            IEFavoritesRoot = _graph.GetConnected(_graph.Root).FirstOrDefault(x => x.Type.Name == "EVDEREN::P-Navigator::Favorites::InternetExplorer::Root");
            if (IEFavoritesRoot != null)
            {
                LoadFavorites(ComboIE, IEFavoritesPluginName, IEFavoritesRoot);
                imIE.Source = ImageStorage.GetSource("EVDEREN::P-Navigator::Favorites::InternetExplorer::Root");
            }
        }

        /// <summary>
        /// Also stores FirefoxRoot as a side effect, which LoadFFFavorites then uses. It returns
        /// true only when the Firefox plugin exists, its GetConnected on myBookmarks returns
        /// non-null, and the graph has a Firefox root.
        /// </summary>
        private bool IsFFFavoritesExists()
        {
            Plugin ffPlugin = GetBookmarkingPlugin(FirefoxFavoritesPluginName);
            if (ffPlugin == null)
                return false;
            Artifact[] ffRoots = (ffPlugin as ArtifactProviderNatural).GetConnected(myBookmarks);
            FirefoxRoot = _graph.GetConnected(_graph.Root).FirstOrDefault(x => x.Type.Name == "EVDEREN::P-Navigator::Favorites::Firefox::Root");
            if (ffRoots == null || FirefoxRoot == null)
                return false;
            return true;
        }

        /// <summary>
        /// With no Firefox bookmarks the section is collapsed to zero height and disabled. While
        /// Firefox is reported running, the combo is not refilled and the box is disabled with an
        /// explanatory label. Otherwise the folders load and the box is re-enabled.
        /// </summary>
        private void LoadFFFavorites()
        {
            if (!IsFFFavoritesExists())
            {
                cbFF.IsChecked = false;
                cbFF.IsEnabled = false;
                spFF.Height = 0;
                return;
            }

            if (!SystemInfo.IsFirefoxRunning())
            {
                LoadFavorites(ComboFF, FirefoxFavoritesPluginName, FirefoxRoot);
                cbFF.IsEnabled = true;
                tblFFName.Text = "Firefox Bookmarks";
            }
            else
            {
                cbFF.IsChecked = false;
                cbFF.IsEnabled = false;
                tblFFName.Text = "Firefox Bookmarks" + Environment.NewLine + "(Firefox is running. Please close the application to add pages to Firefox Bookmarks.)";
            }
            
            imFF.Source = ImageStorage.GetSource("EVDEREN::P-Navigator::Favorites::Firefox::Root");
        }

        /// <summary>
        /// Clears the combo, fills it with the folder tree under root, and selects the first entry
        /// if there is one, so a usable folder is chosen by default.
        /// </summary>
        private void LoadFavorites(ComboBox combo, string pluginName, Artifact root)
        {
            Plugin favsPlugin = GetBookmarkingPlugin(pluginName);
            combo.Items.Clear();
            BuildComboBoxContent(favsPlugin as ArtifactProviderNatural, combo.Items, root);
            if(combo.Items.Count != 0)
                combo.SelectedIndex = 0;
        }

        /// <summary>
        /// Being logged in is inferred from the plugin not offering a "Login" command on the root.
        /// It returns false when there is no root or the service is marked unavailable.
        /// </summary>
        private bool DeliciousIsLoggedIn()
        {
            if (IsServiceUnavailable())
                return false;
            Plugin plugin = GetBookmarkingPlugin(DeliciousPluginName);
            Command[] commands = plugin.GetAvailableCommands(DeliciousRoot);
            Command loginCommand = commands.FirstOrDefault(x => x.Text == "Login");
            return loginCommand == null;
        }

        /// <summary>
        /// Reads the page's Tags attribute and splits it on spaces. It keeps only tags that already
        /// exist as children of the del.icio.us root, appends them to the tags box and checks their
        /// blocks. For example, page tags "wpf c# misc" with root children "wpf" and "misc" append
        /// "wpf misc ".
        /// </summary>
        private void LoadConnectedTags()
        {
            if (tagsAttribute == null)
                return;
            if (_artifactToAdd == null)
                return;
            AttributeValue tagsFoundInPage = _artifactToAdd[tagsAttribute];
            
            if (tagsFoundInPage.Value != null)
            {
                List<string> parsedTags = ParseTags(tagsFoundInPage.Value.ToString());
                if (DeliciousRoot != null && DeliciousRoot.Children != null)
                {
                    IEnumerable<Artifact> artifacts = DeliciousRoot.Children.Where((x) => parsedTags.Contains(x.Name));
                    if (artifacts.Count() != 0)
                    {
                        foreach (var artifact in artifacts)
                        {
                            tbxTags.Text += artifact.Name + " ";
                        }

                    }
                    CheckTags(artifacts);
                }
            }
        }

        /// <summary>
        /// Matches blocks to tags by trimmed block text against the artifact name. Blocks that are
        /// already checked are left alone.
        /// </summary>
        private void CheckTags(IEnumerable<Artifact> arts)
        {
            foreach (var artifact in arts)
            {
                var block = (PTextBlock) wpTags.Children.FirstOrDefault(x => x is PTextBlock && (x as PTextBlock).Text.Trim() == artifact.Name);
                if(block != null && !block.IsChecked)
                    block.IsChecked = true;
            }
        }

        /// <summary>
        /// RemoveEmptyEntries stops runs of spaces from producing empty tags, for example "a  b "
        /// gives ["a", "b"].
        /// </summary>
        private static List<string> ParseTags (string tags)
        {
            var tagsArray = tags.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
            return new List<string>(tagsArray);
        }

        /// <summary>
        /// Clears both the typed tags and the tag blocks, then creates one clickable block per
        /// child of the del.icio.us root with hover and click handlers.
        /// </summary>
        private void LoadTags()
        {
            IArtifactEnumerable tags = DeliciousRoot.Children;
            tbxTags.Text = "";
            wpTags.Children.Clear();
            if(tags != null)
            {
                foreach (var tag in tags)
                {
                    var block = new PTextBlock(tag);
                    block.MouseDown += block_MouseDown;
                    block.MouseEnter += block_MouseEnter;
                    block.MouseLeave += block_MouseLeave;
                    wpTags.Children.Add(block);
                }
            }
        }

        /// <summary>
        /// True when there is no root or when the root's ServiceUnavailable attribute holds true. A
        /// registry without that attribute, or a null value, counts as available.
        /// </summary>
        private bool IsServiceUnavailable()
        {
            if (DeliciousRoot == null)
                return true;
            AttributeType isServiceUnavailable = DeliciousRoot.Graph.AttributeRegistry.ForName("ServiceUnavailable");
            if(isServiceUnavailable == null)
                return false;
            AttributeValue check = DeliciousRoot[isServiceUnavailable];
            if(check.Value != null && (bool)check.Value)
                return true;
            return false;
        }

        /// <summary>
        /// Disables the target. The login link stays visible only while the service is available,
        /// so the user can still log in from here.
        /// </summary>
        private void HideDelicious()
        {
            cbDelicious.IsChecked = false;
            cbDelicious.IsEnabled = false;
            if(IsServiceUnavailable())
                tblLogin.Visibility = Visibility.Hidden;
            else
                tblLogin.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Subscribes once to root updates so login and name changes made elsewhere refresh the
        /// dialog through ArtifactUpdated. When logged in it builds the tag blocks, enables the box and
        /// hides the login link; otherwise it disables the target.
        /// </summary>
        private void LoadDelicious()
        {
            if(_graph.Root.Children == null)
                return;
            Artifact subscribedRoot = DeliciousRoot;
            DeliciousRoot = _graph.Root.Children.FirstOrDefault(x => x.Type.Name == "EVDEREN::P-Navigator::Delicious::Root");
            if(DeliciousRoot != null)
            {
                if (!DeliciousRoot.Equals(subscribedRoot))
                    _graph.Notifier.Subscribe(DeliciousRoot, ArtifactUpdated);
                imDelicious.Source = ImageStorage.GetSource("EVDEREN::P-Navigator::Delicious::Root");
                if (DeliciousIsLoggedIn())
                {
                    LoadTags();
                    cbDelicious.IsEnabled = true;
                    tblLoggedUser.Text = "";
                    tblLogin.Visibility = Visibility.Hidden;
                }
                else
                    HideDelicious();

                tblDelicious.Text = DeliciousRoot.Name;
            }
        }

        private void DeliciousRootNameObserver(Artifact artifact)
        {
            tblDelicious.Text = artifact.Name;
        }

        /// <summary>
        /// Builds a PFolder tree rooted at the given artifact and lets the root add itself to the
        /// combo's items.
        /// </summary>
        private void BuildComboBoxContent(ArtifactProviderNatural provider, ItemCollection comboBoxItems, Artifact parent)
        {
            PFolder folder = BuildPFolderTree(provider, parent);
            folder.AddSelfToCollection(comboBoxItems);
        }

        /// <summary>
        /// The root folder gets depth 0 and the recursive overload adds its subfolders.
        /// </summary>
        private PFolder BuildPFolderTree(ArtifactProviderNatural provider, Artifact parent)
        {
            var parentFolder = new PFolder(parent, 0);
            BuildPFolderTree(provider, parentFolder);
            return parentFolder;
        }
        /// <summary>
        /// Depth-first: each subfolder gets depth one more than its parent and has its Parent set
        /// to the parent's artifact. For example, root, then "Work", then "Docs" get depths 0, 1
        /// and 2.
        /// </summary>
        private void BuildPFolderTree(ArtifactProviderNatural provider, PFolder parentTarget)
        {
            foreach (var artifact in GetFolderArtifacts(provider, parentTarget.FolderArtifact))
            {
                artifact.Parent = parentTarget.FolderArtifact;
                var pFolder = new PFolder(artifact, parentTarget.Depth + 1);
                BuildPFolderTree(provider, pFolder);
                parentTarget.PFolderChildren.Add(pFolder);
            }
        }

        /// <summary>
        /// Only IE and Firefox folder types are kept, so bookmarked pages never show up as targets.
        /// A null result from the provider becomes an empty sequence.
        /// </summary>
        private IEnumerable<Artifact> GetFolderArtifacts(ArtifactProviderNatural provider, Artifact parent)
        {
            Artifact[] children = provider.GetConnected(parent);
            if (children == null)
                return new Artifact[0];
            return children.Where(
                x => x.Type.Name == "EVDEREN::P-Navigator::Favorites::InternetExplorer::Folder" || x.Type.Name == "EVDEREN::P-Navigator::Favorites::Firefox::Folder");

        }

        /// <summary>
        /// Every combo item is expected to be a PFolder. Clones are handed to the folder dialog
        /// instead of the combo's own items.
        /// </summary>
        IEnumerable<PFolder> CopyFolders(ComboBox combo)
        {
            List<PFolder> folders = new List<PFolder>();
            foreach (var item in combo.Items)
            {
                var pFolder = item as PFolder;
                folders.Add(pFolder.Clone());
            }
            return folders;
        }

        /// <summary>
        /// Opens the folder dialog modally with the combo's current folder preselected. On OK it
        /// creates a folder artifact of the given type under the chosen parent. The returned
        /// PFolder holds only the name, the combined path and depth + 1, enough for GetItem to find
        /// the reloaded entry by path. Cancelling, or closing the dialog with its close button,
        /// returns null.
        /// </summary>
        private PFolder CreateDirectory(ArtifactCreator creator, ComboBox combo, string typeName)
        {
            var nameChoose = new CreateDirectoryDialog(CopyFolders(combo)) { SelectedFolder = combo.SelectedItem as PFolder };
            nameChoose.ShowDialog();
            if (nameChoose.DialogResult == true)
            {
                Artifact parent = nameChoose.SelectedFolder.FolderArtifact;
                creator.Create(nameChoose.FolderName, ArtifactType.ForName(typeName), null, parent, null, null);

                return new PFolder(nameChoose.FolderName, Path.Combine(nameChoose.SelectedFolder.Path, nameChoose.FolderName), nameChoose.SelectedFolder.Depth + 1);
            }
            return null;
        }

        /// <summary>
        /// Creates a page artifact under the chosen folder with the URL and a Description
        /// attribute.
        /// </summary>
        private void AddBookmark(ArtifactCreator creator, Artifact parent, string name, string url, string description)
        {
            Logging.Info("BOOKMARKING: Plugin: " + (creator as Plugin).PluginName);
            Logging.Info("BOOKMARKING: Start adding bookmark." + Environment.NewLine + name + Environment.NewLine + url);
            var attributes = new Dictionary<string, object>();
            attributes.Add("Description", description);
            creator.Create(name, ArtifactType.ForName("EVDEREN::P-Navigator::Page"), url, parent, null, attributes);
            Logging.Info("BOOKMARKING: End adding bookmark." + Environment.NewLine + name + Environment.NewLine + url);
        }

        /// <summary>
        /// No parent is passed, and tags and notes travel as attributes. Any failure is logged and
        /// shown as a warning, so OK still closes the dialog.
        /// </summary>
        private void AddDeliciousBookmark(ArtifactCreator creator, string name, string url, string tags, string notes)
        {
            Dictionary<string, object> attributes = new Dictionary<string, object>();
            attributes["Tags"] = tags;
            attributes["Description"] = notes;
            try
            {
                creator.Create(name, ArtifactType.ForName("EVDEREN::P-Navigator::Page"), url, null, null, attributes);
            }
            catch (Exception e)
            {
                Logging.Warning(e);
                MessageBox.Show("Unable to add bookmark to del.icio.us." + Environment.NewLine + "Try again later.",
                                "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Runs the plugin's Login command when one is offered, then reloads the del.icio.us state.
        /// A hidden login link afterwards means the login succeeded, so the target is checked.
        /// </summary>
        private void LoginDelicious()
        {
            Plugin pluginPostman = GetBookmarkingPlugin(DeliciousPluginName);
            var commands = pluginPostman.GetAvailableCommands(DeliciousRoot);
            var logCommand = commands.FirstOrDefault((x => x.Text == "Login"));
            if(logCommand != null)
                logCommand.ExecuteOn(DeliciousRoot);
            LoadDelicious();
            if (tblLogin.Visibility == Visibility.Hidden)
                cbDelicious.IsChecked = true;
        }

        /// <summary>
        /// Validation runs first and keeps the dialog open on failure. Each folder target is
        /// written only when its box is checked and a folder is selected. Close then goes through
        /// the Closing handler, which saves the choices and hides.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (IsConditionFails())
                return;
            if (cbIE.IsChecked == true && ComboIE.SelectedItem != null)
                AddBookmark(GetBookmarkingPlugin(IEFavoritesPluginName) as ArtifactCreator, (ComboIE.SelectedItem as PFolder).FolderArtifact, tbxTitle.Text, tblURL.Text, tbxDescription.Text);
            if (cbFF.IsChecked == true && ComboFF.SelectedItem != null)
                AddBookmark(GetBookmarkingPlugin(FirefoxFavoritesPluginName) as ArtifactCreator, (ComboFF.SelectedItem as PFolder).FolderArtifact, tbxTitle.Text, tblURL.Text, tbxDescription.Text);
            if(cbDelicious.IsChecked == true)
                AddDeliciousBookmark(GetBookmarkingPlugin(DeliciousPluginName) as ArtifactCreator, tbxTitle.Text, tblURL.Text, tbxTags.Text, tbxDescription.Text);
            Close();
        }

        private bool IsConditionFails()
        {
            if (Condition_DeliciosEmptyTags())
            {
                MessageBox.Show("Please select at least one tag", "del.icio.us Warning", MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Whitespace-only tags count as empty. The check applies only when del.icio.us is a chosen
        /// target.
        /// </summary>
        private bool Condition_DeliciosEmptyTags()
        {
            return cbDelicious.IsChecked == true && string.IsNullOrEmpty(tbxTags.Text.Trim());
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// After a folder is created the combo is rebuilt from the plugin and the new folder is
        /// selected by matching its path. Nothing changes when the folder dialog is cancelled.
        /// </summary>
        private void btnIE_Click(object sender, RoutedEventArgs e)
        {
            ArtifactCreator creator = GetBookmarkingPlugin(IEFavoritesPluginName) as ArtifactCreator;
            PFolder newPFolder = CreateDirectory(creator, ComboIE, "EVDEREN::P-Navigator::Favorites::InternetExplorer::Folder");
            if(newPFolder != null)
            {
                ComboIE.Items.Clear();
                LoadIEFavorites();
                var item = GetItem(ComboIE.Items.SourceCollection, newPFolder);
                ComboIE.SelectedItem = item;
            }
        }

        /// <summary>
        /// Returns the first PFolder whose Path equals the given folder's path, or null when none
        /// matches.
        /// </summary>
        private object GetItem(IEnumerable collection, PFolder folder)
        {
            return collection.FirstOrDefault((x)=>x is PFolder && (x as PFolder).Path == folder.Path);
        }

        private void btnFF_Click(object sender, RoutedEventArgs e)
        {
            ArtifactCreator creator = GetBookmarkingPlugin(FirefoxFavoritesPluginName) as ArtifactCreator;
            PFolder newPFolder = CreateDirectory(creator, ComboFF, "EVDEREN::P-Navigator::Favorites::Firefox::Folder");
            if (newPFolder != null)
            {
                ComboFF.Items.Clear();
                LoadFFFavorites();
                ComboFF.SelectedItem = GetItem(ComboFF.Items.SourceCollection, newPFolder);
            }
        }

        /// <summary>
        /// The null check is needed because the XAML sets IsChecked to true on cbIE before gridIE
        /// exists, which raises Checked during InitializeComponent. An unchecked target shrinks its
        /// folder row to height 1 and a checked one restores 40.
        /// </summary>
        private void cbIE_Checked(object sender, RoutedEventArgs e)
        {
            if (gridIE != null)
                gridIE.Height = 40;
        }

        private void cbIE_Unchecked(object sender, RoutedEventArgs e)
        {
            if (gridIE != null)
                gridIE.Height = 1;
        }

        private void cbFF_Unchecked(object sender, RoutedEventArgs e)
        {
            if(gridFF != null)
                gridFF.Height = 1;
        }

        private void cbFF_Checked(object sender, RoutedEventArgs e)
        {
            if (gridFF != null)
                gridFF.Height = 40;
        }

        private void cbDelicious_Unchecked(object sender, RoutedEventArgs e)
        {
            if (cbDelicious != null)
                gridDel.Height = 1;
        }

        private void cbDelicious_Checked(object sender, RoutedEventArgs e)
        {
            // NaN restores automatic height so the tag area grows with its blocks.
            if (cbDelicious != null)
                gridDel.Height = Double.NaN;
        }

        /// <summary>
        /// Hover marking applies only to unchecked blocks, so a checked block is left as it is when
        /// the pointer passes over it.
        /// </summary>
        private void block_MouseLeave(object sender, MouseEventArgs e)
        {
            var block = sender as PTextBlock;
            if (block != null && !block.IsChecked)
                block.Unmark();
        }

        private void block_MouseEnter(object sender, MouseEventArgs e)
        {
            var block = sender as PTextBlock;
            if (block != null && !block.IsChecked)
                block.Mark();
        }

        /// <summary>
        /// Checking appends the tag after a separating space unless the text already contains it,
        /// for example "wpf" becomes "wpf misc". Unchecking removes every occurrence of the tag's
        /// text from the box.
        /// </summary>
        private void block_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var block = sender as PTextBlock;
            if (block != null)
            {
                if (!block.IsChecked)
                {
                    if(!tbxTags.Text.EndsWith(" "))
                        tbxTags.Text += ' ';
                    if (!tbxTags.Text.Contains(block.Text))
                        tbxTags.Text += block.Text;
                    block.IsChecked = true;
                }
                else
                {
                    tbxTags.Text = tbxTags.Text.Replace(block.Text, "");
                    block.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Calls AddOffset on the selected folder and clears the selection before the list opens.
        /// </summary>
        private void Combo_DropDownOpened(object sender, EventArgs e)
        {
            if(sender != null)
            {
                var combo = sender as ComboBox;
                if (combo.SelectedItem == null)
                    return;
                var folder = combo.SelectedItem as PFolder;
                
                folder.AddOffset();
                combo.SelectedItem = null;

            }
            
        }

        /// <summary>
        /// A newly selected folder has RemoveOffset called on it. A selection change with nothing
        /// added resets the combo to its first entry, so it never stays empty.
        /// </summary>
        void Combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count != 0 && e.AddedItems[0] != null)
            {
                var added = e.AddedItems[0] as PFolder;
                added.RemoveOffset();
            }
            else
            {
                var comboBox = sender as ComboBox;
                comboBox.SelectedIndex = 0;
            }
        }

        private void tblLogin_MouseDown(object sender, MouseButtonEventArgs e)
        {
            LoginDelicious();
        }

        #endregion

        private void tbxDescription_TextChanged(object sender, TextChangedEventArgs e)
        {
            NotesCharsLeft = tbxDescription.Text.Length;
        }

        private void PostBookmarkDialog_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
                LoadSettings();
        }

        /// <summary>
        /// Queues the real handler on the dialog's dispatcher so control updates run on the thread
        /// that owns the window.
        /// </summary>
        private void ArtifactUpdated(object sender, ElementUpdateArgs args)
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (ArtifactUpdatedDelegate) ArtifactUpdatedReal, sender, args);
        }

        /// <summary>
        /// Refreshes the service name and disables the target after a logout. Tag blocks are built
        /// only when the panel is empty, so blocks that already exist keep their checked state.
        /// </summary>
        private void ArtifactUpdatedReal(object sender, ElementUpdateArgs args)
        {
                       
            tblDelicious.Text = DeliciousRoot.Name;
            if (!DeliciousIsLoggedIn())
            {
                HideDelicious();
                return;
            }

            if(wpTags.Children.Count == 0)
                LoadTags();
        }

        /// <summary>
        /// Clicking a target's label toggles its box. A null IsChecked counts as unchecked.
        /// </summary>
        private void tblDelicious_MouseDown(object sender, MouseButtonEventArgs e)
        {
            cbDelicious.IsChecked = !(cbDelicious.IsChecked == true);
        }

        private void tblFFName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            cbFF.IsChecked = !(cbFF.IsChecked == true);
        }

        private void tblIE_MouseDown(object sender, MouseButtonEventArgs e)
        {
            cbIE.IsChecked = !(cbIE.IsChecked == true);
        }

        /// <summary>
        /// The one dialog instance reused by every Show call, and the helper that hides and reshows
        /// it.
        /// </summary>
        private static PostBookmarkDialog s_postDialog = null;
        private static HideOnCloseHelper _hideOnCloseHelper = new HideOnCloseHelper();

        /// <summary>
        /// Typed delegate so Dispatcher.BeginInvoke can call ArtifactUpdatedReal with its two
        /// arguments.
        /// </summary>
        private delegate void ArtifactUpdatedDelegate(object sender, ElementUpdateArgs param);
    }
}
