/*
 * Shows the children of the selected tree artifact as a table: a header grid sits above a
 * vertically scrolling body grid. DisplayItem turns each child into a map from column name to
 * control and collects these maps in itemControls. DrawAllItems then lays them all out in one
 * pass. The first time an attribute is seen, it adds a column to both grids. Each body column
 * binds its width to the matching header column, and clicking a child's name or link makes that
 * child the active artifact. ClearGrid removes rows and controls but keeps every column found so
 * far.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using Evderen.PExplorer.FrontendPlugin.FrontendInterfaces;
using Evderen.PExplorer.Collections;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.FrontendPlugin.Util;
using Evderen.PExplorer.Core.Util;
using System.Diagnostics;

namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
    public class TableViewArtifactView : ArtifactViewBase
    {
        /// <summary>
        /// Number of data columns so far. Data column n sits at header grid column 2n with its
        /// splitter at 2n-1, and at body grid column n.
        /// </summary>
        private int columns;
        /// <summary>
        /// The trailing header column and its filler panel are each as wide as a vertical
        /// scrollbar. They exist after every AddColumn and are removed at the start of the next
        /// one.
        /// </summary>
        private ColumnDefinition scroll;
        private StackPanel scrollFix;
        private Grid gridItems, gridHeaders;
        private DockPanel pnlTable;
        private ScrollViewer scrollViewer;

        /// <summary>
        /// Maps column name to body grid column index. ClearGrid relies on these indexes running
        /// from 0 to Count-1.
        /// </summary>
        private Dictionary<string, int> ColumnPositions = new Dictionary<string, int>();
        /// <summary>
        /// Maps column name to header ColumnDefinition, which is the binding source for the width
        /// of the matching body column.
        /// </summary>
        private Dictionary<string, ColumnDefinition> HeaderColumns = new Dictionary<string, ColumnDefinition>();
        
        /// <summary>
        /// One map per shown child, in child order, from column name to control. DisplayItem fills
        /// it, DrawAllItems lays it out and ClearGrid empties it.
        /// </summary>
        private List<Dictionary<string, FrameworkElement>> itemControls = new List<Dictionary<string, FrameworkElement>>();
        
        /// <summary>
        /// Attributes with these names are shown on their own rows under the child's main row, in
        /// this order, instead of in a column.
        /// </summary>
        private string[] newRowAttribute = new string[] { "Description", "URL" };

        
        public TableViewArtifactView()
        {
            gridItems = new Grid();
            gridItems.Background = Brushes.White;
            gridHeaders = new Grid();

            gridHeaders.IsVisibleChanged += new DependencyPropertyChangedEventHandler(gridHeaders_IsVisibleChanged);

            // Runs before the panel is built, so the header already has its Name column and the
            // body grid its first column.
            InitColumns();

            pnlTable = new DockPanel();


            // FindResource throws if no style with this key is found from the panel's resources or
            // the application's.
            scrollViewer = new ScrollViewer()
            {
                Style = pnlTable.FindResource("PNavScrollViewer") as Style
            };

            // With no horizontal scrolling, the columns must share the available width. The
            // vertical bar is always shown, so its width stays constant and the header's filler
            // column (AddFix) can line the headers up with the body columns.
            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;

            scrollViewer.Content = gridItems;
            
            pnlTable.Children.Add(gridHeaders);
            // The header stays at the top, and the scroll viewer, added last, fills the rest of
            // the panel.
            DockPanel.SetDock(gridHeaders, Dock.Top);
            pnlTable.Children.Add(scrollViewer);
        }

        void gridHeaders_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool show = (bool)e.NewValue;
            
        }

        private void InitColumns()
        {
            // A single auto-height header row holds all header texts and splitters.
            gridHeaders.RowDefinitions.Add(new RowDefinition() {  Height = GridLength.Auto});
            AddColumn("Name");
        }

        private void AddColumn(string name)
        {
            // The filler has to stay last, so it is taken out before the new columns are added and
            // put back at the end.
            RemoveFix();

            ColumnDefinition col;
            // Every column after the first is preceded by an auto-width header column holding a
            // 2-pixel splitter for dragging the widths on either side. Trace for the second
            // column: columns is 1, the splitter goes to header column 1, the data to 2 and the
            // filler to 3.
            if(columns > 0)
            {
                col = new ColumnDefinition() { Width = GridLength.Auto};
                gridHeaders.ColumnDefinitions.Add(col);

                GridSplitter gs = new GridSplitter()
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Width = 2,
                    Background = Brushes.White,
                    ShowsPreview = true,
                };

                Grid.SetColumn(gs, 2 * columns -1);
                gridHeaders.Children.Add(gs);
            }

            // Name takes the remaining width (star); any other column starts at 150 pixels.
            if (name == "Name")
            {
                col = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) };
            }
            else
            {
                col = new ColumnDefinition() { Width = new GridLength(150) };
            }
            HeaderColumns[name] = col;
            gridHeaders.ColumnDefinitions.Add(col);

            TextBlock tb = new TextBlock() 
            {
                Text = name, 
                Background = (Brush)gridHeaders.FindResource("TableHeaderBackground"),
                TextAlignment = TextAlignment.Center
            };

            Grid.SetColumn(tb, 2 * columns);
            gridHeaders.Children.Add(tb);

            // The body column is added here, so a column found while a child is being read is
            // already in the body grid when DrawAllItems runs.
            AddBodyColumn(name);

            // The position is recorded before columns is incremented, so the first column gets
            // position 0.
            ColumnPositions[name] = columns;

            columns++;

            AddFix();
        }

        private void DisplayArtifact(TreeArtifact tart)
        {
            Artifact art = tart.MyArtifact;
            // A tree node without an artifact leaves the table as it was.
            if (art == null)
            {
                return;
            }
            Logging.Debug("Table: " + art.Name);

            // Rows and controls are removed here, but columns found for earlier artifacts stay.
            ClearGrid();
            IArtifactEnumerable children = Graph.GetConnected(art);

            if (children != null)
            {
                // Shows as many children as the pager attribute allows, taken by index from
                // tart.Children, while each relation type comes from the graph's connected
                // artifacts at the same index.
                int numChildren = ArtifactIconHelper.GetVisibleChildrenCount(art);
                
                // An exception stops the loop at the failing child, and the children read before
                // it are still drawn below.
                try
                {
                    for (int i=0; i < numChildren; i++)
                    {
                        string relation = children.GetRelationType(i) != null ? children.GetRelationType(i).Name : "Child";

                        DisplayItem(relation, tart.Children[i]);
                    }
                }
                catch(Exception ex)
                {
                    Logging.Error(ex);
                }
            }

            DrawAllItems();
            
        }

        private void AddFix()
        {
            scroll = new ColumnDefinition() { Width = new GridLength(SystemParameters.ScrollWidth) };
            gridHeaders.ColumnDefinitions.Add(scroll);

            scrollFix = new StackPanel
            {
                Width = SystemParameters.ScrollWidth,
                Background = (Brush)gridHeaders.FindResource("TableHeaderBackground")
            };
            // By now columns has been incremented, so 2 * columns - 1 is the header column just
            // added; with one data column that is index 1.
            Grid.SetColumn(scrollFix, 2 * columns - 1);
            
            gridHeaders.Children.Add(scrollFix);            
        }

        private void RemoveFix()
        {
            // There is nothing to remove before the first AddFix.
            if (scroll != null)
            {
                gridHeaders.Children.Remove(scrollFix);
                scrollFix = null;
                gridHeaders.ColumnDefinitions.Remove(scroll);
                scroll = null;
            }
        }

        private void ClearGrid()
        {
            itemControls.Clear();

            gridItems.Children.Clear();
            gridItems.RowDefinitions.Clear();
            gridItems.ColumnDefinitions.Clear();
            
            // Re-creates the body columns in position order by finding, for each index, the name
            // whose position it is. Each new column is bound to the same header column as before,
            // so widths dragged earlier carry over.
            for (int i = 0; i < ColumnPositions.Count; i++)
            {
                string columnName = PLinq.FirstOrDefault(ColumnPositions, x => x.Value == i).Key;
                AddBodyColumn(columnName);
            }
        }

        private void AddBodyColumn(string name)
        {
            ColumnDefinition bodyCol = new ColumnDefinition();
            var binding = new Binding("Width");
            // The body column's width follows the header column's Width, so dragging a splitter
            // resizes the body column too. HeaderColumns must already hold the name.
            binding.Source = HeaderColumns[name];
            bodyCol.SetBinding(ColumnDefinition.WidthProperty, binding);

            gridItems.ColumnDefinitions.Add(bodyCol);
        }

        private void DrawAllItems()
        {
            // rowOffset is the body row where the current child's main row starts.
            int rowOffset = 0;
            for (int j = 0; j < itemControls.Count; j++)
            {
                Dictionary<string, FrameworkElement> result = itemControls[j];
                int rows = 1;

                RowDefinition newRow = new RowDefinition() { Height = GridLength.Auto };
                gridItems.RowDefinitions.Add(newRow);
                
                // Each of Description and URL that the child has gets its own auto-height row in
                // column 0 below the main row. DisplayItem always adds a URL entry, so a child
                // takes at least two rows. With a description it takes three: main row at
                // rowOffset, Description at +1, URL at +2, and the next child starts at +3.
                foreach (string a_column in newRowAttribute)
                {
                    if (result.ContainsKey(a_column))
                    {
                        FrameworkElement frElement = result[a_column];

                        newRow = new RowDefinition() { Height = GridLength.Auto };
                        gridItems.RowDefinitions.Add(newRow);

                        Grid.SetRow(frElement, rowOffset + rows);
                        Grid.SetColumn(frElement, 0);
                        rows++;

                        gridItems.Children.Add(frElement);
                    }
                }

                // Every other entry, Name included, goes on the main row at its column's position.
                foreach (string column in ColumnPositions.Keys)
                {
                    if (!PLinq.Contains(newRowAttribute, column))
                    {
                        if (result.ContainsKey(column))
                        {
                            FrameworkElement frElement = result[column];

                            Grid.SetColumn(frElement, ColumnPositions[column]);
                            Grid.SetRow(frElement, rowOffset);

                            gridItems.Children.Add(frElement);
                        }
                        else
                        {
                            // A column the child has no value for gets a blank text without a
                            // tooltip, so every column of the row has a cell with the body
                            // background.
                            TextBlock tb = (TextBlock)CreateText(" ", false);

                            Grid.SetColumn(tb, ColumnPositions[column]);
                            Grid.SetRow(tb, rowOffset);
                            
                            gridItems.Children.Add(tb);
                        }
                    }
                }
                rowOffset += rows;

                
            }
        }

        private void ChangeBackground(FrameworkElement ctrl, int i)
        {
            // Even indexes get white and odd ones light gray. Only a Control, Panel or TextBlock
            // gets its Background set; any other element is left unchanged.
            bool even = i % 2 == 0;
            Brush brush = (even ? Brushes.White : Brushes.LightGray);

            if (ctrl is Control)
            {
                (ctrl as Control).Background = brush;
            }
            else if (ctrl is Panel)
            {
                (ctrl as Panel).Background = brush;
            }
            else if (ctrl is TextBlock)
            {
                (ctrl as TextBlock).Background = brush;
            }
        }

        private void DisplayItem(string relation, TreeArtifact item)
        {
            // Every child gets Name and URL entries, whatever its attributes.
            Dictionary<string, FrameworkElement> result = new Dictionary<string, FrameworkElement>();

            string name = "Name";
            result[name] = CreatePanel(item);

            string url = "URL";
            result[url] = CreateUrl(item.Uri);

            List<AttributeValue> attribs = Graph.GetAttributes(item.MyArtifact);
            if (attribs != null)
            {
                foreach (AttributeValue att in attribs)
                {
                    object value = att.Value;

                    // Null values and values whose text is empty are skipped and show as blank
                    // cells.
                    if (value != null && value.ToString() != "")
                    {
                        string key = att.Type.Name;

                        // Description and URL attributes get a read-only text box; a URL attribute
                        // replaces the link made from the child's Uri.
                        if (PLinq.Contains(newRowAttribute, key))
                        {
                            result[key] = CreateBigText(value.ToString());
                        }
                        else
                        {
                            // Other attributes are shown only if their type is visible in the UI.
                            // Dots are removed from the name to form the column key, so the column
                            // title has no dots.
                            if (att.Type.IsVisibleInUI)
                            {
                                key = key.Replace(".", "");
                                if (!ColumnPositions.ContainsKey(key))
                                {
                                    // The first child with a new attribute adds its column to the
                                    // whole table, and the children read before it get blank cells
                                    // there.
                                    AddColumn(key);
                                }

                                result[key] = CreateText(GetAttributeValueString(att));
                            }
                        }
                    }

                }
            }

            // Every control carries the child, which tb_MouseDown reads to report the click.
            foreach(FrameworkElement element in result.Values)
            {
                element.Tag = item;
            }

            itemControls.Add(result);
        }

        private static string GetAttributeValueString(AttributeValue attr)
        {
            object value = attr.Value;
            // Both null and the default DateTime value show as empty text; any other value uses
            // ToString.
            if (value == null)
            {
                return "";
            }
            if (value is DateTime)
            {
                DateTime date = (DateTime)value;
                if (date == new DateTime())
                {
                    return "";
                }
            }
            return value.ToString();
        }

        private FrameworkElement CreateUrl(string text)
        {
            TextBlock tb = new TextBlock
            {
                Text = text,
                Foreground = Brushes.Blue,
                HorizontalAlignment = HorizontalAlignment.Left,
                Cursor = System.Windows.Input.Cursors.Hand,
                ToolTip = text,
                Margin = new Thickness(0,0,0,10)
            };
            // A press of any mouse button on the link selects the child.
            tb.MouseDown += new MouseButtonEventHandler(tb_MouseDown);
            return tb;
        }

        void tb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // ClickCount is at least 1 for every press, so single and double clicks both act.
            if(e.ClickCount >= 1)
            {
                // The source may be the panel, its icon or its text, and all of them are tagged
                // with the child. An element whose Tag is not a TreeArtifact passes null on.
                FrameworkElement element = e.Source as FrameworkElement;
                if(element == null) return;

                TreeArtifact item = element.Tag as TreeArtifact;
                OnArtifactChanged(item, false);
            }
        }

        
        private FrameworkElement CreateBigText(string text)
        {
            // A read-only wrapping text box capped at two visible lines, with a white border that
            // blends into the white body.
            var result = new System.Windows.Controls.TextBox
            {
                Text = text,
                HorizontalAlignment = HorizontalAlignment.Left,
                MaxLines = 2,
            };

            result.IsReadOnly = true;
            result.TextWrapping = TextWrapping.Wrap;
            result.BorderBrush = Brushes.White;

            return result;
        }

        private FrameworkElement CreatePanel(TreeArtifact item)
        {
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            sp.Background = (Brush)gridHeaders.FindResource("TableBodyBackground");
            sp.Margin = new Thickness(0, 0, 2, 0);
            sp.Cursor = System.Windows.Input.Cursors.Hand;
            sp.MouseDown += new MouseButtonEventHandler(tb_MouseDown);

            Image icon = new Image() 
            { 
                Source = ArtifactIconHelper.GetIcon(item.MyArtifact),
                Width = 16,
                Tag = item,
            };
            sp.Children.Add(icon);

            // The icon and the text are tagged too, so the click handler finds the child whichever
            // of them is hit.
            FrameworkElement text = CreateText(item.Name);
            text.Tag = item;
            sp.Children.Add(text);

            return sp;
        }

        private FrameworkElement CreateText(string text)
        {
            // Plain cells show their full text as a tooltip.
            return CreateText(text, true);
        }

        private FrameworkElement CreateText(string text, bool showTooltip)
        {
            // The right margin of 2 leaves a gap between neighbouring cells.
            TextBlock tb = new TextBlock
            {
                Text = text,
                Background = (Brush)gridHeaders.FindResource("TableBodyBackground"),
                Margin = new Thickness(0, 0, 2, 0)
            };

            if (showTooltip)
            {
                tb.ToolTip = text;
            }

            return tb;
        }

        #region implementieren
        public override FrameworkElement ViewControl
        {
            get 
            {
                return pnlTable;
            }
        }

        public override void Update(TreeArtifact item, ElementUpdateArgs args)
        {
            // Redraws only when the updated node is the one shown; updates for other nodes are
            // ignored.
            if (item.Equals(TreeArtifact))
            {
                DisplayArtifact(item);
            }
        }

        protected override void TreeArtifactChanged(TreeArtifact newSelected, TreeArtifact oldSelected)
        {
            // The table is rebuilt before the base class handles the change.
            DisplayArtifact(newSelected);

            base.TreeArtifactChanged(newSelected, oldSelected);
        }

        protected override void InitDisplay()
        {
            // The base display is set up first; the name and the normal, highlight and pressed
            // icons are added after it.
            base.InitDisplay();

            myDisplay.DisplayName = "Table View";
            myDisplay.AddIcon("normal", ConvertToByteArray(Resources.table_view));
            myDisplay.AddIcon("highlight", ConvertToByteArray(Resources.table_view_h));
            myDisplay.AddIcon("pressed", ConvertToByteArray(Resources.table_view_t));
        }
        #endregion
    }
}
