/*
 * The navigator: a tree of the graph root's children (searches, pages, bookmarks). A node's
 * children are built through the tree artifact registry when the node is first expanded, as many
 * as its pager (Pimpochka) lets show; the pager is the node's last item while more children exist.
 * Selecting a node makes it the active tree artifact; the context menu offers the commands the
 * callback gives for the node.
 */
namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using Evderen.PExplorer.Core.BackendInterfaces;
    using Evderen.PExplorer.Core.Graph;
    using Evderen.PExplorer.Core.Plugins;
    using Evderen.PExplorer.Core.Util;
    using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
    using Evderen.PExplorer.FrontendPlugin.Util;

    /// <summary>
    /// Keeps one TreeViewItem per tree artifact in items. Each item's Tag holds its artifact, which
    /// the expansion, pager, selection and context-menu handlers read back.
    /// </summary>
    public class TreeViewArtifactView : ArtifactViewBase
    {
        /// <summary>
        /// The attribute in which the pager keeps the index of the last child shown; the same
        /// registry entry that ArtifactIconHelper reads.
        /// </summary>
        public static AttributeType lastVisibleType = AttributeTypesRegistry.Instance.GetOrCreate("Display.LastVisible", "int");

        /// <summary>
        /// Runs once before the class is first used, so ArtifactIconHelper holds the attribute type
        /// before any tree is built.
        /// </summary>
        static TreeViewArtifactView()
        {
            ArtifactIconHelper.lastVisibleAttribute = lastVisibleType;
        }

        /// <summary>
        /// The one item of a node whose children are not built yet; it lets the node be expanded.
        /// </summary>
        private const string NotLoaded = "...";

        private TreeView tree;
        private Artifact rootArtifact;
        /// <summary>
        /// An entry can outlive its item's place in a container. Fill reuses such a detached item,
        /// and GetItem checks with IsInTree before trusting an entry.
        /// </summary>
        private Dictionary<TreeArtifact, TreeViewItem> items = new Dictionary<TreeArtifact, TreeViewItem>();
        /// <summary>
        /// The node the context menu was last opened on; menuItem_Click runs the chosen command on
        /// it.
        /// </summary>
        private TreeArtifact contextArtifact;

        public override FrameworkElement ViewControl
        {
            get { return this.tree; }
        }

        /// <summary>
        /// The selected TreeViewItem (the sender of CommandEx commands).
        /// </summary>
        public object SelectedTreeViewItem
        {
            // Items are added directly, so SelectedItem is a TreeViewItem or null. It is also null
            // before DisplayRoot.
            get { return this.tree == null ? null : this.tree.SelectedItem; }
        }

        /// <summary>
        /// The tree stays null until this runs, and ViewControl, Update and TreeArtifactChanged
        /// depend on it. Each call builds a new TreeView with its handlers and fills its top level.
        /// </summary>
        public void DisplayRoot(Artifact root)
        {
            this.rootArtifact = root;
            this.tree = new TreeView();
            this.tree.SelectedItemChanged += tree_SelectedItemChanged;
            // Expanded bubbles up from nested items, so this one handler serves every level,
            // including items added later.
            this.tree.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(item_Expanded));
            this.tree.ContextMenu = new ContextMenu();
            this.tree.ContextMenuOpening += tree_ContextMenuOpening;
            this.FillRoots();
        }

        #region building the tree

        private ITreeArtifactRegistry Registry
        {
            get { return this.MyPlugin.Callback.TreeArtifactRegistry; }
        }

        private void FillRoots()
        {
            List<TreeArtifact> nodes = new List<TreeArtifact>();
            IArtifactEnumerable children = this.rootArtifact.Children;
            if (children != null)
            {
                // Only the children already fetched are used. The registry may return null for a
                // child, and that child then gets no node.
                for (int i = 0; i < children.FetchedCount; i++)
                {
                    TreeArtifact node = this.Registry.Create(children[i], null);
                    if (node != null)
                    {
                        nodes.Add(node);
                    }
                }
            }
            this.Fill(this.tree, nodes);
        }

        private void FillChildren(TreeViewItem tvi, TreeArtifact node)
        {
            // The number shown comes from the pager attribute read through ArtifactIconHelper.
            this.FillChildren(tvi, node, ArtifactIconHelper.GetVisibleChildrenCount(node.MyArtifact));
        }

        /// <summary>
        /// Shows the first count children of the node, and the pager after them while the artifact
        /// has more children (or already has a pager).
        /// </summary>
        private void FillChildren(TreeViewItem tvi, TreeArtifact node, int count)
        {
            List<TreeArtifact> nodes = new List<TreeArtifact>();
            IReadOnlyList<TreeArtifact> children = node.Children;
            if (children != null)
            {
                // The count is clamped to the tree children present; for example, a pager value of
                // 20 with 12 tree children shows 12.
                count = Math.Min(count, children.Count);
                for (int i = 0; i < count; i++)
                {
                    TreeArtifact child = children[i];
                    if (child != null)
                    {
                        nodes.Add(child);
                    }
                }
            }
            this.Fill(tvi, nodes);

            IArtifactEnumerable all = node.MyArtifact.Children;
            // A pager is added when none exists yet and the artifact has more children than were
            // shown. For example, 10 shown of 25 adds one. It is never removed here, and Fill
            // keeps it after the node items.
            if (GetPimpochka(tvi) == null && all != null && all.Count > count)
            {
                Pimpochka pimpochka = new Pimpochka(node.MyArtifact);
                pimpochka.MainWindow = this.tree;
                pimpochka.LastVisibleChanged += pimpochka_LastVisibleChanged;
                tvi.Items.Add(pimpochka);
            }
        }

        /// <summary>
        /// Puts the items of the nodes into the container in their order, before its pager. A node
        /// that already has an item keeps it, with its subtree and expansion.
        /// </summary>
        private void Fill(ItemsControl container, List<TreeArtifact> nodes)
        {
            // Skips the rebuild when nothing changed, so expanded subtrees and the selection are
            // left alone.
            if (IsShowing(container, nodes))
            {
                return;
            }
            List<TreeViewItem> old = new List<TreeViewItem>();
            // Walks backwards so RemoveAt does not shift the indexes still to visit. The pager
            // stays, and the NotLoaded string is dropped without entering old.
            for (int i = container.Items.Count - 1; i >= 0; i--)
            {
                object item = container.Items[i];
                if (!(item is Pimpochka))
                {
                    container.Items.RemoveAt(i);
                    if (item is TreeViewItem)
                    {
                        old.Add((TreeViewItem)item);
                    }
                }
            }

            for (int i = 0; i < nodes.Count; i++)
            {
                TreeViewItem tvi;
                // A mapped item is reused only if it is detached, for example just removed above;
                // its header is rebuilt so a new name or icon shows. An item still attached
                // elsewhere is replaced by a fresh one.
                if (this.items.TryGetValue(nodes[i], out tvi) && tvi.Parent == null)
                {
                    old.Remove(tvi);
                    tvi.Header = CreateHeader(nodes[i]);
                }
                else
                {
                    tvi = CreateItem(nodes[i]);
                }
                // Inserting at i puts the node items first, ahead of a pager that stays last.
                container.Items.Insert(i, tvi);
            }

            // Items that were not reused lose their map entry.
            foreach (TreeViewItem tvi in old)
            {
                this.items.Remove((TreeArtifact)tvi.Tag);
            }
        }

        /// <summary>
        /// True if the container already shows exactly the items of the nodes, in their order.
        /// </summary>
        private bool IsShowing(ItemsControl container, List<TreeArtifact> nodes)
        {
            // Tags are compared by reference. Trace: items [A, B, pager] match nodes [A, B]; nodes
            // [A] fail at B. The NotLoaded string is not a TreeViewItem, so an unbuilt node never
            // counts as showing.
            int i = 0;
            foreach (object item in container.Items)
            {
                if (item is Pimpochka)
                {
                    continue;
                }
                TreeViewItem tvi = item as TreeViewItem;
                if (i >= nodes.Count || tvi == null || tvi.Tag != nodes[i])
                {
                    return false;
                }
                i++;
            }
            return i == nodes.Count;
        }

        private TreeViewItem CreateItem(TreeArtifact node)
        {
            TreeViewItem tvi = new TreeViewItem();
            tvi.Tag = node;
            tvi.Header = CreateHeader(node);
            // The placeholder gives the item an expander before its children are known; IsLoaded
            // looks for it.
            tvi.Items.Add(NotLoaded);
            this.items[node] = tvi;
            return tvi;
        }

        private static object CreateHeader(TreeArtifact node)
        {
            StackPanel header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(new Image { Source = ArtifactIconHelper.GetIcon(node.MyArtifact), Width = 16, Margin = new Thickness(0, 0, 3, 0) });
            header.Children.Add(new TextBlock { Text = node.Name });
            return header;
        }

        private static bool IsLoaded(TreeViewItem tvi)
        {
            // An item with no items at all counts as loaded; only the lone placeholder means not
            // built.
            return !(tvi.Items.Count == 1 && NotLoaded.Equals(tvi.Items[0]));
        }

        private static Pimpochka GetPimpochka(TreeViewItem tvi)
        {
            foreach (object item in tvi.Items)
            {
                if (item is Pimpochka)
                {
                    return (Pimpochka)item;
                }
            }
            return null;
        }

        private void item_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = e.OriginalSource as TreeViewItem;
            // OriginalSource is the item that actually expanded, and IsLoaded limits the fill to
            // its first expansion.
            if (tvi != null && tvi.Tag is TreeArtifact && !IsLoaded(tvi))
            {
                this.FillChildren(tvi, (TreeArtifact)tvi.Tag);
            }
        }

        private void pimpochka_LastVisibleChanged(object sender, EventArgs e)
        {
            Pimpochka pimpochka = (Pimpochka)sender;
            // The pager's parent is the TreeViewItem because it was added to that item's Items
            // directly.
            TreeViewItem tvi = pimpochka.Parent as TreeViewItem;
            if (tvi == null || !(tvi.Tag is TreeArtifact))
            {
                return;
            }
            // raised before the pager stores its new value in the artifact
            this.FillChildren(tvi, (TreeArtifact)tvi.Tag, pimpochka.LastVisible + 1);
            if (pimpochka.PrefetchNextResultsNeeded)
            {
                pimpochka.PrefetchNextResults();
            }
        }

        /// <summary>
        /// The item of the node, with the items of its ancestors built and expanded on the way;
        /// null if the node is not in the tree or not among the children shown.
        /// </summary>
        private TreeViewItem GetItem(TreeArtifact node)
        {
            // Works upward through the parents. For C under B under the root child A, GetItem(C)
            // calls GetItem(B), which calls GetItem(A); that finds A or refills the roots. Then A
            // is filled and expanded, B is filled and expanded, and C is looked up.
            TreeViewItem tvi;
            if (this.items.TryGetValue(node, out tvi) && this.IsInTree(tvi))
            {
                return tvi;
            }
            if (node.Parent == null)
            {
                this.FillRoots();
            }
            else
            {
                TreeViewItem parent = this.GetItem(node.Parent);
                if (parent == null)
                {
                    return null;
                }
                // The parent is refilled even if already built. Expanding it afterwards raises
                // Expanded, but the placeholder is gone by then, so item_Expanded does nothing.
                this.FillChildren(parent, node.Parent);
                parent.IsExpanded = true;
            }
            if (this.items.TryGetValue(node, out tvi) && this.IsInTree(tvi))
            {
                return tvi;
            }
            // The node is missing, for example, when it lies beyond the count its parent's pager
            // shows.
            return null;
        }

        private bool IsInTree(TreeViewItem tvi)
        {
            // Climbs the logical parents through TreeViewItems; only an item whose top is the
            // current tree counts.
            DependencyObject parent = tvi.Parent;
            while (parent is TreeViewItem)
            {
                parent = ((TreeViewItem)parent).Parent;
            }
            return parent == this.tree;
        }

        #endregion

        #region selection

        protected override void TreeArtifactChanged(TreeArtifact value, TreeArtifact oldValue)
        {
            if (value != null && this.tree != null)
            {
                // Selects, expands and scrolls to the node, building and expanding its ancestors
                // on the way.
                TreeViewItem tvi = this.GetItem(value);
                if (tvi != null)
                {
                    tvi.IsSelected = true;
                    tvi.IsExpanded = true;
                    tvi.BringIntoView();
                }
            }
            base.TreeArtifactChanged(value, oldValue);
        }

        private void tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // NewValue is null when the selection clears, and then nothing is reported.
            TreeViewItem tvi = e.NewValue as TreeViewItem;
            if (tvi != null)
            {
                this.OnArtifactChanged(tvi.Tag as TreeArtifact);
            }
        }

        #endregion

        #region updates

        /// <summary>
        /// Redraws the nodes of the artifact: name, icon and, once built, children.
        /// </summary>
        public override void Update(Artifact item, ElementUpdateArgs args)
        {
            // Updates that arrive before DisplayRoot are ignored.
            if (this.tree == null)
            {
                return;
            }
            if (item.Equals(this.rootArtifact))
            {
                // An update of the root rebuilds only the top level.
                this.FillRoots();
                return;
            }
            // One artifact can appear as several tree nodes. Each mapped node gets a new header,
            // and its children are refilled only if already built, so unexpanded nodes still load
            // when first expanded.
            foreach (TreeArtifact node in this.Registry.GetTreeArtifacts(item))
            {
                TreeViewItem tvi;
                if (this.items.TryGetValue(node, out tvi))
                {
                    tvi.Header = CreateHeader(node);
                    if (IsLoaded(tvi))
                    {
                        this.FillChildren(tvi, node);
                    }
                }
            }
        }

        #endregion

        #region context menu

        private void tree_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            DependencyObject source = e.OriginalSource as DependencyObject;
            while (source != null && !(source is TreeViewItem && ((TreeViewItem)source).Tag is TreeArtifact))
            {
                // Climbs from the clicked element to the nearest item carrying an artifact, using
                // visual parents for visuals and logical parents for other elements such as text
                // runs.
                source = source is Visual ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
            }
            if (source == null)
            {
                // A click on the tree's empty area finds no item, and Handled suppresses the menu.
                e.Handled = true;
                return;
            }
            TreeViewItem tvi = (TreeViewItem)source;
            // Selecting the item makes SelectedTreeViewItem, which CommandEx receives as sender,
            // match the node the menu acts on.
            tvi.IsSelected = true;
            this.contextArtifact = (TreeArtifact)tvi.Tag;

            // The menu is rebuilt on every opening from the commands the callback gives for this
            // node.
            this.tree.ContextMenu.Items.Clear();
            ICollection<Command> commands = this.MyPlugin.Callback.GetContextMenuCommands(this.contextArtifact);
            if (commands != null)
            {
                foreach (Command command in commands)
                {
                    MenuItem menuItem = new MenuItem { Header = command.Text, Tag = command };
                    menuItem.Click += menuItem_Click;
                    this.tree.ContextMenu.Items.Add(menuItem);
                }
            }
            if (this.tree.ContextMenu.Items.Count == 0)
            {
                // An empty menu is suppressed.
                e.Handled = true;
            }
        }

        private void menuItem_Click(object sender, RoutedEventArgs e)
        {
            Command command = (Command)((MenuItem)sender).Tag;
            try
            {
                // A CommandEx is given the selected item as sender. A TreeCommand runs on the tree
                // node itself, and any other command runs on the node's artifact.
                if (command is CommandEx)
                {
                    ((CommandEx)command).Sender = this.SelectedTreeViewItem;
                }
                if (command is TreeCommand)
                {
                    ((TreeCommand)command).ExecuteOn(this.contextArtifact);
                }
                else
                {
                    command.ExecuteOn(this.contextArtifact.MyArtifact);
                }
            }
            catch (Exception ex)
            {
                // A failing command is logged with its text and node, so the exception does not
                // leave the click handler.
                Logging.Error(ex, string.Format("Cannot execute command {0} on {1}", command.Text, this.contextArtifact));
            }
        }

        #endregion
    }
}
