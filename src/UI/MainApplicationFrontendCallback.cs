/*
 * Central controller for the window: it builds the page graph and plugins on a background thread,
 * then joins the UI thread to create the navigator and tab panels. Startup is a handshake:
 * InitNonGUI loads core objects, plugins, roots and properties, then posts TryInitGUI, and
 * whichever of TryInitGUI and LoadNavigatorPanel runs second builds the navigator. Graph
 * notifications arrive through ArtifactUpdated and are sent on to the navigator's dispatcher.
 * Selection flows through the ActiveTreeArtifact setter, which queues a prefetch and refreshes the
 * selected tab. Context-menu commands are rebuilt per artifact from plugins plus local commands,
 * keyed by their text. Searches and new pages are added under the searches and pages roots, and
 * settings are saved after interactive searches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using Evderen.PExplorer.Collections;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.Core.Impl;
using Evderen.PExplorer.Core.Plugins;
using Evderen.PExplorer.Core.Util;
using Evderen.PExplorer.DocumentManager;
using Evderen.PExplorer.FrontendPlugin;
using Evderen.PExplorer.FrontendPlugin.CommonViews;
using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.UI.Commands;
using Evderen.PExplorer.UI.Util;

using Evderen.PExplorer.UI.Commands.EmailSendCommands;
using Evderen.PExplorer.UI.Properties;

namespace Evderen.PExplorer.UI
{
	/// <summary>
	/// The callback can be seen as the top level controller.
	/// The callback does not have direct visibility to the main window, 
	/// in order to facilitate different GUI designs.
	/// </summary>
	internal partial class MainApplicationFrontendCallback : FrontendCallback, INewArtifactsCreator, IDisposable
	{
		public IMainWindow MainWindow
		{
			get { return mainWindow; }
		}
		#region CORE
		/// <summary>
		/// Holds a reference to the pluginmanager.
		/// </summary>
		private PluginManager pluginManager;
		/// <summary>
		/// Holds a reference to the project graph.
		/// </summary>
		private ProjectGraph projectGraph;

		/// <summary>
		/// Creates the core components.
		/// </summary>
		private void CreateCoreObjects()
		{
			// Must run before any other startup step, because every later step uses pluginManager
			// or projectGraph.
			pluginManager = new PluginManager();
			projectGraph = new ProjectGraph(@"c:\My p-navigations.ixp");
			// The graph's Provider is cast to both facade types; either field stays null if the
			// provider is not that type, and InitCacheFacade then throws.
			cacheFacade = projectGraph.Provider as CacheFacade;
			fetcherFacade = projectGraph.Provider as FetcherFacade;
			// Every graph notification is routed to ArtifactUpdated, which may be called from
			// non-UI threads.
			projectGraph.Notifier.Subscribe(ElementNotifier.All, ArtifactUpdated);
		}
		#endregion
		#region INIT
		/// <summary>
		/// Holds a reference to the main window.
		/// </summary>
		private IMainWindow mainWindow;
		/// <summary>
		/// Created in LoadBookmarks, which runs only after settings load; GetBookmarkingPlugins
		/// tests plugins against it.
		/// </summary>
		private Artifact myBookmarks;
		private CacheFacade cacheFacade;
		private FetcherFacade fetcherFacade;
		private PropertyManager propertyManager;
		private FrontendPlugin.FrontendInterfaces.FrontendPlugin navigatorPlugin;
		/// <summary>
		/// All frontend plugins, the navigator plugin included; each new tab builds its views from
		/// this collection.
		/// </summary>
		private ICollection<FrontendPlugin.FrontendInterfaces.FrontendPlugin> detailsPlugins;
		private ArtifactView navigatorView;

		/// <summary>
		/// Creates a new instance of the callback.
		/// Initializes the core objects.
		/// </summary>
		/// <param name="mainWindow"></param>
		public MainApplicationFrontendCallback(IMainWindow mainWindow)
		{
			// The background loader starts inside the constructor, so the window must already
			// exist; InitGUIWrapper later posts to its Dispatcher. The tab control comes first,
			// because the loader's SettingsManager copies it.
			this.mainWindow = mainWindow;
			tabDetails = new TabControl();
			InitNonGUIWrapper();
		}

		/// <summary>
		/// Stores the element set that NewTab passes to each tab and whose disabledViews filter
		/// every tab's views.
		/// </summary>
		internal void Initialize(DynamicUIElements dui)
		{
			DynamicUIElements = dui;
		}

		private void InitNonGUIWrapper()
		{
			// Lowest priority keeps the plugin scan and graph loading from competing with the UI
			// thread while the window appears.
			Thread loader = new Thread(InitNonGUI);
			loader.Name = "InitNonGUI";
			loader.Priority = ThreadPriority.Lowest;
			loader.Start();
		}

		/// <summary>
		/// These two flags form a handshake between the loader's posted TryInitGUI and the window's
		/// LoadNavigatorPanel: the first caller only sets its flag, and the second sees the other's
		/// flag and runs InitGUI. When both run on the dispatcher thread, InitGUI runs exactly
		/// once, after plugins are loaded and after the window asked for it.
		/// </summary>
		private volatile bool InitializedCalled;
		private volatile bool PluginsLoaded;

		private void TryInitGUI()
		{
			// True means the window already called LoadNavigatorPanel before plugins finished, so
			// this side finishes the job.
			if (InitializedCalled)
			{
				Logging.Info("[MainApplicationFrontendCallback] - Loading order: TryInitGUI wins");
				InitGUI();
			}
			else
			{
				PluginsLoaded = true;
			}
		}

		/// <summary>
		/// Initializes the GUI, thread-safe.
		/// </summary>
		private void InitGUI()
		{
			//navigator panel
			LoadNavigatorPanelReal();
		}
		/// <summary>
		/// A plain cast that yields null for any other IMainWindow; the panel-loaded callbacks
		/// exist only on the concrete window.
		/// </summary>
		private MainWindow TypedMainWindow
		{
			get { return this.mainWindow as MainWindow; }
		}

		internal void LoadNavigatorPanel()
		{
			// True means the loader already finished, so the window's request builds the navigator
			// at once.
			if (PluginsLoaded)
			{
				Logging.Info("[MainApplicationFrontendCallback] - Loading order: LoadNavigatorPanel wins");
				InitGUI();
			}
			else
			{
				InitializedCalled = true;
			}
		}
		internal void LoadNavigatorPanelReal()
		{
			// Needs navigatorPlugin from InitFrontendPlugins and the graph root, so it cannot run
			// before InitNonGUI completes.
			CreateNavigatorView();
			InitContextMenu();

			InitDelegate d = new InitDelegate(TypedMainWindow.NavigatorPanelLoaded);
			// Queued rather than called directly, so the window's handler runs after the current
			// dispatcher work item returns.
			mainWindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal, d);
		}

		internal void LoadDetailsPanel()
		{
			// Only hooks tab selection; settings loading then runs asynchronously, and its
			// completion triggers LoadBookmarks.
			CreateFirstTab();
			LoadSettings();
		}

		internal void ContinueLoadDetailsPanel()
		{
			// Refreshes the selected tab for the current artifact before the window is told the
			// details panel is ready.
			UpdateTabItem();
			InitDelegate d = new InitDelegate(TypedMainWindow.DetailsPanelLoaded);
			mainWindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal, d);
		}

		/// <summary>
		/// Runs on the loader thread; the order matters because each step reads what the one before
		/// produced: backends need loaded plugins, the cache facade needs the graph's provider,
		/// frontend plugins need the graph and roots, and the final post to the UI thread must come
		/// last.
		/// </summary>
		private void InitNonGUI()
		{
			CreateCoreObjects();
			LoadPlugins();
			Logging.Info("[Startup] - Plugins loaded");

			GetBackends();
			Logging.Info("[Startup] - Backend plugins initialized");

			InitCacheFacade();
			Logging.Info("[Startup] - CacheFacade initialized");

			InitTreeRoots();
			Logging.Info("[Startup] - Tree roots loaded");

			InitFrontendPlugins();
			Logging.Info("[Startup] - Frontend plugins initialized");

			LoadProperties();
			Logging.Info("[Startup] - Plugin properties loaded");

			InitSystemInfoProviders();
			Logging.Info("[Startup] - System info providers initialized");

			InitGUIWrapper();
		}

		private void InitSystemInfoProviders()
		{
			// Publishes every ISystemInfoProvider plugin through a static field, so it is shared
			// by the whole process.
			SystemInfo.providers = pluginManager.GetTypedPlugins<ISystemInfoProvider>();
		}

		private void InitGUIWrapper()
		{
			// Hops from the loader thread to the UI thread, where the handshake with
			// LoadNavigatorPanel is decided.
			mainWindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new InitDelegate(TryInitGUI));
		}

		/// <summary>
		/// Needs to be called to make the callback operational.
		/// </summary>
		private void InitCacheFacade()
		{
			// Both facades come from the cast in CreateCoreObjects; a provider of another type
			// fails startup here.
			if (fetcherFacade == null)
			{
				throw new InvalidOperationException("FetcherFacade not initialized");
			}
			if (cacheFacade == null)
			{
				throw new InvalidOperationException("CacheFacade not initialized");
			}
			// The prefetch setting is applied before retrieval starts, so the first fetches
			// already follow it.
			fetcherFacade.EnablePrefetch = Settings.Default.EnablePrefetch;
			fetcherFacade.StartRetrieval();
		}

		void IDisposable.Dispose()
		{
			// Retrieval is stopped before the graph and plugins are disposed, so the fetcher no
			// longer works on them after disposal.
			if (fetcherFacade != null)
			{
				fetcherFacade.StopRetrieval();
			}
			projectGraph.Dispose();
			pluginManager.Dispose();
		}
		/// <summary>
		/// Scans the directory of the executing assembly for plugins.
		/// </summary>
		private void LoadPlugins()
		{
			// Plugins are expected beside the executable; the NonPluginDlls setting is handed to
			// the scan along with the directory.
			string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			string nonPluginDlls = Settings.Default.NonPluginDlls;
			pluginManager.ScanDirectory(directory, nonPluginDlls);
		}

		private void GetBackends()
		{
			foreach (Plugin plugin in pluginManager.GetPlugins())
			{
				// Frontend plugins are kept out of the graph; they are wired up in
				// InitFrontendPlugins instead.
				if (plugin is FrontendPlugin.FrontendInterfaces.FrontendPlugin)
				{
					continue;
				}
				projectGraph.AddPlugin(plugin);
			}
		}

		/// <summary>
		/// Initializes the navigator view.
		/// </summary>
		private void CreateNavigatorView()
		{
			// Uses the navigator plugin chosen by name; NavigatorControl is what the window hosts
			// as the navigator panel.
			navigatorView = navigatorPlugin.CreateView(projectGraph.Root, projectGraph);
			NavigatorControl = navigatorView.ViewControl;
		}

		/// <summary>
		/// Loads the tree roots.
		/// </summary>
		private void InitTreeRoots()
		{
			// Each root is registered as a tree artifact and added to the graph with no parent, so
			// it sits at top level.
			searchesRoot = TreeArtifactRegistry.CreateRoot(new Artifact("EVDEREN::P-Navigator::Searches", "Searches", "pex://Searches"));
			projectGraph.AddNode(searchesRoot.MyArtifact, null);

			pagesRoot = TreeArtifactRegistry.CreateRoot(new Artifact("EVDEREN::P-Navigator::PagesRoot", "Pages", "pex://Pages"));
			projectGraph.AddNode(pagesRoot.MyArtifact, null);

			// Bookmarks wait for settings because LoadBookmarks reads ActiveBookmarkingPlugins;
			// this also comes after both roots are assigned, which the lazy SettingsManager
			// copies.
			SettingsManager.SettingsLoaded += SettingsManager_SettingsLoaded;

			// A connectivity refresh of the root makes the two new roots visible as its children.
			projectGraph.Refresh(projectGraph.Root, ElementUpdateKind.Connectivity, 0, true);
		}

		private void SettingsManager_SettingsLoaded()
		{
			LoadBookmarks();
		}

		private void CreateFirstTab()
		{
			// Only the handler is attached; tabs themselves are added later through NewTab.
			tabDetails.SelectionChanged += tabDetails_SelectionChanged;
		}

		private void InitFrontendPlugins()
		{
			// Looked up by plugin name; the navigator plugin is also part of detailsPlugins below,
			// so it receives Callback twice.
			navigatorPlugin = pluginManager.GetTypedPlugin<FrontendPlugin.FrontendInterfaces.FrontendPlugin>("EVDEREN TreeView Frontend");
			navigatorPlugin.Callback = this;
			detailsPlugins = pluginManager.GetTypedPlugins<FrontendPlugin.FrontendInterfaces.FrontendPlugin>();
			foreach (FrontendPlugin.FrontendInterfaces.FrontendPlugin instance in detailsPlugins)
			{
				instance.Callback = this;
			}
		}

		private void LoadProperties()
		{
			propertyManager = new PropertyManager();
			propertyManager.LoadProperties(pluginManager.GetPlugins());
		}

		/// <summary>
		/// Keeps plugins that apply to the bookmarks artifact and can list connected artifacts,
		/// whether paged or not; myBookmarks must already be set.
		/// </summary>
		public IEnumerable<Plugin> GetBookmarkingPlugins()
		{
			return pluginManager.GetPlugins().Where
				(
					x => x.AppliesTo(myBookmarks) && (x is ArtifactProviderNatural || x is ArtifactProviderNaturalPaged)
				);
		}

		private void LoadBookmarks()
		{
			// A fresh bookmarks artifact is made each time settings load; it is attached to the
			// graph so plugins can resolve it.
			myBookmarks = new Artifact("EVDEREN::P-Navigarot::MyBookmarks", "My Bookmarks", "pex://MyBookmarks");
			myBookmarks.Graph = projectGraph;

			IEnumerable<Plugin> bookmarkingPlugins = GetBookmarkingPlugins();
			foreach (Plugin plugin in bookmarkingPlugins)
			{
				// Only plugins named in the ActiveBookmarkingPlugins setting contribute a
				// top-level bookmarks node.
				if (Settings.Default.ActiveBookmarkingPlugins.Contains(plugin.PluginName))
				{
					Artifact[] connectedFirstLevelDummy = null;
					ArtifactProviderNatural apn = plugin as ArtifactProviderNatural;
					if (apn != null)
					{
						connectedFirstLevelDummy = apn.GetConnected(myBookmarks);
					}
					ArtifactProviderNaturalPaged apnp = plugin as ArtifactProviderNaturalPaged;
					if (apnp != null)
					{
						// Paged providers are asked for page 1 here.
						connectedFirstLevelDummy = apnp.GetConnected(myBookmarks, 1);
					}
					if (connectedFirstLevelDummy != null && connectedFirstLevelDummy.Length > 0)
					{
						// Only the first connected artifact is used; it is the plugin's top-level
						// folder and is added as a graph root node.
						Artifact firstLevelDummy = connectedFirstLevelDummy.FirstOrDefault();
						projectGraph.AddNode(firstLevelDummy, null);
					}
				}
			}
			// The root is refreshed once after all folders are added, and the slower recursive
			// refresh then runs off the UI thread.
			projectGraph.Refresh(projectGraph.Root, ElementUpdateKind.Connectivity, 0, true);
			RefreshBookmarks();
		}

		private void RefreshBookmarks()
		{
			InitDelegate d = RefreshBookmarksReal;
			// Runs RefreshBookmarksReal on a thread-pool thread, so a slow bookmark backend does
			// not block the caller.
			System.Threading.Tasks.Task.Run(new Action(d));
		}
		/// <summary>
		/// Unlike LoadBookmarks, this walks every bookmarking plugin, not only the active ones.
		/// </summary>
		private void RefreshBookmarksReal()
		{
			IEnumerable<Plugin> bookmarkingPlugins = GetBookmarkingPlugins();
			foreach (Plugin plugin in bookmarkingPlugins)
			{
				Artifact[] connectedFirstLevelDummy = null;
				if (plugin is ArtifactProviderNatural)
				{
					connectedFirstLevelDummy = (plugin as ArtifactProviderNatural).GetConnected(myBookmarks);
				}
				if (plugin is ArtifactProviderNaturalPaged)
				{
					// Paged providers are asked for page 0 here.
					connectedFirstLevelDummy = (plugin as ArtifactProviderNaturalPaged).GetConnected(myBookmarks, 0);
				}
				if (connectedFirstLevelDummy != null && connectedFirstLevelDummy.Length > 0)
				{
					Artifact firstLevelDummy = connectedFirstLevelDummy.FirstOrDefault();
					// These two named folders are refreshed folder by folder through
					// RefreshSubfolders; any other folder gets one recursive graph refresh.
					bool permanentFolders = firstLevelDummy.Name == "Firefox Bookmarks" || firstLevelDummy.Name == "Internet Explorer Favorites";
					if (!permanentFolders)
					{
						projectGraph.Refresh(firstLevelDummy, ElementUpdateKind.Recursive, 0);
					}
					else
					{
						RefreshSubfolders(firstLevelDummy);
					}
				}
			}
		}

		/// <summary>
		/// Walks a browser bookmark tree depth first: refresh the folder, announce its
		/// connectivity, then recurse into children of the two folder types. A backend error is
		/// logged and ends only the current branch, because the recursion happens inside this try.
		/// </summary>
		private void RefreshSubfolders(Artifact art)
		{
			try
			{
				projectGraph.Refresh(art, ElementUpdateKind.Recursive, 0, true);
				IArtifactEnumerable connected = projectGraph.GetConnected(art);
				if (connected == null)
				{
					return;
				}
				// Sends an explicit notification so views redraw the folder's children even when
				// the refresh alone does not notify.
				projectGraph.Notifier.Notify(new ElementUpdateArgs(art, ElementUpdateKind.Connectivity, ElementUpdateWay.Notify, null));
				foreach (Artifact artifact in connected)
				{
					if (artifact == null)
					{
						continue;
					}
					// Only folder artifacts are descended into; bookmark leaves need no further
					// refresh.
					if (artifact.Type.Name == "EVDEREN::P-Navigator::Favorites::InternetExplorer::Folder" || artifact.Type.Name == "EVDEREN::P-Navigator::Favorites::Firefox::Folder")
					{
						RefreshSubfolders(artifact);
					}
				}
			}
			catch (BackendException exception)
			{
				Logging.Warning(exception, "Can't update bookmarks");
			}
		}

		#endregion
		#region IMPLEMENTATION

		#region FrontendCallback members

		/// <summary>
		/// Set once in CreateNavigatorView from the navigator view's control.
		/// </summary>
		public FrameworkElement NavigatorControl { get; private set; }
		public Control DetailsControl
		{
			get { return tabDetails; }
		}

		public PluginManager PluginManager
		{
			get { return pluginManager; }
		}

		/// <summary>
		/// Null whenever no tree artifact is selected.
		/// </summary>
		public Artifact ActiveArtifact
		{
			get
			{
				if (ActiveTreeArtifact == null)
				{
					return null;
				}
				return ActiveTreeArtifact.MyArtifact;
			}
		}
		public TreeArtifact ActiveTreeArtifact
		{
			get
			{
				return activeTreeArtifact;
			}
			set
			{
				// Assigning an equal artifact does nothing, so reselecting the current node sends
				// no second prefetch or tab refresh.
				if (activeTreeArtifact == null || !activeTreeArtifact.Equals(value))
				{
					activeTreeArtifact = value;
					SetPrefetchForSelected();
					UpdateActiveArtifact(activeTreeArtifact);
				}
			}
		}

		/// <summary>
		/// The root type is skipped; a newly selected artifact has its neighborhood queued, then
		/// DiscardLowPriority is called on the fetcher right after.
		/// </summary>
		private void SetPrefetchForSelected()
		{
			if (ActiveArtifact == null)
			{
				return;
			}
			if (ActiveArtifact.Type.Name == "root")
			{
				return;
			}
			cacheFacade.Enqueue(ActiveArtifact, ElementUpdateKind.Neighborhood, 0, true);
			fetcherFacade.DiscardLowPriority();
		}

		private void ArtifactUpdated(object sender, ElementUpdateArgs param)
		{
			// BeginInvoke needs a concrete delegate type, so the handler is wrapped in
			// ArtifactUpdatedDelegate.
			ArtifactUpdatedDelegate artifactUpdatedReal = ArtifactUpdatedReal;
			if (navigatorView != null && navigatorView.ViewControl != null)
			{
				// The sender goes as the first argument and param in the array, matching
				// ArtifactUpdatedDelegate's two parameters in that order.
				navigatorView.ViewControl.Dispatcher.BeginInvoke(DispatcherPriority.Normal, artifactUpdatedReal, sender, new object[] { param });
			}
			else
			{
				// Updates that arrive before the navigator view exists are logged and dropped, not
				// queued.
				Logging.Info("Artifact update lost in GUI: " + param.Element);
			}
		}
		private delegate void ArtifactUpdatedDelegate(object sender, ElementUpdateArgs param);

		private void UpdateActiveArtifact(TreeArtifact art)
		{
			Logging.Debug("Callback.ArtifactChanged: " + art.Name);

			// The window title, the navigator's selection and the selected tab's views all follow
			// the newly active artifact.
			mainWindow.ArtifactTitle = art.Name;
			navigatorView.TreeArtifact = art;
			UpdateTabItem();
		}

		public void Update(Artifact item, ElementUpdateArgs args)
		{
			Logging.Debug("Callback.Update: " + item.Name);

			// Both the navigator and the selected tab are updated, then every tab showing this
			// artifact refreshes its header.
			navigatorView.Update(item, args);
			SelectedTabItem.Update(item, args);
			foreach (DetailsViewTabItem dvti in tabDetails.Items)
			{
				if (dvti.ActiveTreeArtifact.MyArtifact.Equals(item))
				{
					dvti.UpdateHeader(item);
				}
			}
		}
		#endregion

		#region TreeArtifactRegistryHandling
		public ITreeArtifactRegistry TreeArtifactRegistry
		{
			get
			{
				// Created on first use, so calls before InitTreeRoots still get the same registry.
				if (treeArtifactRegistry == null)
				{
					treeArtifactRegistry = new TreeArtifactRegistry();
				}
				return treeArtifactRegistry;
			}
		}
		#endregion
		private TreeArtifact searchesRoot;
		private TreeArtifact pagesRoot;
		private readonly TabControl tabDetails;
		private TreeArtifact activeTreeArtifact;
		private ITreeArtifactRegistry treeArtifactRegistry;
		private AddSearchFolderCommand addSearchCommand;
		/// <summary>
		/// Dictionary describing the startup parameters in terms of (key,value) pairs.
		/// </summary>
		private readonly Dictionary<string, string> settings = new Dictionary<string, string>();

		public string LoadSetting(FrontendPlugin.FrontendInterfaces.FrontendPlugin me, string name)
		{
			// Null when the name has no entry.
			if (settings.ContainsKey(name))
			{
				return settings[name];
			}
			return null;
		}

		public Property GetProperty(string name, PropertyScope scope)
		{
			// Global properties come from plugin properties loaded at startup; tab properties come
			// from the selected tab, or null when no tab is selected.
			if (scope == PropertyScope.Global)
			{
				return propertyManager.GetProperty(name);
			}
			else
			{
				if (SelectedTabItem != null)
				{
					return SelectedTabItem.TabPropertyManager.GetProperty(name);
				}
				return null;
			}
		}

		public DetailsViewTabItem NewTab(TreeArtifact art)
		{
			return NewTab(art, false);
		}

		public DetailsViewTabItem NewTab(TreeArtifact art, bool activate)
		{
			if (art == null)
			{
				// A null artifact opens the tab on the searches root.
				art = searchesRoot;
			}
			Logging.Info(string.Format("[MainApplicationFrontendCallback] - creating new tab for artifact '{0}', activate={1}", art, activate));
			
			ArtifactViewsCollection avc = new ArtifactViewsCollection(detailsPlugins, projectGraph, DynamicUIElements.disabledViews);
			// Captured before the new item is added, because adding a selected item changes the
			// TabControl's SelectedItem.
			DetailsViewTabItem oldSelectedItem = SelectedTabItem;
			DetailsViewTabItem tabItem = new DetailsViewTabItem(avc, DynamicUIElements);
			// The first tab is always selected; later tabs only when activate is true. Example:
			// with two tabs open and activate false, the third tab is added in the background.
			if (tabDetails.Items.Count == 0 || activate)
			{
				tabItem.IsSelected = true;
			}
			tabDetails.Items.Add(tabItem);
			// The artifact is assigned after the tab joins the control, so any selection events it
			// triggers see the tab in place.
			tabItem.ActiveTreeArtifact = art;
			if (activate)
			{
				// Done explicitly with the old tab captured above, so the old tab is deactivated
				// even if SelectionChanged was filtered out.
				SwitchTabs(tabItem, oldSelectedItem);
			}
			return tabItem;
		}

		void FrontendCallback.NewTab(TreeArtifact art)
		{
			NewTab(art);
		}

		void FrontendCallback.NewTab(TreeArtifact art, bool activate)
		{
			NewTab(art, activate);
		}

		public string SelectedView
		{
			get
			{
				// Forwards to the selected tab.
				return SelectedTabItem.SelectedView;
			}
			set
			{
				SelectedTabItem.SelectedView = value;
			}
		}

		private DetailsViewTabItem SelectedTabItem
		{
			// Null when no tab is selected or the selected item is not a DetailsViewTabItem.
			get { return tabDetails.SelectedItem as DetailsViewTabItem; }
		}

		private void UpdateTabItem()
		{
			DetailsViewTabItem dvti = SelectedTabItem;
			if (dvti == null || ActiveTreeArtifact == null)
			{
				return;
			}
			dvti.RefreshViews(ActiveTreeArtifact);
		}

		private void tabDetails_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged is a bubbling routed event, so selectors inside tab content also
			// raise it here; only the tab control's own changes switch tabs.
			if (e.Source != tabDetails)
			{
				return;
			}
			DetailsViewTabItem newDvti = SelectedTabItem;
			if (newDvti == null)
			{
				Logging.Error("[MainApplicationFrontendCallback] - SelectedTabItem is null!");
				return;
			}
			DetailsViewTabItem oldDvti = null;
			if (e.RemovedItems.Count > 0)
			{
				// The tab that lost selection, if any; it is deactivated in SwitchTabs.
				oldDvti = e.RemovedItems[0] as DetailsViewTabItem;
			}
			Logging.Info(string.Format("[UserAction:MainApplicationFrontendCallback] - tab switched, new tab '{0}', old tab '{1}'", newDvti, oldDvti));

			SwitchTabs(newDvti, oldDvti);
		}

		private void SwitchTabs(DetailsViewTabItem newDvti, DetailsViewTabItem oldDvti)
		{
			if (oldDvti != null)
			{
				oldDvti.Deactivate();
			}
			// A tab with no artifact is left unactivated and the global selection stays as it was.
			TreeArtifact art = newDvti.ActiveTreeArtifact;
			if (art == null)
			{
				return;
			}
			newDvti.Activate(art);
			// Going through the setter also queues prefetch and refreshes views for the new tab's
			// artifact.
			ActiveTreeArtifact = art;
		}
		#endregion
		#region CONTEXTMENU
		/// <summary>
		/// Rebuilt for the active artifact on each ExecuteCommand and CanExecuteCommand call.
		/// </summary>
		private Dictionary<string, Command> commands;
		private Command[] localCommands;
		private ContextMenuSorter contextMenuSorter = new ContextMenuSorter();
		/// <summary>
		/// Keyed by name; RegisterCommand keeps the first registration.
		/// </summary>
		private Dictionary<string, RoutedCommand> registeredCommands = new Dictionary<string, RoutedCommand>();

		private void InitContextMenu()
		{
			InitLocalCommands();
		}

		private void InitLocalCommands()
		{
			addSearchCommand = new AddSearchFolderCommand(projectGraph, cacheFacade, this);
			Command cmdOpenInTab = new OpenInTabCommand(this);
			Command cmdPost = new PostBookmarkCommand(this);
			Command cmdSearchDelete = new DeleteSearchFolderCommand(this);
			Command cmdRefresh = new RefreshCommand();
			Command cmdDelete = new DeleteCommand(projectGraph, this);
			Command cmdOpenInExternalBrowser = new OpenInExternalBrowserCommand(this);
			Command cmdOpenInDefaultApplication = new OpenInDefaultApplicationCommand(this);

			Command CmdPageSend = new PageSendCommand(this);
			Command CmdSearchSend = new SearchSendCommand(this);
			InboundPageSendCommand CmdInboundPageSend = new InboundPageSendCommand(this);
			OutboundPageSendCommand CmdOutboundPageSend = new OutboundPageSendCommand(this);
			SameDomainPageSendCommand CmdSameDomainPageSend = new SameDomainPageSendCommand(this);
			
			// These local commands are offered for every artifact, subject to each command's own
			// enabled check.
			localCommands = new Command[] { addSearchCommand, cmdOpenInExternalBrowser, cmdOpenInDefaultApplication, cmdOpenInTab, cmdPost, cmdSearchDelete, cmdRefresh, cmdDelete,
				CmdPageSend, CmdSearchSend, CmdInboundPageSend, CmdOutboundPageSend, CmdSameDomainPageSend};
		}
		private Dictionary<string, Command> PrepareCommands(TreeArtifact artifact)
		{
			if (artifact == null)
			{
				// No artifact gives an empty menu rather than an error.
				return new Dictionary<string, Command>();
			}
			var dictionary = new Dictionary<string, Command>();
			ICollection<Plugin> plugins = pluginManager.GetPlugins();
			foreach (Plugin plugin in plugins)
			{
				// Each plugin is guarded separately, so one plugin that throws removes only its
				// own commands.
				try
				{
					Command[] availableCommands = plugin.GetAvailableCommands(artifact.MyArtifact);
					foreach (Command item in availableCommands)
					{
						AddIfApplicable(artifact, dictionary, item);
					}
				}
				catch (Exception exception)
				{
					Logging.Info(exception, "Exception in plugin trying to get commands");
				}
			}
			// Local commands go in after plugin commands; because entries are keyed by Text, a
			// local command replaces a plugin command with the same text.
			foreach (Command command in localCommands)
			{
				AddIfApplicable(artifact, dictionary, command);
			}
			return dictionary;
		}

		private static void AddIfApplicable(TreeArtifact artifact, Dictionary<string, Command> commands, Command item)
		{
			if (IsEnabledFor(item, artifact))
			{
				AddCommand(commands, item);
			}
		}

		/// <summary>
		/// Tree commands are asked about the tree artifact and plain commands about the underlying
		/// artifact; any exception counts as disabled.
		/// </summary>
		private static bool IsEnabledFor(Command item, TreeArtifact artifact)
		{
			bool res = false;
			try
			{
				if (item is TreeCommand)
				{
					res = (item as TreeCommand).IsEnabledFor(artifact);
				}
				else
				{
					res = item.IsEnabledFor(artifact.MyArtifact);
				}
			}
			catch (Exception exception)
			{
				string info = string.Format("Could not retrieve IsEnabledFor (false assumed); command {0}, artifact {1}", item, artifact);
				Logging.Info(exception, info);
			}
			return res;
		}

		private static void AddCommand(Dictionary<string, Command> commands, Command item)
		{
			// Partial commands with the same CommandName are merged into one composite entry.
			// Example: two plugins each offering a partial command with one name give one menu
			// entry whose Parts holds both.
			if (item is PartialCommand)
			{
				PartialCommand pc = item as PartialCommand;
				foreach (Command command in commands.Values)
				{
					if (command is CompositeCommand)
					{
						CompositeCommand cc = command as CompositeCommand;
						if (cc.CommandName == pc.CommandName)
						{
							cc.Parts.Add(pc);
							return;
						}
					}
				}
				CompositeCommand newCC = new CompositeCommand();
				newCC.Parts.Add(pc);
				// The new composite is keyed by its own Text, as a plain command would be.
				commands[newCC.Text] = newCC;
			}
			else
			{
				commands[item.Text] = item;
			}
		}

		private void PrepareCommands()
		{
			commands = PrepareCommands(ActiveTreeArtifact);
		}

		public ICollection<Command> GetContextMenuCommands(TreeArtifact item)
		{
			Dictionary<string, Command> availableCommands = PrepareCommands(item);
			// Built for the clicked item, not the active one, then ordered by the sorter.
			return contextMenuSorter.GetSortedCommands(availableCommands);
		}
		internal void RegisterCommand(string name, RoutedCommand cmd)
		{
			if (!registeredCommands.ContainsKey(name))
			{
				// Later registrations under an existing name are ignored.
				registeredCommands[name] = cmd;
			}
		}
		internal void ExecuteCommand(string commandName, ExecutedRoutedEventArgs e)
		{
			// Commands are rebuilt for the current artifact, so a command enabled for the previous
			// selection is not run on this one.
			PrepareCommands();
			if (commands.ContainsKey(commandName))
			{
				Command command = commands[commandName];
				try
				{
					// CommandEx commands receive the navigator's selected tree item as sender;
					// this cast requires the navigator view to be a TreeViewArtifactView.
					if (command is CommandEx)
					{
						(command as CommandEx).Sender = ((TreeViewArtifactView)navigatorView).SelectedTreeViewItem;
					}
					if (command is TreeCommand)
					{
						(command as TreeCommand).ExecuteOn(ActiveTreeArtifact);
					}
					else
					{
						command.ExecuteOn(ActiveArtifact);
					}
				}
				catch (Exception exception)
				{
					// Command failures are logged and not rethrown, so a failing command does not
					// reach the window's command routing.
					string info = string.Format("Cannot execute command {0} on artifact {1}", commandName, ActiveArtifact);
					Logging.Error(exception, info);
				}
			}
		}

		internal bool CanExecuteCommand(string commandName, CanExecuteRoutedEventArgs e)
		{
			if (ActiveTreeArtifact == null)
			{
				return false;
			}
			PrepareCommands();
			// The command must exist for the active artifact and still report enabled when asked
			// directly.
			return commands.ContainsKey(commandName) && IsEnabledFor(commands[commandName], ActiveTreeArtifact);
		}

		internal void CloseTab()
		{
			SelectedTabItem.CloseTab();
		}

		internal bool CanCloseTab()
		{
			// The last tab cannot be closed.
			return tabDetails.Items.Count > 1;
		}

		public string StatusText
		{
			get { return mainWindow.StatusText; }
			set { mainWindow.StatusText = value; }
		}
		#endregion

		internal DynamicUIElements DynamicUIElements
		{
			get; set;
		}
		internal void GotoHome()
		{
			ActiveTreeArtifact = searchesRoot;
		}

		internal void RunSearchCommand()
		{
			addSearchCommand.ExecuteOn(searchesRoot.MyArtifact);
		}

		internal TreeArtifact RunDesktopSearch(string search)
		{
			var args = new RunSearchArgs(search) { SearchType = "EVDEREN::P-Navigator::Desktop::Search" };
			return RunSearch(args);
		}

		public TreeArtifact RunSearch(string search)
		{
			return RunSearch(search, true, true);
		}

		public TreeArtifact RunSearch(string search, bool selectNew)
		{
			return RunSearch(search, selectNew, true);
		}
		private bool DesktopSearchEnabled
		{
			get
			{
				try
				{
					// A missing property, a null value or a non-boolean value all count as
					// disabled.
					return (bool)GetProperty("DesktopSearchEnabled", PropertyScope.Global).GetValue();
				}
				catch (Exception) { }
				return false;
			}
		}
		internal string CurrentSearchType
		{
			get
			{
				try
				{
					// Reads the tab-scoped address bar setting; with no tab selected or an
					// unreadable value the result is web search.
					SearchType st = (SearchType)GetProperty("Address bar search type", PropertyScope.Tab).GetValue();
					if (st == SearchType.DESKTOP)
					{
						return "Desktop search";
					}
					return "Web search";
				}
				catch (Exception) { }
				return "Web search";
			}

		}
		public TreeArtifact RunSearch(RunSearchArgs args)
		{
			string search = args.Query;
			TreeArtifact result = null;
			// An empty or null query returns null without creating anything.
			if (!string.IsNullOrEmpty(search))
			{
				if (args.SearchType == "EVDEREN::P-Navigator::Desktop::Search" && !DesktopSearchEnabled)
				{
					// Only interactive callers see the message; batch callers just get null.
					if (args.NonBatch)
					{
						MessageBox.Show(
							"Windows Search version 4.0 or higher is required in order to create desktop searches.\nVisit http://www.microsoft.com/windows/products/winfamily/desktopsearch/getitnow.mspx \nto get latest version of Windows Search.",
							"Windows Search not found", MessageBoxButton.OK, MessageBoxImage.Hand);
					}
					return null;
				}
				// The search becomes a graph artifact of the requested search type under the
				// searches root, then gets a tree wrapper.
				Artifact newSearchArtifact = projectGraph.Create(search, ArtifactType.ForName(args.SearchType), null, searchesRoot.MyArtifact, null, null);
				result = TreeArtifactRegistry.Create(newSearchArtifact, searchesRoot);
				if (result == null)
				{
					return null;
				}
				Artifact parent = searchesRoot.MyArtifact;
				projectGraph.AddNodeFromHead(newSearchArtifact, parent);
				result.Parent = searchesRoot;
				// Batch mode skips the parent refresh, prefetch and settings save, leaving those
				// to the caller.
				if (args.NonBatch)
				{
					projectGraph.Refresh(parent, ElementUpdateKind.Connectivity, 0, true);
				}
				if (args.SelectNew)
				{
					ActiveTreeArtifact = result;
				}
				if (args.NonBatch)
				{
					// Queues the new search's neighborhood so results start fetching immediately.
					cacheFacade.Enqueue(newSearchArtifact, ElementUpdateKind.Neighborhood, 0, true);
				}
				if (args.NonBatch)
				{
					SaveSettings();
				}
			}
			return result;
		}

		public TreeArtifact RunSearch(string search, bool selectNew, bool nonBatch)
		{
			// Plain text searches are always web queries; the three-argument form lets callers
			// choose selection and batch mode.
			RunSearchArgs args = new RunSearchArgs(search) { SelectNew = selectNew, NonBatch = nonBatch, SearchType = "EVDEREN::P-Navigator::Query" };
			return RunSearch(args);
		}

		public void AddArtifactComplete(object sender, NewArtifactEventArgs args)
		{
			// The new artifact goes under the root child whose type name matches RootType, or
			// under the graph root if none matches. Example: a RootType of the pages root type
			// places a new page under the Pages root.
			Artifact artifactToAddTo = projectGraph.Root;
			foreach (Artifact artifact in projectGraph.Root.Children)
			{
				if (artifact.Type.Name == args.RootType)
				{
					artifactToAddTo = artifact;
					break;
				}
			}
			projectGraph.AddNodeFromHead(args.NewArtifact.MyArtifact, artifactToAddTo);
			// DontFocus skips both the refresh and the selection, so the page is added quietly.
			if (!args.DontFocus)
			{
				RefreshConnections(artifactToAddTo);
				projectGraph.Refresh(args.NewArtifact.MyArtifact, ElementUpdateKind.Connectivity, 0);
			}
			if (args.NewTab)
			{
				// A new tab is opened and activated even when DontFocus is set.
				NewTab(args.NewArtifact, true);
			}
			else
			{
				if (!args.DontFocus)
				{
					ActiveTreeArtifact = args.NewArtifact;
				}
			}
		}

		internal void RefreshConnections(Artifact art)
		{
			projectGraph.Refresh(art, ElementUpdateKind.Connectivity, 0, true);
		}

		public void AddArtifactStarted(object sender, NewArtifactEventArgs args)
		{
			// Trimmed first so both URI detection and the search text ignore leading and trailing
			// spaces.
			args.UserInput = args.UserInput.Trim();
			if (UriUtility.IsUri(args.UserInput))
			{
				AttributeType attributeType = projectGraph.AttributeRegistry.GetOrCreate("Display.Icon", "string");
				string uri = args.UserInput;
				if (!uri.StartsWith(@"http://") && !uri.StartsWith(@"https://") && !uri.StartsWith(@"ftp://"))
				{
					uri = @"http://" + uri;
				}
				Artifact newArtifact = new Artifact("EVDEREN::P-Navigator::Page", args.UserInput, uri);

				args.NewArtifact = TreeArtifactRegistry.Create(newArtifact, pagesRoot);
				args.RootType = "EVDEREN::P-Navigator::PagesRoot";
				// The icon is chosen from the typed text and the page type.
				args.NewArtifact.MyArtifact[attributeType] = new AttributeValue(attributeType, GetIconName(args.UserInput, newArtifact.Type.Name));
				AddArtifactComplete(sender, args);
				if (NewArtifact != null)
				{
					// Listeners are told only about pages; searches created in the other branch
					// raise no NewArtifact.
					NewArtifact(sender, args);
				}
			}
			else
			{
				// Non-URI input becomes a search; ArtifactType, when given, overrides the type
				// parsed from the text.
				var parsedSearch = this.CreateSearchFromUri(args.UserInput);
				if (! string.IsNullOrEmpty(args.ArtifactType))
				{
					parsedSearch.SearchType = args.ArtifactType;
				}
				parsedSearch.SelectNew = !args.DontFocus;
				RunSearch(parsedSearch);
			}
		}
		internal RunSearchArgs CreateSearchFromUri(string uri)
		{
			string words = "";
			const string head = "yahoo-search://";
			const string msHead = "search-ms:query=";
			string searchType = "EVDEREN::P-Navigator::Query";
			// One prefix is stripped to leave a web query; the search-ms prefix gives a desktop
			// search. Example: search-ms:query=report yields the words report with the desktop
			// search type; any other text is searched as typed.
			if (uri.StartsWith(head))
			{
				words = uri.Substring(head.Length);
			}
			else if (uri.StartsWith(msHead))
			{
				words = uri.Substring(msHead.Length);
				searchType = "EVDEREN::P-Navigator::Desktop::Search";
			}
			else
			{
				words = uri;
			}
			return new RunSearchArgs(words) { SearchType = searchType };
		}
		private static string GetIconName(string uri, string type)
		{
			DocumentStrategy documentStrategy = DocumentStrategy.DocumentStrategyFromUri(uri);
			return documentStrategy.GetIconName(type);
		}
		public event NewArtifactDegelate NewArtifact;

		public void Replace(TreeArtifact oldArtifact, TreeArtifact newArtifact)
		{
			// Checked before deletion, since deleting the old artifact could change the selection.
			bool selected = oldArtifact.Equals(ActiveTreeArtifact);
			Artifact parent = oldArtifact.Parent.MyArtifact;
			if (parent == null)
			{ return; }
			projectGraph.Delete(oldArtifact.MyArtifact);
			// The new artifact takes the old one's place under the same parent, then both are
			// refreshed.
			projectGraph.AddNodeFromHead(newArtifact.MyArtifact, parent);
			projectGraph.Refresh(parent, ElementUpdateKind.Connectivity, 1, true);
			projectGraph.Refresh(newArtifact.MyArtifact, ElementUpdateKind.Neighborhood, 1);
			if (selected)
			{
				ActiveTreeArtifact = newArtifact;
			}
			foreach (DetailsViewTabItem tabItem in tabDetails.Items)
			{
				// Tabs showing the old artifact are moved to the new one.
				if (tabItem.ActiveTreeArtifact.Equals(oldArtifact))
				{
					tabItem.ForceSetActiveTreeArtifact(newArtifact);
				}
			}
			OnTreeArtifactReplaced(oldArtifact, newArtifact);
		}
		internal TreeArtifact NewPage(string url)
		{
			return NewPage(url, false);
		}
		internal TreeArtifact NewPage(string url, bool dontFocus)
		{
			// Returns the tree artifact that AddArtifactStarted created; input that is not a URI
			// runs a search instead and leaves it unset.
			NewArtifactEventArgs newArgs = NewArtifactEventArgs.Create(url);
			newArgs.DontFocus = dontFocus;
			AddArtifactStarted(this, newArgs);
			return newArgs.NewArtifact;
		}
		internal TreeArtifact NewPageTab(string url)
		{
			TreeArtifact result = null;
			if (pagesRoot.Children != null)
			{
				foreach (TreeArtifact child in pagesRoot.Children)
				{
					// Exact string comparison against stored URIs; if several match, the last one
					// wins.
					if (child.MyArtifact.Uri == url)
					{
						result = child;
					}
				}
			}
			if (result != null)
			{
				// An existing page reuses its tab when one shows it, otherwise a new active tab is
				// opened.
				AddOrActivateTab(result);
				return result;
			}

			NewArtifactEventArgs args = NewArtifactEventArgs.Create(url);
			args.NewTab = true;
			AddArtifactStarted(this, args);
			return args.NewArtifact;
		}
		private DetailsViewTabItem AddOrActivateTab(TreeArtifact result)
		{
			foreach (DetailsViewTabItem item in tabDetails.Items)
			{
				if (item.ActiveTreeArtifact != null && item.ActiveTreeArtifact.Equals(result))
				{
					// Selecting the tab raises SelectionChanged, which performs the switch.
					item.IsSelected = true;
					return item;
				}
			}
			return NewTab(result, true);
		}
		#region $$$MOVE THIS !!!
		public void OpenInExternalBrowser(Artifact art)
		{
			if (art == null)
			{
				return;
			}
			if (art.Uri == null)
			{
				return;
			}
			try
			{
				// Only pages and desktop files open externally; other artifact types are ignored.
				if (art.Type.Name != "EVDEREN::P-Navigator::Page" && art.Type.Name != "EVDEREN::P-Navigator::Desktop::File")
				{
					return;
				}
				Logging.Info("Opening page in default browser: " + art.Uri);
				// Process.Start on a URI or path opens it with the shell's default handler.
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(art.Uri) { UseShellExecute = true });
			}
			catch (Exception exception)
			{
				Logging.Error(exception, "Cannot open page in default browser: " + art.Uri);
			}
		}

		private SettingsManager SettingsManager
		{
			get
			{
				if (settingsManager == null)
				{
					// Roots and the tab control are copied once, when the manager is first
					// created, so later changes to these fields are not seen by it.
					settingsManager = new SettingsManager(this);
					settingsManager.pagesRoot = pagesRoot;
					settingsManager.searchesRoot = searchesRoot;
					settingsManager.tabDetails = tabDetails;
				}
				return settingsManager;
			}
		}
		public void SaveSettings()
		{
			SettingsManager.SaveSettings();
		}
		public void LoadSettings()
		{
			// Runs on a thread-pool thread, so settings loading and the bookmark load it triggers
			// happen off the UI thread.
			InitDelegate loader = new InitDelegate(SettingsManager.LoadSettings);
			System.Threading.Tasks.Task.Run(new Action(loader));
		}

		#endregion
		private SettingsManager settingsManager;
		#region events
		public event ArtifactDeletedDelegate ArtifactDeleted;
		public event TreeArtifactReplacedDelegate TreeArtifactReplaced;
		#endregion
		#region onevents
		internal void OnArtifactDeleted(Artifact item)
		{
			// Raised only when someone is subscribed.
			if (ArtifactDeleted != null)
			{
				ArtifactDeleted(item);
			}
		}
		internal void OnTreeArtifactReplaced(TreeArtifact oldArtifact, TreeArtifact newArtifact)
		{
			// Raised only when someone is subscribed.
			if (TreeArtifactReplaced != null)
			{
				TreeArtifactReplaced(oldArtifact, newArtifact);
			}
		}
		#endregion

        public void SaveSetting(FrontendPlugin.FrontendInterfaces.FrontendPlugin me, string name, string value)
        {
            settings[name] = value;
        }

        /// <summary>
        /// Runs on the navigator's dispatcher: the navigator and every tab get the notification.
        /// </summary>
        private void ArtifactUpdatedReal(object sender, ElementUpdateArgs param)
        {
            navigatorView.Update(param.Element as Artifact, param);
            foreach (DetailsViewTabItem dvti in tabDetails.Items)
            {
                dvti.ArtifactUpdated(sender, param);
            }
        }

        public void Dispose()
        {
            ((IDisposable)this).Dispose();
        }
	}
}
