/*
 * Builds its settings, legend, sliders and four-button popup in the constructor. Per-artifact
 * state is loaded in SetState and written back through ServerCloudState.SaveState whenever the
 * sort mode, page count or tag count changes, and again before the viewed artifact changes.
 * SetState must run before SetTag or a sort change, because both read state.sortMode. A size
 * definition has two steps: DefineSize records the server artifact against its tag in Lookup and
 * starts loading it, and ProcessSizeDefinitionArtifact later looks that tag up again to apply the
 * result count.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Evderen.PExplorer.CloudPluginBase;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.TagCloudPlugin;
using Evderen.PExplorer.TagCloudPlugin.Properties;
using Evderen.PExplorer.TagCloudPlugin.CloudPluginBase.Utils;

namespace Evderen.PExplorer.ServerCloudPlugin
{
    /// <summary>
    /// The server cloud: shows the servers of the viewed artifact after the per-artifact state,
    /// runs the server commands from the popup or a click, puts Ctrl+clicked servers into the
    /// address bar as site: terms, and sizes a server by the result count of a site: search
    /// (the tag's context menu).
    /// </summary>
    internal class ServerCloudControl : CloudControlBase, ICloudControl
    {
        /// <summary>
        /// These strings are both the popup tooltips and the keys that Run looks up in
        /// Settings.Commands. A command missing from that dictionary is ignored silently.
        /// </summary>
        private const string AddCommand = "Add server to search";
        private const string ExcludeCommand = "Exclude server from search";
        private const string OneCommand = "Search on one server";
        private const string OpenCommand = "Go to Web-Site";

        private readonly ServerCloudArtifactView view;
        private readonly ViewPopupControl popupControl = new ViewPopupControl();
        private ServerCloudState state;
        /// <summary>
        /// The most recently hovered tag; the popup buttons act on it.
        /// </summary>
        private CTag popupTag;

        internal ServerCloudControl(ServerCloudArtifactView view)
            : this(view, new ServerCloudSettings(view), new SCLegend())
        {
        }

        /// <summary>
        /// Settings and legend are created by the public constructor and passed in, so that
        /// settings.PopupDelayTime is available for the base call.
        /// </summary>
        private ServerCloudControl(ServerCloudArtifactView view, ServerCloudSettings settings, SCLegend legend)
            : base(legend, settings.PopupDelayTime)
        {
            this.view = view;
            Settings = settings;
            Lookup = new TagLookup();
            FillLegend(legend, settings.ColorLookup);

            pageSlider.bShift = 1;
            pageSlider.MinValue = 0;
            // This is the upper bound; UpdateProgress can lower it to the number of pages actually
            // available.
            pageSlider.MaxValue = settings.MaxPagesFetchDepth;
            tagSlider.MinValue = 0;
            tagSlider.MaxValue = settings.TagsUpperBound;

            popupControl.PlusTooltip = AddCommand;
            popupControl.MinusTooltip = ExcludeCommand;
            popupControl.EqualTooltip = OneCommand;
            popupControl.ViewTooltip = OpenCommand;
            SetText(popupControl.bPlus, "+");
            SetText(popupControl.bMinus, "-");
            SetText(popupControl.bEqual, "=");
            SetText(popupControl.bView, "Go");
            popupControl.ButtonClicked += new ViewPopupControl.SearchButtonClicked(popupControl_ButtonClicked);
            popup.Child = popupControl;
        }

        /// <summary>
        /// The popup closes before the command runs. Any button other than the four named ones
        /// falls back to the user's default server action.
        /// </summary>
        private void popupControl_ButtonClicked(object sender, ViewPopupControl.ClickedButton btn)
        {
            popup.IsOpen = false;
            switch (btn)
            {
                case ViewPopupControl.ClickedButton.NewAdd: Run(AddCommand, popupTag); break;
                case ViewPopupControl.ClickedButton.NewSub: Run(ExcludeCommand, popupTag); break;
                case ViewPopupControl.ClickedButton.NewEqual: Run(OneCommand, popupTag); break;
                case ViewPopupControl.ClickedButton.View: Run(OpenCommand, popupTag); break;
                default: Run(SCSettings.Default.SCDefaultrAction, popupTag); break;
            }
        }

        internal ServerCloudSettings Settings { get; private set; }

        internal TagLookup Lookup { get; private set; }

        public DispatcherTimer tRefresh
        {
            get { return RefreshTimer; }
        }

        public CloudSettings CloudSettings
        {
            get { return Settings; }
        }

        /// <summary>
        /// Page and tag counts are copied into Settings before ApplyState, so the cloud and the
        /// sliders start from the same saved values.
        /// </summary>
        public void SetState(Artifact a, bool loading)
        {
            state = ServerCloudState.GetStateFor(a);
            Settings.PagesFetchDepth = state.pagesCount;
            Settings.TagsLimit = state.tagCount;
            pageLabel.Text = state.pagesText;
            ApplyState(state.msgTitle, state.ldText, loading, state.pagesVisible, state.pagesCount, Visibility.Visible, state.tagCount, state.sortMode);
        }

        /// <summary>
        /// Every tag must be a ServerCloudTag, or the cast throws. Because tag is declared inside
        /// the loop body, each menu handler captures its own tag rather than the last one.
        /// </summary>
        public void SetTag(List<CTag> tags)
        {
            foreach (CTag t in tags)
            {
                t.ApplySettings(Settings);
                ServerCloudTag tag = (ServerCloudTag)t;
                MenuItem define = new MenuItem { Header = "Define size by a site: search" };
                define.Click += delegate { DefineSize(tag); };
                tag.ContextMenu = new ContextMenu { Items = { define } };
            }
            SetTags(tags);
            ShowTags(Settings.TagsLimit, state.sortMode);
        }

        /// <summary>
        /// The outgoing state is saved before SetState replaces the field. Clearing Lookup stops
        /// pending size loads for the old artifact from matching tags.
        /// </summary>
        internal void OnArtifactChanged(Artifact newSelected, Artifact oldSelected)
        {
            ServerCloudState.SaveState(state);
            Lookup.Clear();
            SetState(newSelected, true);
            ClearTags();
            ResetMultiselect();
        }

        /// <summary>
        /// Example: with 500 pages in total and a depth limit of 100 the slider maximum is 100,
        /// while with 30 pages in total it is 30. The applying flag is set around both slider
        /// updates.
        /// </summary>
        internal void UpdateProgress(int total, int fetched)
        {
            applying = true;
            pageSlider.MaxValue = System.Math.Min(total, Settings.MaxPagesFetchDepth);
            pageSlider.Progress = fetched;
            applying = false;
        }

        /// <summary>
        /// Nothing happens when the view cannot make an artifact for the server name. An existing
        /// Lookup entry keeps its first tag, yet loading is started again on each request.
        /// </summary>
        private void DefineSize(ServerCloudTag tag)
        {
            Artifact art = view.CreateServerArtifact(tag.TagName);
            if (art == null) return;

            if (!Lookup.HasEntry(art))
            {
                Lookup.AddEntry(art, tag);
            }
            view.StartLoading(art);
        }

        /// <summary>
        /// Gives the shown tag of a loaded site: search the search's result count as its
        /// frequency, then sizes the cloud again.
        /// </summary>
        internal void ProcessSizeDefinitionArtifact(Artifact a, bool loaded)
        {
            // Returns early for an artifact not registered in Lookup, one without children, or an
            // empty cloud, which also protects Max and Min from an empty list.
            ServerCloudTag defined = Lookup.GetTag(a);
            if (defined == null || a.Children == null || Tags.Count == 0) return;

            foreach (CTag t in Tags)
            {
                if (t.TagName == defined.TagName)
                {
                    // The frequency becomes the site: search's result count, taken as its number
                    // of child artifacts.
                    t.Frequency = a.Children.Count;
                    t.ToolTip = a.Children.Count + " pages";
                    ((ServerCloudTag)t).SizeDefined = true;
                }
            }
            // Example: frequencies 3, 10 and 42 give a minimum of 3 and a maximum of 42, and every
            // tag is then rescaled against that new range.
            Settings.MaxFrequency = Tags.Max(t => t.Frequency);
            Settings.MinFrequency = Tags.Min(t => t.Frequency);
            foreach (CTag t in Tags)
            {
                t.ApplySettings(Settings);
            }
            ShowTags(Settings.TagsLimit, state.sortMode);
        }

        /// <summary>
        /// With no artifact in view, a timer tick does nothing.
        /// </summary>
        protected override void RefreshView()
        {
            if (view.Artifact != null)
            {
                view.Refresh();
            }
        }

        protected override void SortChanged(SortOrder.Mode mode)
        {
            state.sortMode = mode;
            ServerCloudState.SaveState(state);
            ShowTags(Settings.TagsLimit, state.sortMode);
        }

        protected override void PagesChanged(int value)
        {
            // The single value updates both the live settings and the saved state.
            state.pagesCount = Settings.PagesFetchDepth = value;
            ServerCloudState.SaveState(state);
        }

        protected override void TagsChanged(int value)
        {
            state.tagCount = Settings.TagsLimit = value;
            ServerCloudState.SaveState(state);
        }

        /// <summary>
        /// A plain click runs the default action from the user settings, not a fixed command.
        /// </summary>
        protected override void TagClicked(CTag tag)
        {
            Run(SCSettings.Default.SCDefaultrAction, tag);
        }

        protected override void TagHovered(CTag tag)
        {
            popupTag = tag;
            ShowPopup(tag);
        }

        /// <summary>
        /// Example: the selection ["a.com", "b.org"] gives "site:a.com OR site:b.org", and an empty
        /// selection gives "".
        /// </summary>
        protected override void SelectionChanged(List<string> names)
        {
            view.SetAddressBarText(string.Join(" OR ", names.ConvertAll(n => "site:" + n).ToArray()), false, false);
        }

        private void Run(string command, CTag tag)
        {
            TagCloudSearchCommand cmd;
            if (tag != null && Settings.Commands.TryGetValue(command, out cmd))
            {
                // The shared command object is reused, so Search is overwritten before every run.
                // The open command receives the server's URI, and the others receive the tag name.
                cmd.Search = cmd is OpenServerCommand ? ((ServerCloudTag)tag).ActualURI : tag.TagName;
                cmd.ExecuteOn(view.Artifact);
            }
        }
    }
}
