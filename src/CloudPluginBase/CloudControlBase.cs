/*
 * Builds the shared frame of a cloud view: a header with the title and sort box, a scrollable wrap
 * panel of tags under a loading text, and a footer with the page and tag sliders and the legend.
 * User input reaches subclasses only through the abstract hooks. The applying flag stops
 * ApplyState's own writes to the sliders and sort box from calling those hooks back. Slider moves
 * call their hook at once but defer RefreshView through the one-shot refresh timer, while becoming
 * visible refreshes directly. SetTags wires the tags and ShowTags lays them out, underlining the
 * names kept in the multiselect list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Evderen.PExplorer.FrontendPlugin.CommonViews;
using Evderen.PExplorer.FrontendPlugin.TagCloudPlugin;
using Evderen.PExplorer.TagCloudPlugin.CloudPluginBase.Utils;

namespace Evderen.PExplorer.CloudPluginBase
{
    /// <summary>
    /// What the tag cloud and server cloud controls share: the title, the sort box, the tags in a
    /// wrap panel under a loading text, the page and tag sliders, the legend, a popup shown after
    /// hovering a tag, Ctrl+click multiselect, Save As (PNG) and the refresh timer. A slider change
    /// (re)starts the timer, and its tick, like the control becoming visible, refreshes the view.
    /// </summary>
    internal abstract class CloudControlBase : UserControl
    {
        /// <summary>
        /// FillLegend pairs these labels by index with its date colours, so ages[0] is labelled
        /// "Last week" and ages[4] "Older".
        /// </summary>
        private static readonly string[] ageLabels = { "Last week", "Last month", "Last quarter", "Last year", "Older" };

        protected readonly TextBlock title = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(4), TextTrimming = TextTrimming.CharacterEllipsis };
        protected readonly TextBlock loadingText = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, FontSize = 16 };
        protected readonly TextBlock pageLabel = new TextBlock { Width = 110, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
        protected readonly ProgressSlider pageSlider = new ProgressSlider { SliderWidth = 200 };
        protected readonly ProgressSlider tagSlider = new ProgressSlider { SliderWidth = 200 };
        /// <summary>
        /// StaysOpen false closes the popup when the user clicks elsewhere; Top places it above the
        /// PlacementTarget that ShowPopup sets.
        /// </summary>
        protected readonly Popup popup = new Popup { StaysOpen = false, Placement = PlacementMode.Top };
        /// <summary>True while the code (not the user) sets the sliders or the sort box.</summary>
        protected bool applying;

        private readonly ComboBox sortBox = new ComboBox { Margin = new Thickness(4), MinWidth = 120 };
        private readonly WrapPanel tagsPanel = new WrapPanel { Background = Brushes.White };
        private readonly StackPanel pageRow, tagRow;
        /// <summary>
        /// Delays TagHovered by popupDelay ms. Each MouseEnter restarts it and MouseLeave stops it,
        /// so the hook fires only when the pointer rests on one tag for the full delay.
        /// </summary>
        private readonly DispatcherTimer hoverTimer = new DispatcherTimer();
        /// <summary>
        /// Holds names rather than CTag objects, so the selection outlives SetTags replacing the
        /// tags; only ResetMultiselect empties it.
        /// </summary>
        private readonly List<string> selected = new List<string>();
        private List<CTag> tags = new List<CTag>();
        private CTag hovered;

        protected CloudControlBase(UIElement legend, int popupDelay)
        {
            // Each tick stops the timer first, which makes it one-shot. IsEnabled is therefore
            // true only while a refresh is pending, and the artifact view's queue waits on exactly
            // that.
            RefreshTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(800) };
            RefreshTimer.Tick += delegate { RefreshTimer.Stop(); RefreshView(); };
            hoverTimer.Interval = TimeSpan.FromMilliseconds(popupDelay);
            hoverTimer.Tick += delegate { hoverTimer.Stop(); if (hovered != null) TagHovered(hovered); };

            // The items are the display strings of each mode in enum order, and the handler maps
            // the chosen string back with StringToMode. A null selection is ignored.
            foreach (SortOrder.Mode m in Enum.GetValues(typeof(SortOrder.Mode)))
            {
                sortBox.Items.Add(SortOrder.ModeToString(m));
            }
            sortBox.SelectionChanged += delegate { if (!applying && sortBox.SelectedItem != null) SortChanged(SortOrder.StringToMode((string)sortBox.SelectedItem)); };

            foreach (ProgressSlider s in new[] { pageSlider, tagSlider })
            {
                SetImage(s.bMinus, TagCloudResource.ArrowSub);
                SetImage(s.bPlus, TagCloudResource.ArrowAdd);
                // "{0:0}" shows the slider value rounded to a whole number.
                s.AutoToolTipFormat = "{0:0}";
            }
            // The cast truncates, so 12.7 reaches PagesChanged as 12. The hook runs at once, and
            // the view refresh waits until the sliders have been still for the timer interval.
            pageSlider.SliderValueChanged += delegate { if (!applying) { PagesChanged((int)pageSlider.SliderValue); RestartRefresh(); } };
            tagSlider.SliderValueChanged += delegate { if (!applying) { TagsChanged((int)tagSlider.SliderValue); RestartRefresh(); } };
            pageRow = new StackPanel { Orientation = Orientation.Horizontal, Children = { pageLabel, pageSlider } };
            tagRow = new StackPanel { Orientation = Orientation.Horizontal, Children = { new TextBlock { Text = "Tags", Width = 110, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) }, tagSlider } };

            // Dock order matters. The sort box is docked right before the title, so the title gets
            // the remaining width and trims with an ellipsis. The header goes on top and the
            // footer at the bottom, and the center, added last, fills what is left.
            DockPanel header = new DockPanel();
            DockPanel.SetDock(sortBox, Dock.Right);
            header.Children.Add(sortBox);
            header.Children.Add(title);
            StackPanel footer = new StackPanel { Children = { pageRow, tagRow, legend } };
            // Both children share one grid cell, so the loading text is drawn over the scroll
            // viewer.
            Grid center = new Grid { Children = { new ScrollViewer { Content = tagsPanel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto }, loadingText } };
            DockPanel root = new DockPanel();
            DockPanel.SetDock(header, Dock.Top);
            DockPanel.SetDock(footer, Dock.Bottom);
            root.Children.Add(header);
            root.Children.Add(footer);
            root.Children.Add(center);
            Content = root;

            // A view processes nothing while hidden, so it catches up when shown.
            IsVisibleChanged += delegate { if (IsVisible) RefreshView(); };
        }

        public DispatcherTimer RefreshTimer { get; private set; }

        public bool IsControlVisible
        {
            get { return IsVisible; }
        }

        protected abstract void RefreshView();
        protected abstract void SortChanged(SortOrder.Mode mode);
        protected abstract void PagesChanged(int value);
        protected abstract void TagsChanged(int value);
        protected abstract void TagClicked(CTag tag);
        protected abstract void TagHovered(CTag tag);
        /// <summary>Gets the names of the selected tags, in the order they were picked.</summary>
        protected abstract void SelectionChanged(List<string> names);

        /// <summary>
        /// Stop then Start resets the interval. Calls at 0, 500 and 900 ms therefore give one
        /// refresh at 1700 ms.
        /// </summary>
        protected void RestartRefresh()
        {
            RefreshTimer.Stop();
            RefreshTimer.Start();
        }

        /// <summary>
        /// Shows the state of the viewed artifact: title, loading text, slider positions and sort mode.
        /// </summary>
        protected void ApplyState(string msgTitle, string ldText, bool loading, Visibility pages, int pageCount, Visibility tagsVisible, int tagCount, SortOrder.Mode mode)
        {
            // Setting SliderValue and SelectedItem raises their change events. The flag makes
            // those handlers skip PagesChanged, TagsChanged and SortChanged, so showing a state is
            // not mistaken for a user edit.
            applying = true;
            title.Text = msgTitle;
            loadingText.Text = ldText;
            loadingText.Visibility = loading ? Visibility.Visible : Visibility.Collapsed;
            pageRow.Visibility = pages;
            pageSlider.SliderValue = pageCount;
            tagRow.Visibility = tagsVisible;
            tagSlider.SliderValue = tagCount;
            // This works because the box items are the same ModeToString strings, compared by
            // string equality.
            sortBox.SelectedItem = SortOrder.ModeToString(mode);
            applying = false;
        }

        /// <summary>
        /// Stores the list and wires each tag's mouse events; ShowTags adds the tags to the panel.
        /// </summary>
        protected void SetTags(List<CTag> newTags)
        {
            tags = newTags;
            foreach (CTag tag in tags)
            {
                // Each handler captures its own tag through this local.
                CTag t = tag;
                t.Margin = new Thickness(4, 2, 4, 2);
                t.VerticalAlignment = VerticalAlignment.Center;
                t.Cursor = Cursors.Hand;
                t.MouseEnter += delegate { hovered = t; hoverTimer.Stop(); hoverTimer.Start(); };
                t.MouseLeave += delegate { hoverTimer.Stop(); };
                t.MouseLeftButtonUp += delegate { Clicked(t); };
            }
        }

        /// <summary>
        /// Lays out the limit most frequent tags in the given order.
        /// </summary>
        protected void ShowTags(int limit, SortOrder.Mode mode)
        {
            tagsPanel.Children.Clear();
            loadingText.Visibility = Visibility.Collapsed;
            // The limit picks the most frequent tags before the chosen order is applied. With
            // limit 3 and frequencies 9, 7, 5, 2, the tags 9, 7 and 5 stay, and AlphUp then orders
            // only those by name. A mode without a case keeps the frequency-descending order.
            IEnumerable<CTag> shown = tags.OrderByDescending(t => t.Frequency).Take(limit);
            switch (mode)
            {
                case SortOrder.Mode.AlphUp: shown = shown.OrderBy(t => t.TagName); break;
                case SortOrder.Mode.AlphDown: shown = shown.OrderByDescending(t => t.TagName); break;
                case SortOrder.Mode.FreqUp: shown = shown.OrderBy(t => t.Frequency); break;
                case SortOrder.Mode.FreqDown: shown = shown.OrderByDescending(t => t.Frequency); break;
                case SortOrder.Mode.DateUp: shown = shown.OrderBy(t => t.Date); break;
                case SortOrder.Mode.DateDown: shown = shown.OrderByDescending(t => t.Date); break;
            }
            foreach (CTag t in shown)
            {
                // The underline is worked out from names on every layout, because the tag objects
                // may be new since the selection was made.
                t.TextDecorations = selected.Contains(t.TagName) ? TextDecorations.Underline : null;
                tagsPanel.Children.Add(t);
            }
        }

        protected List<CTag> Tags
        {
            get { return tags; }
        }

        public void ClearTags()
        {
            // The popup may be anchored to a tag that is about to be removed. The selected names
            // are kept.
            popup.IsOpen = false;
            tags = new List<CTag>();
            tagsPanel.Children.Clear();
        }

        public void ResetMultiselect()
        {
            selected.Clear();
            foreach (CTag t in tags)
            {
                t.TextDecorations = null;
            }
        }

        private void Clicked(CTag t)
        {
            // A plain click goes to TagClicked and leaves the selection alone.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
            {
                TagClicked(t);
                return;
            }
            // Remove returns false when the name is absent, and then it is added. A second
            // Ctrl+click on "a" therefore unselects it.
            if (!selected.Remove(t.TagName))
            {
                selected.Add(t.TagName);
            }
            t.TextDecorations = selected.Contains(t.TagName) ? TextDecorations.Underline : null;
            SelectionChanged(selected);
        }

        protected void ShowPopup(CTag tag)
        {
            popup.PlacementTarget = tag;
            popup.IsOpen = true;
        }

        /// <summary>
        /// Writes the shown cloud to a PNG file the user picks.
        /// </summary>
        public void SaveAs()
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog { Filter = "PNG image (*.png)|*.png", DefaultExt = ".png" };
            if (dlg.ShowDialog() != true) return;

            // The panel is rasterised at its laid-out size and 96 DPI, one pixel per
            // device-independent unit. Ceiling rounds 250.3 up to 251. Max(1, …) keeps the bitmap
            // at least 1×1 when the panel has not been laid out and its size is 0.
            RenderTargetBitmap bmp = new RenderTargetBitmap(Math.Max(1, (int)Math.Ceiling(tagsPanel.ActualWidth)),
                Math.Max(1, (int)Math.Ceiling(tagsPanel.ActualHeight)), 96, 96, PixelFormats.Pbgra32);
            bmp.Render(tagsPanel);
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bmp));
            // File.Create replaces any existing file at the chosen path.
            using (FileStream fs = File.Create(dlg.FileName))
            {
                encoder.Save(fs);
            }
        }

        /// <summary>
        /// Gives a popup button a text in all its states.
        /// </summary>
        protected static void SetText(ImagedButton b, string text)
        {
            // The chained assignment stores the same string under all three state keys.
            b.Resources["normal"] = b.Resources["highlighted"] = b.Resources["pressed"] = text;
            b.Content = text;
            b.MinWidth = 22;
        }

        private static void SetImage(ImagedButton b, byte[] png)
        {
            BitmapImage bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.StreamSource = new MemoryStream(png);
            bmp.EndInit();
            // One 16×16 image decoded from the PNG bytes serves all three button states.
            Image img = new Image { Source = bmp, Width = 16, Height = 16 };
            b.NormalState = img;
            b.HighlightedState = img;
            b.PressedState = img;
        }

        /// <summary>
        /// Fills the legend's border with the date colours, then the extra entries.
        /// </summary>
        protected static void FillLegend(UserControl legend, Color[] ages, params object[] extra)
        {
            WrapPanel key = new WrapPanel { Margin = new Thickness(4) };
            // extra is a flat list of (Color, string) pairs. With five age colours and extra {Red,
            // "Searched"}, the loop runs six times and the sixth entry reads extra[0] and
            // extra[1]. The integer division drops an odd trailing item.
            for (int i = 0; i < ages.Length + extra.Length / 2; i++)
            {
                Color c = i < ages.Length ? ages[i] : (Color)extra[(i - ages.Length) * 2];
                string label = i < ages.Length ? ageLabels[i] : (string)extra[(i - ages.Length) * 2 + 1];
                key.Children.Add(new Rectangle { Width = 10, Height = 10, Fill = new SolidColorBrush(c), Margin = new Thickness(6, 0, 2, 0) });
                key.Children.Add(new TextBlock { Text = label });
            }
            ((Border)legend.Content).Child = key;
        }
    }
}
