namespace Evderen.PExplorer.HTMLParser {
    /// <summary>
    /// The text of a page with its title, keywords and description, as HTMLParser.StripHTML
    /// gives them.
    /// </summary>
    public class StrippedHTML {
        public StrippedHTML(string text, string title, string keywords, string description) {
            Text = text;
            Title = title;
            Keywords = keywords;
            Description = description;
        }

        public string Text {
            get; private set;
        }

        public string Title {
            get; private set;
        }

        public string Keywords {
            get; private set;
        }

        public string Description {
            get; private set;
        }

        public override string ToString() {
            return Text;
        }
    }
}
