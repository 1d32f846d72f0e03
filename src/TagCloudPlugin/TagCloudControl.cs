/*
 * Drives a word cloud for the artifact shown in the view and keeps a saved state per artifact.
 * SetState loads that state, copies its page depth and tag count into the shared settings and
 * pushes everything to the base control; SetState must run before anything reads the state field.
 * SetTag styles the incoming words, hands them to the base and redraws them, marking searched
 * words when highlighting is on. Slider and sort changes write both the state and the settings,
 * then save the state. Clicks, popup buttons and multi-selection turn words into searches or
 * address bar text.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Evderen.PExplorer.CloudPluginBase;
using Evderen.PExplorer.Core.Graph;
using Evderen.PExplorer.FrontendPlugin.CommonViews;
using Evderen.PExplorer.TagCloudPlugin.Properties;
using Evderen.PExplorer.TagCloudPlugin.CloudPluginBase.Utils;

namespace Evderen.PExplorer.TagCloudPlugin
{
    /// <summary>
    /// The tag cloud: shows the words of the viewed artifact after the per-artifact state (page
    /// depth, tag count, sort mode, popup), runs the word commands from the popup or a click, and
    /// puts Ctrl+clicked words into the address bar.
    /// </summary>
    internal class TagCloudControl : CloudControlBase, ICloudControl
    {
        /// <summary>
        /// These names are the keys Run looks up in settings.Commands and also the popup button
        /// tooltips, so changing one changes both.
        /// </summary>
        private const string AddCommand = "New extended search";
        private const string ExactCommand = "New search by this word";
        private const string ExcludeCommand = "Exclude word from new search";

        private readonly TagCloudArtifactView view;
        private readonly TagCloudSettings settings;
        private readonly PopupControl popupControl = new PopupControl();
        private readonly TCLegend legend;
        private TagCloudControlState state;
        /// <summary>
        /// The word the popup was last opened for; the popup buttons act on it.
        /// </summary>
        private CTag popupTag;

        /// <summary>
        /// The legend is created here and passed on, so the same instance goes to the base control
        /// and into the legend field.
        /// </summary>
        internal TagCloudControl(TagCloudArtifactView view)
            : this(view, new TagCloudSettings(view), new TCLegend())
        {
        }

        private TagCloudControl(TagCloudArtifactView view, TagCloudSettings settings, TCLegend legend)
            : base(legend, settings.PopupDelayTime)
        {
            this.view = view;
            this.settings = settings;
            this.legend = legend;
            FillLegend(legend, settings.ColorLookup, settings.DelicoiusTagClr, "Delicious tag", settings.SearchedTagBgClr, "Searched word");

            pageLabel.Text = "Pages Analyzed";
            pageSlider.bShift = 1;
            pageSlider.MinValue = 0;
            // SetMaxPageNumber later narrows this limit to the pages that are actually available.
            pageSlider.MaxValue = settings.MaxHtmlFetchDepth;
            tagSlider.MinValue = 0;
            tagSlider.MaxValue = settings.TagsUpperBound;

            popupControl.PlusTooltip = AddCommand;
            popupControl.MinusTooltip = ExcludeCommand;
            popupControl.EqualTooltip = ExactCommand;
            SetText(popupControl.bPlus, "+");
            SetText(popupControl.bMinus, "-");
            SetText(popupControl.bEqual, "=");
            popupControl.ButtonClicked += new PopupControl.SearchButtonClicked(popupControl_ButtonClicked);
            popup.Child = popupControl;
        }

        private void popupControl_ButtonClicked(object sender, PopupControl.ClickedButton btn)
        {
            // The popup is closed first, so it is gone even when Run finds no usable command.
            popup.IsOpen = false;
            switch (btn)
            {
                case PopupControl.ClickedButton.NewAdd: Run(AddCommand, popupTag); break;
                case PopupControl.ClickedButton.NewSub: Run(ExcludeCommand, popupTag); break;
                case PopupControl.ClickedButton.NewEqual: Run(ExactCommand, popupTag); break;
                // Any other button falls back to the configured default action, which is also what
                // a plain click runs.
                default: Run(TCSettings.Default.TCDefaultAction, popupTag); break;
            }
        }

        public CloudSettings CloudSettings
        {
            get { return settings; }
        }

        public void SetState(Artifact a, bool loading)
        {
            state = TagCloudControlState.GetStateFor(a);
            // Copying the saved counts into the settings means fetching and display use this
            // artifact's depth and limit.
            settings.HtmlFetchDepth = state.pageCount;
            settings.TagsLimit = state.tagCount;
            ApplyState(state.msgTitle, state.ldText, loading, state.pageSlider, state.pageCount, state.tagSlider, state.tagCount, state.sortMode);
            legend.Visibility = TCSettings.Default.ShowLegend ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SetTag(List<CTag> tags)
        {
            foreach (CTag t in tags)
            {
                // Each word is styled from the settings before the base control receives the list.
                t.ApplySettings(settings);
            }
            SetTags(tags);
            ShowTags();
        }

        private void ShowTags()
        {
            // true.Equals returns false for a null or non-boolean value, so only a real true turns
            // highlighting on.
            bool highlight = view.Highlight != null && true.Equals(view.Highlight.GetValue());
            foreach (CTag t in Tags)
            {
                // Other words get a null background, so a highlight from an earlier pass does not
                // stay.
                t.Background = highlight && settings.IsExceptionalWord(t.TagName) ? new SolidColorBrush(settings.SearchedTagBgClr) : null;
            }
            ShowTags(settings.TagsLimit, state.sortMode);
        }

        internal void OnArtifactChanged(Artifact newSelected, Artifact oldSelected)
        {
            // The outgoing artifact's state is saved before SetState replaces the field with the
            // new artifact's state.
            TagCloudControlState.SaveState(state);
            SetState(newSelected, true);
            ClearTags();
            ResetMultiselect();
        }

        internal void OnArtifactDeleted(Artifact a)
        {
            TagCloudControlState.ResetStateFor(a);
            // The cloud is only cleared when the deleted artifact is the one on display.
            if (a.Equals(view.Artifact))
            {
                ClearTags();
            }
        }

        internal void SetMaxPageNumber(int max, int loaded)
        {
            applying = true;
            // For example, with max 12 and a MaxHtmlFetchDepth of 5, the slider stops at 5.
            pageSlider.MaxValue = System.Math.Min(max, settings.MaxHtmlFetchDepth);
            pageSlider.Progress = loaded;
            applying = false;
        }

        protected override void RefreshView()
        {
            if (view.Artifact != null)
            {
                view.Refresh();
            }
        }

        protected override void SortChanged(SortOrder.Mode mode)
        {
            // The sort mode is saved at once and the words are redrawn in the new order.
            state.sortMode = mode;
            TagCloudControlState.SaveState(state);
            ShowTags();
        }

        protected override void PagesChanged(int value)
        {
            // The slider value goes to the settings, then to the state, and the state is saved.
            state.pageCount = settings.HtmlFetchDepth = value;
            TagCloudControlState.SaveState(state);
        }

        protected override void TagsChanged(int value)
        {
            state.tagCount = settings.TagsLimit = value;
            TagCloudControlState.SaveState(state);
        }

        protected override void TagClicked(CTag tag)
        {
            Run(TCSettings.Default.TCDefaultAction, tag);
        }

        protected override void TagHovered(CTag tag)
        {
            if (state.popupEnabled)
            {
                popupTag = tag;
                ShowPopup(tag);
            }
        }

        protected override void SelectionChanged(List<string> names)
        {
            // Multi-word entries are quoted: ["new york", "map"] becomes "new york" (in quotes)
            // followed by map.
            List<string> words = names.ConvertAll(n => n.Contains(" ") ? "\"" + n + "\"" : n);
            Artifact folder = ArtifactProcessor.FindSearchFolder(view.Artifact);
            // Desktop only when a search folder is found and it is of a desktop search type; with
            // no folder, the text goes to a web search.
            bool desktop = folder != null && Types.ArtifactTypes.IsDesktopSearch(folder.Type.Name);
            view.SetAddressBarText(string.Join(" ", words.ToArray()), false, desktop ? SearchType.DESKTOP : SearchType.WEB, false);
        }

        private void Run(string command, CTag tag)
        {
            TagCloudSearchCommand cmd;
            // Nothing happens when the tag is null, the name is not in settings.Commands, or the
            // command is disabled for the current artifact.
            if (tag != null && settings.Commands.TryGetValue(command, out cmd) && cmd.IsEnabledFor(view.Artifact))
            {
                // The command is given the word before it runs on the viewed artifact.
                cmd.Search = tag.TagName;
                cmd.ExecuteOn(view.Artifact);
            }
        }
    }
}
