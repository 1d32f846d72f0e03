/*
 * WPF user control that hosts a read-only Windows Forms RichTextBox showing the extracted text,
 * plus a message line, a search box and an open button. It passes link clicks and the open button
 * back to its PlainTextArtifactView, choosing the link action from the modifier keys held down.
 * When the shared Highlight property is on, every word of the nearest ancestor search query is
 * given a yellow background. The view switches the control between two states: SetMessage shows
 * the message and hides the text, and SetText does the reverse.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using forms = System.Windows.Forms;



namespace Evderen.PExplorer.OfficePlugin
{
    /// <summary>
    /// Interaction logic for PlainView.xaml
    /// </summary>
    partial class PlainView : UserControl
    {
        #region fields

        /// <summary>
        /// Characters that split the search query into separate words; each one acts as a
        /// single-character separator.
        /// </summary>
        const string delimeters = " \"\':;[{}]!@#$%^&*()_+|~`\\/?.,><\n\r\t";
        private forms.RichTextBox _rtb;
        readonly string _searchMessage = "Search in text";
        private PlainTextArtifactView _myArtifactView;

        #endregion

        #region ctor/init

        public PlainView(PlainTextArtifactView artifactView)
        {
            _myArtifactView = artifactView;
            InitializeComponent();
            // The toolbar stays off until SetText or EnableOnlyOpenButton turns it on.
            toolBar.IsEnabled = false;

            _rtb = new System.Windows.Forms.RichTextBox();
            windowsFormsHost.Child = _rtb;

            _rtb.ReadOnly = true;
            // HideSelection false keeps search matches visible even when focus is in the WPF
            // search box.
            _rtb.HideSelection = false;
            _rtb.DetectUrls = true;

            _rtb.LinkClicked += _rtb_LinkClicked;
            
            // Reading Highlight here creates the property on the view if it does not exist yet.
            _myArtifactView.Highlight.ValueChanged += Highlight_ValueChanged;
        }

        #endregion

        #region events
        void _rtb_LinkClicked(object sender, forms.LinkClickedEventArgs e)
        {
            // Ctrl is checked first, so Ctrl+Shift opens a background tab. Ctrl opens a tab
            // without switching to it, Shift opens one and switches to it, Alt uses the external
            // browser, and a plain click navigates in place.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                _myArtifactView.OpenLinkNewTab(e.LinkText, false);
            }
            else if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                _myArtifactView.OpenLinkNewTab(e.LinkText, true);
            }
            else if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
            {
                _myArtifactView.OpenDefaultBrowser(e.LinkText);
            }
            else
            {
                _myArtifactView.NavigateLink(e.LinkText);
            }
            
        }



        void Highlight_ValueChanged(Core.Plugins.Property property, object oldValue, object newValue)
        {
            // The cast assumes the property only ever holds a bool.
            var newValueBool = (bool)newValue;
            SetHighlight(newValueBool);
        }
        #endregion

        #region methods
        /// <summary>
        /// Sets highlight for searched text on/off.
        /// </summary>
        /// <param name="setOn"></param>
        private void SetHighlight(bool setOn)
        {
            // remember selection (important for return-key search)
            int selectionStart = _rtb.SelectionStart;
            int selectionLength = _rtb.SelectionLength;
            // All existing highlighting is cleared first by painting the whole text in the box's
            // background color, so turning the option off needs no further work.
            _rtb.SelectAll();
            _rtb.SelectionBackColor = _rtb.BackColor;

            if (setOn)
            {
                // The host is re-enabled only on the normal path; an exception during the search
                // would leave it disabled.
                windowsFormsHost.IsEnabled = false; // disabling user input while highlighting

                string query = GetSearchQuery(_myArtifactView.Artifact);
                // splitting to words
                string[] words = query.Split(delimeters.ToCharArray());

                // For example, the query "red car" splits into "red" and "car", and every
                // occurrence of each word is coloured, with overlaps allowed.
                var foundWords = FindWordsSelections(words);
                MarkupWords(foundWords);

                windowsFormsHost.IsEnabled = true;
            }

            // Selecting each match moved the caret, so the saved selection is put back for the
            // next Return-key search.
            _rtb.Select(selectionStart, selectionLength);
        }

        /// <summary>
        /// Returns search query from the artifact.
        /// Searches parent artifacts until finds search query.
        /// </summary>
        /// <param name="artifact"></param>
        /// <returns></returns>
        private static string GetSearchQuery(Core.Graph.Artifact artifact)
        {
            // Walks up the parent chain until it reaches a Query artifact and returns its name.
            // With no such ancestor it returns an empty string, which splits into one empty word
            // that finds nothing.
            if (artifact == null)
                return "";

            if (artifact.Type.Name == "EVDEREN::P-Navigator::Query")
                return artifact.Name;

            return GetSearchQuery(artifact.Parent);
        }

        /// <summary>
        /// Marks up found words.
        /// </summary>
        /// <param name="words"></param>
        private void MarkupWords(List<SelectionRegion> words)
        {
            foreach (var region in words)
            {
                _rtb.Select(region.Begin, region.Length);
                _rtb.SelectionBackColor = System.Drawing.Color.Yellow;
            }
        }

        /// <summary>
        /// Finds text positions for searched words.
        /// </summary>
        /// <param name="searchWords"></param>
        private List<SelectionRegion> FindWordsSelections(string[] searchWords)
        {
            // NoHighlight keeps Find from changing the selection while positions are being
            // collected. Each match restarts the search just past itself, so matches never overlap
            // within a word.
            List<SelectionRegion> foundPositions = new List<SelectionRegion>();
            int pos;
            foreach (var word in searchWords)
            {
                pos = 0;
                // Find started at the end of the text searches all of it again; an empty word never moves pos
                while (word.Length > 0 && pos < _rtb.TextLength)
                {
                    pos = _rtb.Find(word, pos, forms.RichTextBoxFinds.NoHighlight);
                    if (pos < 0) break;
                    foundPositions.Add(new SelectionRegion(pos, word.Length));
                    pos += word.Length;
                }
            }
            return foundPositions;
        }

        /// <summary>
        /// Set up text for view.
        /// </summary>
        /// <param name="text"></param>
        public void SetText(string text)
        {
            // Any highlighting is applied after the new text is in place, because setting Text
            // drops earlier formatting.
            _rtb.Text = text;
            // applying highlight inside document if nessesary
            if ((bool)_myArtifactView.Highlight.GetValue())
                SetHighlight(true);

            toolBar.IsEnabled = true;
            tbSearch.IsEnabled = true;
            // This reverses the state set by SetMessage.
            SetTextBoxVisible(true);
        }

        public void SetMessage(string text)
        {
            tbMessage.Text = text;
            toolBar.IsEnabled = false;
            SetTextBoxVisible(false);
        }

        public void EnableOnlyOpenButton()
        {
            // The toolbar is enabled but search is disabled, so only the open button is usable.
            toolBar.IsEnabled = true;
            tbSearch.IsEnabled = false;
        }

        private void SetTextBoxVisible(bool visible)
        {
            if (visible)
            {
                tbMessage.Visibility = Visibility.Hidden;
                windowsFormsHost.Visibility = Visibility.Visible;
            }
            else
            {
                tbMessage.Visibility = Visibility.Visible;
                windowsFormsHost.Visibility = Visibility.Hidden;
            }
        }

        private void RestoreSearchString()
        {
            tbSearch.Foreground = System.Windows.Media.Brushes.Gray;
            tbSearch.Text = _searchMessage;
        }

        private void FindNext(string word)
        {
            if (string.IsNullOrEmpty(word))
                return;

            // With no selection the search starts at the beginning. Otherwise it starts just past
            // the current selection; for "ab ab" with 0..2 selected it starts at 2 and finds 3.
            int startPos = _rtb.SelectionLength == 0 ? 0 : _rtb.SelectionStart + _rtb.SelectionLength;
            if (!FindNextWord(word, startPos))
            {
                // When nothing is found after the selection, the search wraps once to the start.
                FindNextWord(word, 0);
            }
        }

        private bool FindNextWord(string word, int position)
        {
            // The match is selected explicitly, and because HideSelection is off it stays visible.
            int pos = _rtb.Find(word, position, forms.RichTextBoxFinds.None);
            if (pos != -1)
            {
                _rtb.SelectionStart = pos;
                _rtb.SelectionLength = word.Length;
                return true;
            }
            return false;
        }

        private class SelectionRegion
        {
            public SelectionRegion(int begin, int length)
            {
                Begin = begin;
                Length = length;
            }

            public SelectionRegion()
            {
                Begin = 0;
                Length = 0;
            }

            public int Begin { get; set; }
            public int Length { get; set; }
        }

        #endregion

        #region UI_events

        private void tbSearch_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // An empty box gets its grey placeholder back when focus leaves.
            if (tbSearch.Text == "" || tbSearch.Text == _searchMessage)
                RestoreSearchString();
        }

        private void tbSearch_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The placeholder is cleared only when it is still showing, so text the user typed
            // survives a return of focus.
            if (tbSearch.Text == _searchMessage)
            {
                tbSearch.Foreground = Brushes.Black;
                tbSearch.Text = "";
            }
        }

        private void tbSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                FindNext(tbSearch.Text);
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _myArtifactView.LaunchDocumentInDefaultApplicaiton();
        }

        #endregion


        public delegate void DefaultBroserHandlerHandler();
        public event DefaultBroserHandlerHandler LaunchDefaultBrowser;
    }
}
