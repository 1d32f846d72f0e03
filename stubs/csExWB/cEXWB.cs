// Small replacement standing in for the csExWB extended web browser control (class cEXWB, its
// event arguments and delegates, IfacesEnumsStructsClasses.TextSizeWB). It hands the work on to
// the WinForms WebBrowser: navigation, document text and title, events, Stop, Refresh, Save As,
// text size (zoom command of the browser) and find-and-highlight (text ranges of the document).
// RefreshEnd, DownloadComplete, AllowFocusChange and ScriptError have no WebBrowser counterpart
// and are not raised; the option key path handler and UseInternalDownloadManager are kept unused.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace IfacesEnumsStructsClasses
{
    public enum TextSizeWB
    {
        Smallest = 0,
        Smaller = 1,
        Medium = 2,
        Larger = 3,
        Largest = 4
    }
}

namespace csExWB
{
    public delegate void GetOptionKeyPathEventHandler(object sender, GetOptionKeyPathEventArgs e);
    public delegate void DocumentCompleteEventHandler(object sender, DocumentCompleteEventArgs e);
    public delegate void FileDownloadEventHandler(object sender, FileDownloadEventArgs e);
    public delegate void NavigateComplete2EventHandler(object sender, NavigateComplete2EventArgs e);
    public delegate void StatusTextChangeEventHandler(object sender, StatusTextChangeEventArgs e);
    public delegate void NewWindow3EventHandler(object sender, NewWindow3EventArgs e);
    public delegate void RefreshEndEventHandler(object sender);
    public delegate void DownloadCompleteEventHandler(object sender);
    public delegate void AllowFocusChangeEventHandler(object sender, AllowFocusChangeEventArgs e);
    public delegate void ScriptErrorEventHandler(object sender, ScriptErrorEventArgs e);

    public class GetOptionKeyPathEventArgs : EventArgs
    {
        public string keypath;
        public bool handled;
    }

    public class DocumentCompleteEventArgs : EventArgs
    {
        public string url;
    }

    public class FileDownloadEventArgs : EventArgs
    {
        public bool Cancel;
    }

    public class NavigateComplete2EventArgs : EventArgs
    {
        public string url;
    }

    public class StatusTextChangeEventArgs : EventArgs
    {
        public string text;
    }

    public class NewWindow3EventArgs : EventArgs
    {
        public bool Cancel;
        public string url;
    }

    public class AllowFocusChangeEventArgs : EventArgs
    {
        public bool Cancel;
    }

    public class ScriptErrorEventArgs : EventArgs
    {
        public bool continueScripts;
    }

    public class cEXWB : UserControl
    {
        private const int OLECMDID_ZOOM = 19;
        private const int OLECMDEXECOPT_DONTPROMPTUSER = 2;

        private readonly WebBrowser browser = new WebBrowser();
        private IfacesEnumsStructsClasses.TextSizeWB textSize = IfacesEnumsStructsClasses.TextSizeWB.Medium;

        public event DocumentCompleteEventHandler DocumentComplete;
        public event FileDownloadEventHandler FileDownload;
        public event NavigateComplete2EventHandler NavigateComplete2;
        public event StatusTextChangeEventHandler StatusTextChange;
        public event NewWindow3EventHandler NewWindow3;
        public event RefreshEndEventHandler RefreshEnd;
        public event DownloadCompleteEventHandler DownloadComplete;
        public event AllowFocusChangeEventHandler AllowFocusChange;
        public event ScriptErrorEventHandler ScriptError;

        public cEXWB()
        {
            browser.Dock = DockStyle.Fill;
            Controls.Add(browser);
            browser.DocumentCompleted += browser_DocumentCompleted;
            browser.Navigated += browser_Navigated;
            browser.StatusTextChanged += browser_StatusTextChanged;
            browser.NewWindow += browser_NewWindow;
            browser.FileDownload += browser_FileDownload;
        }

        public cEXWB(GetOptionKeyPathEventHandler optionKeyPath)
            : this()
        {
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UseInternalDownloadManager { get; set; }

        public string LocationUrl
        {
            get { return UrlText(browser.Url); }
        }

        public string DocumentSource
        {
            get { return browser.DocumentText; }
        }

        public string DocumentTitle
        {
            get { return browser.DocumentTitle; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IfacesEnumsStructsClasses.TextSizeWB TextSize
        {
            get { return textSize; }
            set
            {
                textSize = value;
                if (browser.ActiveXInstance != null)
                    ((dynamic)browser.ActiveXInstance).ExecWB(OLECMDID_ZOOM, OLECMDEXECOPT_DONTPROMPTUSER, (int)value, null);
            }
        }

        public void Navigate(string url)
        {
            browser.Navigate(url);
        }

        public void LoadHtmlIntoBrowser(string html)
        {
            browser.DocumentText = html;
        }

        /// <summary>
        /// The WebBrowser cannot give loaded text a base url; the html is shown as about:blank.
        /// </summary>
        public void LoadHtmlIntoBrowser(string html, string url)
        {
            browser.DocumentText = html;
        }

        /// <summary>
        /// Replaces the characters outside ASCII with numeric character references.
        /// </summary>
        public string UnicodeToHTMLEncoding(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                if (c > 127)
                    sb.Append("&#").Append((int)c).Append(';');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        public void Stop()
        {
            browser.Stop();
        }

        public new void Refresh()
        {
            browser.Refresh();
        }

        public void SaveAs()
        {
            browser.ShowSaveAsDialog();
        }

        /// <summary>
        /// Colours every occurrence of the text in the page through the document's text ranges.
        /// </summary>
        public void FindAndHightAllInPage(string sFind, bool matchWholeWord, bool matchCase, Color backColor, Color foreColor)
        {
            if (browser.Document == null || browser.Document.Body == null) return;
            dynamic range = ((dynamic)browser.Document.DomDocument).body.createTextRange();
            int flags = (matchWholeWord ? 2 : 0) | (matchCase ? 4 : 0);
            while (range.findText(sFind, 1000000, flags))
            {
                range.execCommand("BackColor", false, ColorTranslator.ToHtml(backColor));
                range.execCommand("ForeColor", false, ColorTranslator.ToHtml(foreColor));
                range.collapse(false);
            }
        }

        private static string UrlText(Uri url)
        {
            return url == null ? "about:blank" : url.AbsoluteUri;
        }

        private void browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (DocumentComplete != null)
                DocumentComplete(this, new DocumentCompleteEventArgs { url = UrlText(e.Url) });
        }

        private void browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (NavigateComplete2 != null)
                NavigateComplete2(this, new NavigateComplete2EventArgs { url = UrlText(e.Url) });
        }

        private void browser_StatusTextChanged(object sender, EventArgs e)
        {
            if (StatusTextChange != null)
                StatusTextChange(this, new StatusTextChangeEventArgs { text = browser.StatusText });
        }

        /// <summary>
        /// The WebBrowser does not tell the new window's url; the link that has the focus gives it.
        /// Without one the browser opens its own window.
        /// </summary>
        private void browser_NewWindow(object sender, CancelEventArgs e)
        {
            if (NewWindow3 == null || browser.Document == null || browser.Document.ActiveElement == null) return;
            string url = browser.Document.ActiveElement.GetAttribute("href");
            if (string.IsNullOrEmpty(url)) return;
            NewWindow3EventArgs args = new NewWindow3EventArgs { url = url };
            NewWindow3(this, args);
            e.Cancel = args.Cancel;
        }

        /// <summary>
        /// The WebBrowser cannot cancel a download from this event; Cancel is not used.
        /// </summary>
        private void browser_FileDownload(object sender, EventArgs e)
        {
            if (FileDownload != null)
                FileDownload(this, new FileDownloadEventArgs());
        }
    }
}
